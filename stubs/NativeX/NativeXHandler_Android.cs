// Stand-in for the NativeX Android offer-wall plug-in's event source (NativeXHandler_Android) and its balance record (Balance_Android).
using System;
using System.Collections.Generic;

public class Balance_Android
{
	public string amount;
}

public static class NativeXHandler_Android
{
	public static event Action<bool> e_showDialog;
	public static event Action<List<Balance_Android>> e_didTransferBalance;

	internal static void raise_show_dialog(bool shown)
	{
		if (e_showDialog != null)
			e_showDialog(shown);
	}

	internal static void raise_did_transfer_balance(List<Balance_Android> balances)
	{
		if (e_didTransferBalance != null)
			e_didTransferBalance(balances);
	}
}
