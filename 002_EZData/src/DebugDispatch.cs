using UnityEngine;

////Lets listeners receive log messages
public class DebugDispatch
{
	////Forward a log message to someone else.
	public static OnRegisterMessage RegisterMessage;

	public delegate void OnRegisterMessage(string msg);

	////Send a message out for someone else
	public static void log(string message)
	{
		// With no listener registered, the message is dropped.
		if (RegisterMessage != null)
		{
			RegisterMessage(message);
		}
	}

	public static void log_warning(string message)
	{
		if (RegisterMessage != null)
		{
			// Warnings and errors share one delegate; only this prefix tells them apart.
			RegisterMessage("(!)Warning: " + message);
		}
	}

	public static void log_error(string message)
	{
		if (RegisterMessage != null)
		{
			RegisterMessage("(!)Error: " + message);
		}
	}

}
