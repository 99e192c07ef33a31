// Stand-in for the Etcetera Android plug-in's event source (EtceteraAndroidManager), review prompt events only.
using System;

/// <summary>
/// Only EtceteraAndroid.askForReviewNow raises these here, and no native review dialog ever reports
/// back.
/// </summary>
public static class EtceteraAndroidManager
{
	public static event Action askForReviewDontAskAgainEvent;
	public static event Action askForReviewRemindMeLaterEvent;
	public static event Action askForReviewWillOpenMarketEvent;

	internal static void raise_ask_for_review_remind_me_later()
	{
		if (askForReviewRemindMeLaterEvent != null)
			askForReviewRemindMeLaterEvent();
	}

	internal static void raise_ask_for_review_dont_ask_again()
	{
		if (askForReviewDontAskAgainEvent != null)
			askForReviewDontAskAgainEvent();
	}

	internal static void raise_ask_for_review_will_open_market()
	{
		if (askForReviewWillOpenMarketEvent != null)
			askForReviewWillOpenMarketEvent();
	}
}
