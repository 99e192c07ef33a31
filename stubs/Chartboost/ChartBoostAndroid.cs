// Stand-in for the Chartboost Android interstitial plug-in (ChartBoostAndroid): an interstitial is shown then dismissed when online, fails to load offline.
using UnityEngine;

public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature)
	{
		Debug.Log("ChartBoostAndroid.init(" + appId + ")");
	}

	public static void onStart()
	{
		Debug.Log("ChartBoostAndroid.onStart");
	}

	public static void onStop()
	{
		Debug.Log("ChartBoostAndroid.onStop");
	}

	public static void onDestroy()
	{
		Debug.Log("ChartBoostAndroid.onDestroy");
	}

	public static void onBackPressed()
	{
		Debug.Log("ChartBoostAndroid.onBackPressed");
	}

	public static void showInterstitial(string location)
	{
		string shown_location = location ?? "Default";
		bool online = Application.internetReachability != NetworkReachability.NotReachable;
		Debug.Log("ChartBoostAndroid.showInterstitial(" + shown_location + "): " + (online ? "shown, then dismissed" : "failed to load, offline"));
		if (online)
			PluginCallbacks.later(() => ChartBoostAndroidManager.raise_did_finish_interstitial(shown_location));
		else
			PluginCallbacks.later(() => ChartBoostAndroidManager.raise_did_fail_to_load_interstitial(shown_location));
	}
}
