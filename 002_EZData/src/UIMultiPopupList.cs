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
	private bool m_is_open = false;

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

	public void Open()
	{
		m_is_open = true;
	}

	public void Close()
	{
		m_is_open = false;
	}

	private void send_selection_change()
	{
		gameObject.SendMessage("OnSelectionChange", m_selection, SendMessageOptions.DontRequireReceiver);
	}
}
