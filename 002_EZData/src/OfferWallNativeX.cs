/*
 * Adapts the NativeX Android SDK to IOfferWall. It initializes the SDK and reports an app run from
 * config. A point query asks NativeX to redeem currency, and the transferred balances come back
 * through an event, are summed and are passed on as points. No local balance is kept, so the save
 * and restore methods do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfferWallNativeX : IOfferWall
{
  public event System.Action<int, OfferWallProviders> on_points_received_event = null;
  public event System.Action on_offerwall_closed_event = null;
  
  Advertiser IOfferWall.get_advertiser()
  {
    return (Advertiser.NativeX);
  }
  
  void IOfferWall.shutdown()
  {
    ((IOfferWall) this).on_disable();
  }
  
  /// <summary>
  /// NativeX sends transferred amounts rather than a running total, so there is no baseline to
  /// persist.
  /// </summary>
  void IOfferWall.restore_point_data()
  {
  }
  
  void IOfferWall.save_point_data()
  {
  }
  
  void IOfferWall.initialize(AdvertisingConfiguration config)
  {
    DebugManager.Log("Offerwall NativeX initializing - Android");
    // See http://help.nativex.com/customer/portal/articles/1317603-integrate-unity3d-android for next steps
   
    NativeXConfiguration nativex_config = config.NativeXConfig;
    // A null or disabled NativeX entry leaves the SDK uninitialized.
    if (nativex_config != null && nativex_config.enabled == true)
    {
      //For Android
      NaviteXCore_Android.initialization(nativex_config.application_id, 
                                  nativex_config.display_name,
                                  nativex_config.application_package_name, 
                                  nativex_config.publisher_id,
                                  false);
      // Call NativeXAndroid.appWasRun to report non-ad related launches
      NaviteXCore_Android.appWasRun (nativex_config.application_id);
      DebugManager.Log("Offerwall NativeX initialized");
    }
  }
  
  void IOfferWall.on_enable()
  {
    NativeXHandler_Android.e_showDialog += platform_nativex_dialog_shown;
    // Both handlers are removed again by on_disable, which shutdown also calls.
    NativeXHandler_Android.e_didTransferBalance += platform_nativex_balance_transfered;
    }
  
  void IOfferWall.on_disable()
  {
    NativeXHandler_Android.e_showDialog -= platform_nativex_dialog_shown;
    NativeXHandler_Android.e_didTransferBalance -= platform_nativex_balance_transfered;
    }
  
  void IOfferWall.show_offerwall()
  {
    DebugManager.Log("Calling NativeXAndroid.showOfferWall");
    //For Android
    
    NaviteXCore_Android.showOfferWall();
  }
  
  /// <summary>
  /// Redeemed currency arrives later through e_didTransferBalance, handled by
  /// platform_nativex_balance_transfered.
  /// </summary>
  void IOfferWall.start_point_query()
  {
    //For Android
    NaviteXCore_Android.redeemCurrency ();
    }
  
/// <summary>
/// NativeX has an action_taken () call that is equivalent to the Tapjoy action_complete () call.
/// </summary>  
    void IOfferWall.action_complete(string action_id)
  {
        // Convert.ToInt32 throws FormatException on a non-numeric id and turns null into 0.
        NaviteXCore_Android.actionTaken(System.Convert.ToInt32(action_id));
  }
  
  /////////////////////////////////////////////
  /// NativeX callbacks
  /////////////////////////////////////////////
  private void platform_nativex_balance_transfered (List<Balance_Android> balances)
  {
    int balance_for_currency = 0;
    int local_balances = 0;

    foreach(var balance in balances)
    {
      // Amounts that do not parse count as 0: "5", "abc" and "10" add up to 15.
      if (int.TryParse(balance.amount, out balance_for_currency))
      {
        local_balances += balance_for_currency;
      }
    }
      
    DebugManager.Log("Offerwall NativeX: transferred balance: " + local_balances.ToString());
    if (on_points_received_event != null)
    {
      // The summed amount is forwarded unchanged, even when it is 0.
      on_points_received_event(local_balances, OfferWallProviders.NativeX);
    }
  }
          
  private void platform_nativex_dialog_shown(bool shown)
  {
    DebugManager.Log("Offerwall NativeX: dialog shown: " + shown.ToString());
  }
}
