// Stand-in for the Facebook Android plug-in's event source (FacebookManager): results of the dialogs FacebookAndroid.showDialog opens.
using System;

public static class FacebookManager
{
	public static event Action<string> dialogFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;

	internal static void raise_dialog_failed(string error)
	{
		if (dialogFailedEvent != null)
			dialogFailedEvent(error);
	}

	internal static void raise_dialog_completed_with_url(string url)
	{
		if (dialogCompletedWithUrlEvent != null)
			dialogCompletedWithUrlEvent(url);
	}
}
