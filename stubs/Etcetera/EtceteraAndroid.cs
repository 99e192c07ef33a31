// Stand-in for the Etcetera Android plug-in's review prompt (EtceteraAndroid): the player gives the answer set beforehand (default "remind me later").
using System;
using UnityEngine;

public static class EtceteraAndroid
{
	// The player's answer to the next review prompt, set by the start's `ads review` command or a test: later, never or rate.
	private static string s_next_answer = "later";

	public static void answer_next_review(string answer)
	{
		if (answer != "later" && answer != "never" && answer != "rate")
			throw new ArgumentException("later, never or rate");
		s_next_answer = answer;
	}

	public static void askForReviewNow(string title, string message, bool isAmazon)
	{
		string answer = s_next_answer;
		s_next_answer = "later";
		Debug.Log("EtceteraAndroid.askForReviewNow(" + title + ", " + message + ", isAmazon=" + isAmazon + "): " +
			(answer == "never" ? "don't ask again" : answer == "rate" ? "rate it (the store opens)" : "remind me later"));
		if (answer == "never")
			PluginCallbacks.later(EtceteraAndroidManager.raise_ask_for_review_dont_ask_again);
		else if (answer == "rate")
			PluginCallbacks.later(EtceteraAndroidManager.raise_ask_for_review_will_open_market);
		else
			PluginCallbacks.later(EtceteraAndroidManager.raise_ask_for_review_remind_me_later);
	}
}
