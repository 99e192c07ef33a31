// Stand-in for the Aarki Android offer-wall plug-in's event source (AarkiAndroidManager).
using System;

public static class AarkiAndroidManager
{
	public static event Action<string, string> userBalanceFailedEvent;
	public static event Action<string, int> userBalanceRetrievedEvent;

	internal static void raise_user_balance_failed(string placementId, string status)
	{
		if (userBalanceFailedEvent != null)
			userBalanceFailedEvent(placementId, status);
	}

	internal static void raise_user_balance_retrieved(string placementId, int balance)
	{
		if (userBalanceRetrievedEvent != null)
			userBalanceRetrievedEvent(placementId, balance);
	}
}
