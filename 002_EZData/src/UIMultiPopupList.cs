using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A popup list of text items. Each change of the selection sends OnSelectionChange(selection) to
/// this object; the selection at start is sent once too.
/// </summary>
public class UIMultiPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();

	private string m_selection = null;

	public string selection
	{
		get { return m_selection; }
		set
		{
			if (m_selection != value)
			{
				m_selection = value;
				send_selection_change();
			}
		}
	}

	void Start()
	{
		send_selection_change();
	}

	// Nothing draws the list here, so opening and closing change nothing.
	public void Open()
	{
	}

	public void Close()
	{
	}

	private void send_selection_change()
	{
		gameObject.SendMessage("OnSelectionChange", m_selection, SendMessageOptions.DontRequireReceiver);
	}
}
