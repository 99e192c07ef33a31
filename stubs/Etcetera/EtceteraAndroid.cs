// Stand-in for the Etcetera Android plug-in's review prompt (EtceteraAndroid): the player answers "remind me later".
using UnityEngine;

public static class EtceteraAndroid
{
	public static void askForReviewNow(string title, string message, bool isAmazon)
	{
		Debug.Log("EtceteraAndroid.askForReviewNow(" + title + ", " + message + ", isAmazon=" + isAmazon + "): remind me later");
		PluginCallbacks.later(EtceteraAndroidManager.raise_ask_for_review_remind_me_later);
	}
}
