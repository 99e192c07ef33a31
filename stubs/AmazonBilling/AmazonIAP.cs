// Stand-in for the Amazon in-app purchasing plug-in (AmazonIAP): the store is available, knows no prices, and every purchase fails (unpaid).
using UnityEngine;

public static class AmazonIAP
{
	private static bool s_sdk_available_sent = false;
	private static bool s_next_purchase_succeeds = false;

	/// TEST ONLY: the next initiatePurchaseRequest answers purchaseSuccessfulEvent instead of purchaseFailedEvent. Nothing in the game or its start calls this.
	public static void test_make_next_purchase_succeed()
	{
		s_next_purchase_succeeds = true;
	}

	// The store reports itself once, on the first request (not in test mode).
	private static void ensure_sdk_available()
	{
		if (s_sdk_available_sent)
			return;
		s_sdk_available_sent = true;
		PluginCallbacks.later(() => AmazonIAPManager.raise_sdk_available(false));
	}

	public static void initiateItemDataRequest(string[] items)
	{
		ensure_sdk_available();
		// No catalogue here: the request fails, so the game keeps its own default prices.
		Debug.Log("AmazonIAP.initiateItemDataRequest(" + (items == null ? string.Empty : string.Join(",", items)) + "): no item data");
		PluginCallbacks.later(AmazonIAPManager.raise_item_data_request_failed);
	}

	public static void initiatePurchaseRequest(string sku)
	{
		ensure_sdk_available();
		bool succeeds = s_next_purchase_succeeds;
		s_next_purchase_succeeds = false;
		Debug.Log("AmazonIAP.initiatePurchaseRequest(" + sku + "): " + (succeeds ? "paid (test)" : "failed, not paid"));
		if (succeeds)
		{
			AmazonReceipt receipt = new AmazonReceipt();
			receipt.sku = sku;
			receipt.type = "CONSUMABLE";
			PluginCallbacks.later(() => AmazonIAPManager.raise_purchase_successful(receipt));
		}
		else
		{
			PluginCallbacks.later(() => AmazonIAPManager.raise_purchase_failed("cancelled"));
		}
	}
}
