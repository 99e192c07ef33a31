// Stand-in for the Amazon in-app purchasing plug-in's event source (AmazonIAPManager).
using System;
using System.Collections.Generic;

public static class AmazonIAPManager
{
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	/// <summary>
	/// Never raised in this stub, nor is itemDataRequestFinishedEvent; the plug-in raises both on
	/// store answers.
	/// </summary>
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;

	internal static void raise_sdk_available(bool isTestMode)
	{
		if (onSdkAvailableEvent != null)
			onSdkAvailableEvent(isTestMode);
	}

	internal static void raise_purchase_failed(string reason)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(reason);
	}

	internal static void raise_purchase_successful(AmazonReceipt receipt)
	{
		if (purchaseSuccessfulEvent != null)
			purchaseSuccessfulEvent(receipt);
	}

	internal static void raise_item_data_request_failed()
	{
		if (itemDataRequestFailedEvent != null)
			itemDataRequestFailedEvent();
	}
}
