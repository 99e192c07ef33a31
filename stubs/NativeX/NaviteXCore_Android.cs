// Stand-in for the NativeX Android offer-wall plug-in (NaviteXCore_Android, spelled as the game calls it): the wall is shown; redeeming transfers the balance, which starts at the setting GAME_OFFERWALL_POINTS (default 0).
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
		Debug.Log("NativeX.showOfferWall: offer wall shown, then closed");
		PluginCallbacks.later(() => NativeXHandler_Android.raise_show_dialog(true));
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
