// Stand-in for the NativeX Android offer-wall plug-in (NaviteXCore_Android, spelled as the game calls it): the wall's own screen pauses the app and closes a moment later (offline it fails to show); redeeming transfers the balance, which starts at the setting GAME_OFFERWALL_POINTS (default 0).
using System.Collections.Generic;
using UnityEngine;

public static class NaviteXCore_Android
{
	// Read once per process; redeeming transfers it all.
	private static int s_balance = PluginCallbacks.offerwall_points();

	public static void initialization(int appId, string displayName, string packageName, string publisherId, bool testMode)
	{
		Debug.Log("NativeX.initialization(" + appId + ", " + displayName + ", " + packageName + ", " + publisherId + ", " + testMode + ")");
	}

	public static void appWasRun(int appId)
	{
		Debug.Log("NativeX.appWasRun(" + appId + ")");
	}

	public static void showOfferWall()
	{
		bool shown = Application.internetReachability != NetworkReachability.NotReachable;
		Debug.Log("NativeX.showOfferWall: " + (shown ? "offer wall shown, then closed" : "failed, offline"));
		if (shown)
			EngineHost.PauseFor(PluginCallbacks.OFFERWALL_SECONDS);
		PluginCallbacks.later(() => NativeXHandler_Android.raise_show_dialog(shown));
	}

	public static void redeemCurrency()
	{
		if (s_balance <= 0 || Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("NativeX.redeemCurrency: nothing to transfer");
			return;
		}
		Balance_Android balance = new Balance_Android();
		balance.amount = s_balance.ToString();
		s_balance = 0;
		Debug.Log("NativeX.redeemCurrency: transferred " + balance.amount);
		PluginCallbacks.later(() => NativeXHandler_Android.raise_did_transfer_balance(new List<Balance_Android> { balance }));
	}

	public static void actionTaken(int actionId)
	{
		Debug.Log("NativeX.actionTaken(" + actionId + ")");
	}
}
