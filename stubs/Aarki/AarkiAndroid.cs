// Stand-in for the Aarki Android offer-wall plug-in (AarkiAndroid): the wall's own screen pauses the app and closes a moment later (offline it fails to show); the user's balance (a running total) is the setting GAME_OFFERWALL_POINTS (default 0).
using UnityEngine;

public static class AarkiAndroid
{
	// Read once per process.
	private static int s_balance = PluginCallbacks.offerwall_points();

	public static void registerApp(string securityKey, string appId)
	{
		Debug.Log("AarkiAndroid.registerApp(" + appId + ")");
	}

	public static void showOfferWall(string placementId)
	{
		bool offline = Application.internetReachability == NetworkReachability.NotReachable;
		Debug.Log("AarkiAndroid.showOfferWall(" + placementId + "): " + (offline ? "failed, offline" : "offer wall shown, then closed"));
		if (!offline)
			EngineHost.PauseFor(PluginCallbacks.OFFERWALL_SECONDS);
	}

	public static void checkBalance(string placementId)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("AarkiAndroid.checkBalance(" + placementId + "): failed, offline");
			PluginCallbacks.later(() => AarkiAndroidManager.raise_user_balance_failed(placementId, "offline"));
			return;
		}
		int balance = s_balance;
		Debug.Log("AarkiAndroid.checkBalance(" + placementId + "): " + balance);
		PluginCallbacks.later(() => AarkiAndroidManager.raise_user_balance_retrieved(placementId, balance));
	}
}
