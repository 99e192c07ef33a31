// Stand-in for the NGUI plug-in (not in the repo): a slider holding a value in [0, 1], snapped to its steps.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public OnValueChange onValueChange;
	public int numberOfSteps = 0;

	[SerializeField] private float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (numberOfSteps > 1)
			{
				float steps = numberOfSteps - 1;
				val = Mathf.Round(val * steps) / steps;
			}
			if (val == mValue) { return; }
			mValue = val;
			if (onValueChange != null) { onValueChange(mValue); }
		}
	}
}
