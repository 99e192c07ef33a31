// Stand-in for the Chartboost Android interstitial plug-in's event source (ChartBoostAndroidManager).
using System;

public static class ChartBoostAndroidManager
{
	public static event Action<string> didFinishInterstitialEvent;
	public static event Action<string> didFailToLoadInterstitialEvent;

	internal static void raise_did_finish_interstitial(string location)
	{
		if (didFinishInterstitialEvent != null)
			didFinishInterstitialEvent(location);
	}

	internal static void raise_did_fail_to_load_interstitial(string location)
	{
		if (didFailToLoadInterstitialEvent != null)
			didFailToLoadInterstitialEvent(location);
	}
}
