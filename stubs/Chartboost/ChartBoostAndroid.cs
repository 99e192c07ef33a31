// Stand-in for the Chartboost Android interstitial plug-in (ChartBoostAndroid): an interstitial is shown then, a few seconds later, dismissed when online, fails to load offline or with no fill.
using UnityEngine;

public static class ChartBoostAndroid
{
	// The network's side, set by the start's `ads` command or a test: no interstitial to fill requests.
	private static bool s_no_fill = false;

	public static void set_no_fill(bool no_fill)
	{
		s_no_fill = no_fill;
	}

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
		bool online = Application.internetReachability != NetworkReachability.NotReachable && !s_no_fill;
		Debug.Log("ChartBoostAndroid.showInterstitial(" + shown_location + "): " + (online ? "shown, then dismissed" : s_no_fill ? "failed to load, no fill" : "failed to load, offline"));
		if (online)
			PluginCallbacks.after(PluginCallbacks.AD_SECONDS, () => ChartBoostAndroidManager.raise_did_finish_interstitial(shown_location));
		else
			PluginCallbacks.later(() => ChartBoostAndroidManager.raise_did_fail_to_load_interstitial(shown_location));
	}
}
