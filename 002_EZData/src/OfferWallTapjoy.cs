/*
 * Adapts the Tapjoy plugin to IOfferWall. Initialization connects with the configured id and key
 * and keeps one-shot connect callbacks. A point query reads the Tapjoy balance, stores it in a
 * static field and spends all of it. When the spend succeeds, the stored amount is reported as
 * earned points and the remaining balance becomes the new stored value. on_enable must have
 * attached the plugin events before a query, or the results go unhandled.
 */
using UnityEngine;

public class OfferWallTapjoy : IOfferWall 
{
  private const string TAPJOY_BALANCE_SAVE_KEY = "TAPJOY_BALANCE";

  /// <summary>
  /// Static, so every instance shares it; it carries the amount read by the query over to the spend
  /// callback.
  /// </summary>
  private static int s_tapjoy_balance = 0;

  public event System.Action<int, OfferWallProviders> on_points_received_event = null;
  public event System.Action on_offerwall_closed_event = null;

  /////////////////////////////////////////////
  /// IOfferWall API
  /////////////////////////////////////////////

  Advertiser IOfferWall.get_advertiser()
  {
    return (Advertiser.TapJoy);
  }
 
  void IOfferWall.initialize(AdvertisingConfiguration config)
  {
    DebugManager.Log("Offerwall Tapjoy: Initializing");
    TapJoyConfiguration tapjoy_config = config.TapJoyConfig;
    if (tapjoy_config != null && tapjoy_config.enabled == true)
    {
      // Both connect handlers detach both subscriptions, so they fire at most once per initialize.
      TapjoyPlugin.connectCallFailed += tapjoy_connect_failed;
      TapjoyPlugin.connectCallSucceeded += tapjoy_connect_succeeded;
      TapjoyPlugin.RequestTapjoyConnect(tapjoy_config.application_id, tapjoy_config.application_secret_key);
      DebugManager.Log("Offerwall Tapjoy: Initialized");
    }
  }

  void IOfferWall.shutdown()
  {
    ((IOfferWall) this).on_disable();
  }

  void IOfferWall.on_enable()
  {
    // Hooks up the query, spend, show and close callbacks that drive point reporting.
    TapjoyPlugin.showOffersFailed += tapjoy_show_offers_failed;
    TapjoyPlugin.spendTapPointsFailed += tapjoy_spend_points_failed;
    TapjoyPlugin.spendTapPointsSucceeded += tapjoy_spend_points_succeeded;
    TapjoyPlugin.getTapPointsFailed += tapjoy_get_points_failed;
    TapjoyPlugin.getTapPointsSucceeded += tapjoy_get_points_succeeded;
    TapjoyPlugin.viewClosed += tapjoy_view_closed;
    DebugManager.Log("Offerwall Tapjoy: Events Attached");
  }

  void IOfferWall.on_disable()
  {
    TapjoyPlugin.showOffersFailed -= tapjoy_show_offers_failed;
    TapjoyPlugin.spendTapPointsFailed -= tapjoy_spend_points_failed;
    TapjoyPlugin.spendTapPointsSucceeded -= tapjoy_spend_points_succeeded;
    TapjoyPlugin.getTapPointsFailed -= tapjoy_get_points_failed;
    TapjoyPlugin.getTapPointsSucceeded -= tapjoy_get_points_succeeded;
    DebugManager.Log("Offerwall Tapjoy: Events Detached");
  }

  void IOfferWall.show_offerwall()
  {
    DebugManager.Log("Calling TapjoyPlugin.ShowOffers");
    TapjoyPlugin.ShowOffers();
  }

  void IOfferWall.start_point_query()
  {
    TapjoyPlugin.GetTapPoints();
  }

  void IOfferWall.restore_point_data()
  {
    DebugManager.Log("Restoring Offerwall Tapjoy Point Data");
    // Adds the saved value to the current static balance; a missing key reads as 0.
    s_tapjoy_balance += PlayerPrefs.GetInt(TAPJOY_BALANCE_SAVE_KEY);
  }
  
  void IOfferWall.save_point_data()
  {
    DebugManager.Log("Saving Offerwall Tapjoy Point Data");
    PlayerPrefs.SetInt(TAPJOY_BALANCE_SAVE_KEY, s_tapjoy_balance);
  }

  void IOfferWall.action_complete(string action_id)
  {
    TapjoyPlugin.ActionComplete(action_id);
  }
  
  /////////////////////////////////////////////
  /// TapJoy callbacks
  /////////////////////////////////////////////

  private void tapjoy_show_offers_failed()
  {
    DebugManager.Log("Offerwall Tapjoy: offerwall show failed");
  }

  private void tapjoy_view_closed(TapjoyViewType view_type)
  {
    // Only closing the full offer list raises on_offerwall_closed_event; other view types are
    // ignored.
    if (view_type == TapjoyViewType.AllOffers)
    {
      DebugManager.Log("Offerwall Tapjoy: offerwall display successful");
    	if(on_offerwall_closed_event != null)
		  {
		    on_offerwall_closed_event();
			}
    }
  }

  private void tapjoy_spend_points_failed()
  {
    DebugManager.Log("Offerwall Tapjoy: spend points failed");
  }

  private void tapjoy_get_points_failed()
  {
    DebugManager.Log("Offerwall Tapjoy: query points failed");
  }

  private void tapjoy_get_points_succeeded(int amount)
  {
    DebugManager.Log("Offerwall Tapjoy: query points succeeded: " + amount.ToString());
    // All we're doing is reading Tapjoy's stored balance as the points query.
    // This is all we need to do to atributing differential points per play session.  (the old bookeeping value 
    // of last read balance gets set too).
    s_tapjoy_balance = amount; // storing this here for the next time the tapjoy_spend_points_succeeded () is called.
    // A balance of 0 still goes through a spend, which leads to 0 points being reported.
    if(amount >= 0)
    {
      TapjoyPlugin.SpendTapPoints(amount);
    }
  }

  private void tapjoy_spend_points_succeeded(int remaining_amount)
  {
    DebugManager.Log("Offerwall Tapjoy: spend points succeeded: remaining: " + remaining_amount.ToString());
        
    if(on_points_received_event != null)
    {
      // Feed the points that we observed at the start of this function from tapjoy.
      on_points_received_event(s_tapjoy_balance, OfferWallProviders.TapJoy);
    }
    s_tapjoy_balance = remaining_amount;
  }
		
  private void tapjoy_connect_failed()
  {
    TapjoyPlugin.connectCallFailed -= tapjoy_connect_failed;
    TapjoyPlugin.connectCallSucceeded -= tapjoy_connect_succeeded;
    DebugManager.Log("Offerwall Tapjoy: failed to initialize");
  }
  
  private void tapjoy_connect_succeeded()
  {
    TapjoyPlugin.connectCallFailed -= tapjoy_connect_failed;
    TapjoyPlugin.connectCallSucceeded -= tapjoy_connect_succeeded;
    DebugManager.Log("Offerwall Tapjoy: initialized");
  }
}
