// Stand-in for the Flurry Android analytics plug-in (FlurryAndroid): each call prints one line with its name and parameters.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	/// <summary>
	/// No real session starts here, and crash and location reporting stay off whatever the flags
	/// say.
	/// </summary>
	public static void onStartSession(string apiKey, bool enableCrashReporting, bool enableLocationReporting)
	{
		Debug.Log("Flurry.onStartSession(" + apiKey + ", " + enableCrashReporting + ", " + enableLocationReporting + ")");
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry.onEndSession()");
	}

	public static void setUserID(string userId)
	{
		Debug.Log("Flurry.setUserID(" + userId + ")");
	}

	public static void setAge(int age)
	{
		Debug.Log("Flurry.setAge(" + age + ")");
	}

	public static void logEvent(string eventName)
	{
		Debug.Log("Flurry.logEvent(" + eventName + ")");
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log("Flurry.logEvent(" + eventName + ", " + PluginCallbacks.describe(parameters) + ")");
	}
}
