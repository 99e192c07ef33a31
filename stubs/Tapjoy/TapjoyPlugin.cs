// Stand-in for the Tapjoy offer-wall plug-in (TapjoyPlugin): the wall's own screen pauses the app and closes a moment later (offline it fails to show), and each visit earns the player the setting GAME_OFFERWALL_POINTS (default 0) in points.
using System;
using UnityEngine;

public enum TapjoyViewType
{
	AllOffers
}

public static class TapjoyPlugin
{
	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;
	public static event Action showOffersFailed;
	public static event Action getTapPointsFailed;
	public static event Action spendTapPointsFailed;
	public static event Action<int> getTapPointsSucceeded;
	public static event Action<int> spendTapPointsSucceeded;
	public static event Action<TapjoyViewType> viewClosed;

	// The player's point balance on the Tapjoy server; each visit of the wall adds the setting's points.
	private static int s_balance = 0;

	private static bool offline()
	{
		return Application.internetReachability == NetworkReachability.NotReachable;
	}

	/// <summary>
	/// This stub ignores the secret key and decides success only by whether the network is
	/// reachable; Tapjoy's plug-in uses the app id and key to connect to its server.
	/// </summary>
	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		Debug.Log("TapjoyPlugin.RequestTapjoyConnect(" + appId + ")" + (offline() ? ": failed, offline" : string.Empty));
		if (offline())
			PluginCallbacks.later(() => { if (connectCallFailed != null) connectCallFailed(); });
		else
			PluginCallbacks.later(() => { if (connectCallSucceeded != null) connectCallSucceeded(); });
	}

	public static void ShowOffers()
	{
		if (!offline())
			s_balance += PluginCallbacks.offerwall_points();
		Debug.Log("TapjoyPlugin.ShowOffers: " + (offline() ? "failed, offline" : "offer wall shown, then closed; balance " + s_balance));
		if (offline())
			PluginCallbacks.later(() => { if (showOffersFailed != null) showOffersFailed(); });
		else
		{
			EngineHost.PauseFor(PluginCallbacks.OFFERWALL_SECONDS);
			PluginCallbacks.later(() => { if (viewClosed != null) viewClosed(TapjoyViewType.AllOffers); });
		}
	}

	public static void GetTapPoints()
	{
		Debug.Log("TapjoyPlugin.GetTapPoints: " + (offline() ? "failed, offline" : s_balance.ToString()));
		if (offline())
		{
			PluginCallbacks.later(() => { if (getTapPointsFailed != null) getTapPointsFailed(); });
			return;
		}
		int balance = s_balance;
		PluginCallbacks.later(() => { if (getTapPointsSucceeded != null) getTapPointsSucceeded(balance); });
	}

	public static void SpendTapPoints(int points)
	{
		if (offline() || points < 0 || points > s_balance)
		{
			Debug.Log("TapjoyPlugin.SpendTapPoints(" + points + "): failed, balance " + s_balance);
			PluginCallbacks.later(() => { if (spendTapPointsFailed != null) spendTapPointsFailed(); });
			return;
		}
		s_balance -= points;
		int remaining = s_balance;
		Debug.Log("TapjoyPlugin.SpendTapPoints(" + points + "): remaining " + remaining);
		PluginCallbacks.later(() => { if (spendTapPointsSucceeded != null) spendTapPointsSucceeded(remaining); });
	}

	public static void ActionComplete(string actionId)
	{
		// This stub only logs; Tapjoy's plug-in reports the completed action to its server.
		Debug.Log("TapjoyPlugin.ActionComplete(" + actionId + ")");
	}
}
