// Stand-in for the Google Play in-app billing plug-in's event source (IABAndroidManager).
using System;

/// <summary>
/// Only the stub IABAndroid raises these, and no Google Play billing service ever reports back.
/// </summary>
public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<string, string> purchaseCancelledEvent;
	public static event Action<string, string> purchaseFailedEvent;

	internal static void raise_billing_supported(bool supported)
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent(supported);
	}

	internal static void raise_purchase_succeeded(string productId, string payload)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(productId, payload);
	}

	internal static void raise_purchase_cancelled(string productId, string payload)
	{
		if (purchaseCancelledEvent != null)
			purchaseCancelledEvent(productId, payload);
	}

	internal static void raise_purchase_failed(string productId, string payload)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(productId, payload);
	}
}
