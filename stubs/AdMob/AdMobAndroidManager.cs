// Stand-in for the AdMob Android banner plug-in's event source (AdMobAndroidManager).
using System;

public static class AdMobAndroidManager
{
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;

	internal static void raise_received_ad()
	{
		if (receivedAdEvent != null)
			receivedAdEvent();
	}

	internal static void raise_failed_to_receive_ad(string error)
	{
		if (failedToReceiveAdEvent != null)
			failedToReceiveAdEvent(error);
	}
}
