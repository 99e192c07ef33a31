// Stand-in for the EZData data-binding plug-in (not in the repo): the base of the bindings that call the command (method) at `Path`.
using System;

public class NguiCommandBinding : NguiBinding
{
	protected Delegate _command;

	public override void UpdateBinding()
	{
		_command = null;
		NguiDataContext context = GetContext(Path);
		if (context != null) { _command = context.FindCommand(Path, this); }
	}
}
