// Stand-in for the NGUI plug-in (not in the repo): a checkbox holding its state; a click toggles it.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public OnStateChange onStateChange;

	[SerializeField] private bool mChecked = true;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (value == mChecked) { return; }
			mChecked = value;
			if (onStateChange != null) { onStateChange(mChecked); }
		}
	}

	private void OnClick()
	{
		if (enabled) { isChecked = !isChecked; }
	}
}
