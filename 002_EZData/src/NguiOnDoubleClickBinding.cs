/*
 * Treats two OnClick messages that arrive less than duration milliseconds apart as a double click
 * and runs the bound command. Each click's time is stored so it can be compared with the next
 * click.
 */
using System;

using UnityEngine;

[Serializable]
[AddComponentMenu("NGUI/NData/OnDoubleClick Binding")]
public class NguiOnDoubleClickBinding : NguiCommandBinding
{
    #region Members
    /// <summary>
    /// The longest gap between two clicks, in milliseconds, that still counts as a double click.
    /// </summary>
    public double duration = 400;

    //----------
    private DateTime m_tappedTime = DateTime.MinValue;
    #endregion

    #region MonoBehaviour
    //-----
    public override void Awake()
    {
        base.Awake();
    }
    //-----
    public void OnClick()
    {
        DateTime currTime = DateTime.Now;
        // The first click measures from DateTime.MinValue, so the gap is huge and the command does
        // not run.
        double elapsedMilliseconds = (currTime - m_tappedTime).TotalMilliseconds;
        if( elapsedMilliseconds < duration ) { if( null != _command ) { _command.DynamicInvoke(); } }
        // This is updated on every click, so clicks at 0, 300 and 600 ms fire twice when duration
        // is 400.
        m_tappedTime = currTime;
    }
    #endregion
}
