/*
 * Links a numeric binding to the UISlider on the same object by reading and writing its
 * sliderValue. The slider is looked up once in Awake.
 */
using System;
using UnityEngine;

using EZData;

[Serializable]
[AddComponentMenu("NGUI/NData/Slider Binding")]
public class NguiSliderBinding : NguiPollingCustomBoundsNumericBinding
{
    #region Member
    UISlider _UiSliderReceiver;
    #endregion

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();
        _UiSliderReceiver = gameObject.GetComponent<UISlider>();
    }
    #endregion

    #region Protected Methods
    protected override double GetValue()
    {
        // With no slider, reads return 0.
        return null != _UiSliderReceiver ? _UiSliderReceiver.sliderValue : 0;
    }
    protected override void SetValue(double val)
    {
        // With no slider, writes are ignored.
        if (null != _UiSliderReceiver)
        {
            // The value is narrowed to float, so it loses double precision.
            _UiSliderReceiver.sliderValue = (float) val;
        }
    }
    #endregion
}
