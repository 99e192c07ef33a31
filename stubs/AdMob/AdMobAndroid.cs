// Stand-in for the AdMob Android banner plug-in (AdMobAndroid): a banner is received when online, fails when offline.
using UnityEngine;

public enum AdMobAndroidAd
{
	SmartBanner
}

public enum AdMobAdPlacement
{
	BottomCenter
}

public static class AdMobAndroid
{
	public static void init(string publisherId)
	{
		Debug.Log("AdMobAndroid.init(" + publisherId + ")");
	}

	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		bool online = Application.internetReachability != NetworkReachability.NotReachable;
		Debug.Log("AdMobAndroid.createBanner(" + type + ", " + placement + "): " + (online ? "ad received" : "no ad, offline"));
		if (online)
			PluginCallbacks.later(AdMobAndroidManager.raise_received_ad);
		else
			PluginCallbacks.later(() => AdMobAndroidManager.raise_failed_to_receive_ad("offline"));
	}

	/// <summary>
	/// Only logs in this stub; the plug-in hides or reveals the banner view.
	/// </summary>
	public static void hideBanner(bool shouldHide)
	{
		Debug.Log("AdMobAndroid.hideBanner(" + shouldHide + ")");
	}

	public static void destroyBanner()
	{
		Debug.Log("AdMobAndroid.destroyBanner");
	}
}
