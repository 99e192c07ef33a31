// Stand-in for the Google Play in-app billing plug-in (IABAndroid): billing is available, every purchase comes back cancelled (unpaid).
using UnityEngine;

public static class IABAndroid
{
	private static bool s_next_purchase_succeeds = false;

	/// TEST ONLY: the next purchaseProduct answers purchaseSucceededEvent instead of purchaseCancelledEvent. Nothing in the game or its start calls this.
	public static void test_make_next_purchase_succeed()
	{
		s_next_purchase_succeeds = true;
	}

	public static void init(string publicKey)
	{
		Debug.Log("IABAndroid.init");
		PluginCallbacks.later(() => IABAndroidManager.raise_billing_supported(true));
	}

	public static void restoreTransactions()
	{
		// Nothing was ever bought on this store, so there is nothing to restore.
		Debug.Log("IABAndroid.restoreTransactions: nothing to restore");
	}

	public static void purchaseProduct(string productId)
	{
		bool succeeds = s_next_purchase_succeeds;
		s_next_purchase_succeeds = false;
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("IABAndroid.purchaseProduct(" + productId + "): failed, offline");
			PluginCallbacks.later(() => IABAndroidManager.raise_purchase_failed(productId, string.Empty));
			return;
		}
		Debug.Log("IABAndroid.purchaseProduct(" + productId + "): " + (succeeds ? "paid (test)" : "cancelled, not paid"));
		if (succeeds)
			PluginCallbacks.later(() => IABAndroidManager.raise_purchase_succeeded(productId, string.Empty));
		else
			PluginCallbacks.later(() => IABAndroidManager.raise_purchase_cancelled(productId, string.Empty));
	}

	public static void stopBillingService()
	{
		Debug.Log("IABAndroid.stopBillingService");
	}
}
