/*
 * Only in debug builds, each call passes the message's text to GCPluginUtilities.log_msg with a
 * matching level and to DebugDispatch, which prefixes warnings and errors before handing them to
 * any registered listener; in release builds nothing happens.
 */
using System.Diagnostics;
using UnityEngine;

public class DebugManager
{
	#region Methods

	/// <summary>
	/// A null message throws at ToString in debug builds.
	/// </summary>
	public static void Log(object message)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			GCPluginUtilities.log_msg(GCPluginUtilities.LOG_LEVEL.DEBUG, message.ToString());
			DebugDispatch.log(message.ToString());
		}
	}

	public static void LogWarning(object message)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			GCPluginUtilities.log_msg(GCPluginUtilities.LOG_LEVEL.WARNING, message.ToString());
			DebugDispatch.log_warning(message.ToString());
		}
	}

	public static void LogError(object message)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			GCPluginUtilities.log_msg(GCPluginUtilities.LOG_LEVEL.ERROR, message.ToString());
			DebugDispatch.log_error(message.ToString());
		}
	}

	#endregion
}
