// Stand-in for the Kontagent analytics plug-in (KontagentBinding): each call prints one line with its name and parameters.
using System.Collections.Generic;
using UnityEngine;

public static class KontagentBinding
{
	/// <summary>
	/// No session opens here and nothing reaches Kontagent's servers; the arguments only go into
	/// the log line.
	/// </summary>
	public static void startSession(string apiKey, bool testMode, string senderId, bool sendApplicationAdded, string customId, string customDomain, string deviceId)
	{
		Debug.Log("Kontagent.startSession(" + apiKey + ", test=" + testMode + ", " + (senderId ?? "null") + ", " + sendApplicationAdded + ", " + (customId ?? "null") + ", " + (customDomain ?? "null") + ", " + deviceId + ")");
	}

	public static void stopSession()
	{
		Debug.Log("Kontagent.stopSession()");
	}

	public static void customEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log("Kontagent.customEvent(" + eventName + ", " + PluginCallbacks.describe(parameters) + ")");
	}

	public static void sendDeviceInformation(Dictionary<string, string> parameters)
	{
		Debug.Log("Kontagent.sendDeviceInformation(" + PluginCallbacks.describe(parameters) + ")");
	}

	public static void disableDebug()
	{
		Debug.Log("Kontagent.disableDebug()");
	}
}
