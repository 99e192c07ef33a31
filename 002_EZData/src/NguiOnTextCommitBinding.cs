/*
 * Runs the bound command when an OnSubmit message arrives, and does nothing if no command is
 * bound.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("NGUI/NData/OnTextCommit Binding")]
public class NguiOnTextCommitBinding : NguiCommandBinding
{
	#region MonoBehaviour
	private void OnSubmit()
	{
		if (_command == null) { return; }

        _command.DynamicInvoke();
	}
	#endregion
}
