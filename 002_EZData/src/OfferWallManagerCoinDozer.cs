using UnityEngine;
/// <summary>
/// This class is where we handle the hook up to CoinDozer's IAP pipeline for crediting points.
/// </summary>
public class OfferWallManagerCoinDozer : OfferWallManager
{
// Local Constants
  private const string OLD_TAPJOY_PLAYER_PREF_KEY = "tj_coins_rec";
  
// OfferWallManager
  public override void initialize(AdvertisingConfiguration config, OfferWallProviders valid_providers) 
  {
    // Private init 
    // For high level api
    base.initialize(config, valid_providers);
    // For local object management (cache in the case of IAP)
    on_points_changed_event += points_changed_handler_coindozer;
    // For session SDK management
    SessionManager.on_application_resume_event += on_application_resume_coin_dozer;
    
    // Subscribed after base init because the provider list only exists then.
    foreach (var offer_wall in m_offer_wall_providers)
    {
      offer_wall.on_offerwall_closed_event += on_offer_wall_closed;
    }
  }
    
  public override void show_offerwall()
  {
    // Offer walls need the device plugins, so the editor does nothing.
    if (Application.isEditor == true)
    {
      return;
    }
    
    if (Application.internetReachability == NetworkReachability.NotReachable)
    {
      StatusMessage.show_message("Internet Connection Required", 3, false);
    }
    else
    {
      // set the flag to not start a new session on resume because it will open a new session when the offer wall closes
      SessionManager.set_start_new_session_on_resume(false);
      base.show_offerwall();
      // Turn off device shaking while offer wall open
      State.s_spawner_script.disable_shake_system();
    }
  }

  /// <summary>
  /// Turns newly received points into coins and clears the accumulated total.
  /// </summary>
  public void points_changed_handler_coindozer(int points, OfferWallProviders provider)
  {
    if (provider == OfferWallProviders.TapJoy)
    {
      // An older saved Tapjoy count is subtracted once and then zeroed: saved 30 and 100 new
      // points grant 70; if the saved count exceeds the points, nothing is subtracted, but it is
      // still zeroed.
      int old_tapjoy_balance = PlayerPrefs.GetInt(OLD_TAPJOY_PLAYER_PREF_KEY, 0);
  		if (old_tapjoy_balance > 0)
  		{
  		  if (points - old_tapjoy_balance >= 0)
  		  {
  			  points -= old_tapjoy_balance;
  		  }	 
        PlayerPrefs.SetInt(OLD_TAPJOY_PLAYER_PREF_KEY, 0);
  		}
    }
        
    // Watch for zero accumulated points
    int local_accumulated = get_accumulated_points();
    // Stops when nothing is accumulated, for example the reset's own 0 event re-entering this
    // handler.
    if (local_accumulated < 1)
    {
      return;
    }
    
    // Reset comes before the grant; it re-enters this handler with 0 points, which the check above
    // ends.
    reset_accumulated_points();
    if (points < 1)
    {
      return;
    }
    
    call_on_points_redeemed(points, provider);

    //grant coins to coindozer as if a purchase was made
    State.s_iap_script.apply_purchase( "+ " + points + " Free Coins!", points, InAppPurchasing.ProductType.Coins);
  }

  // SessionManager resume handler
#region Session controls
  public void on_application_resume_coin_dozer(bool start_new_session)
  {
    // Input is unblocked once the app returns from the offer wall.
    NGUIInputBlocker.set_ngui_blocker_status(false);
  }
#endregion

public void on_offer_wall_closed()
  {
  }
}
