// Stand-in for the Aarki Android offer-wall plug-in (AarkiAndroid): the wall is shown; the user's balance (a running total) is the setting GAME_OFFERWALL_POINTS (default 0).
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
		Debug.Log("AarkiAndroid.showOfferWall(" + placementId + "): offer wall shown, then closed");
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
