/*
 * Runs the bound command when an OnClick message arrives, and does nothing if no command is bound.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("NGUI/NData/OnClick Binding")]
public class NguiOnClickBinding : NguiCommandBinding
{
    #region MonoBehaviour
    private void OnClick()
    {
        if (_command == null) { return; }

        _command.DynamicInvoke();
    }
    #endregion
}
