/*
 * Adapts the Aarki Android SDK to IOfferWall. It registers the app from config, opens the wall at
 * the configured placement and asks for the balance. When a balance arrives, it reports only the
 * increase over the last balance seen and then saves the new total. on_enable must run before any
 * balance query if its result is to be handled.
 */
using UnityEngine;


public class OfferWallAarki : IOfferWall
{
  private const string AARKI_BALANCE_SAVE_KEY = "AARKI_BALANCE";

  /// <summary>
  /// Static, so every instance shares one last-seen Aarki total; it is the baseline that later
  /// balances are compared with.
  /// </summary>
  private static int s_aarki_balance = 0;
  private static string s_aarki_placement_id = string.Empty;

  public event System.Action<int, OfferWallProviders> on_points_received_event = null;
  public event System.Action on_offerwall_closed_event = null;

  /////////////////////////////////////////////
  /// IOfferWall API
  /////////////////////////////////////////////

  Advertiser IOfferWall.get_advertiser()
  {
    return (Advertiser.Aarki);
  }

  void IOfferWall.shutdown()
  {
    ((IOfferWall) this).on_disable();
  }

  void IOfferWall.restore_point_data()
  {
    // The saved value is added to the current static total rather than replacing it; a missing key
    // reads as 0.
    s_aarki_balance += PlayerPrefs.GetInt(AARKI_BALANCE_SAVE_KEY);
  }

  void IOfferWall.save_point_data()
  {
    PlayerPrefs.SetInt(AARKI_BALANCE_SAVE_KEY, s_aarki_balance);
  }
  
  void IOfferWall.action_complete(string action_id)
  {
    // NO-OP
  }

  void IOfferWall.initialize(AdvertisingConfiguration config)
  {
    DebugManager.Log("Offerwall Aarki initializing");
    AarkiConfiguration aarki_config = config.AarkiConfig;
    // When Aarki is disabled or has no config, the placement id stays empty and the SDK is not
    // registered.
    if (aarki_config != null && aarki_config.enabled == true)
    {
      AarkiAndroid.registerApp(aarki_config.client_security_key, aarki_config.application_id);
      s_aarki_placement_id = config.AarkiConfig.offer_wall_placement_id;
      DebugManager.Log("Offerwall Aarki initialized");
    }
  }

  void IOfferWall.on_enable()
  {
    // Subscribes to the balance events; on_disable removes the same two handlers, and shutdown
    // goes through on_disable.
    AarkiAndroidManager.userBalanceFailedEvent += platform_aarki_user_balance_failed;
    AarkiAndroidManager.userBalanceRetrievedEvent += platform_aarki_user_balance_retrieved;
  }

  void IOfferWall.on_disable()
  {
    AarkiAndroidManager.userBalanceFailedEvent -= platform_aarki_user_balance_failed;
    AarkiAndroidManager.userBalanceRetrievedEvent -= platform_aarki_user_balance_retrieved;
  }

  void IOfferWall.show_offerwall()
  {
    DebugManager.Log("Calling AarkiAndroid.showOfferWall");
    AarkiAndroid.showOfferWall(s_aarki_placement_id);
  }

  void IOfferWall.start_point_query()
  {
    // The result comes back asynchronously through userBalanceRetrievedEvent or
    // userBalanceFailedEvent.
    AarkiAndroid.checkBalance(s_aarki_placement_id);
  }
    
  /////////////////////////////////////////////
  /// Aarki callbacks
  /////////////////////////////////////////////
  private void platform_aarki_user_balance_failed(string placement_id, string status)
  {
    DebugManager.Log("Offerwall Aarki: user balance check failed: " + status);
  }
  
  private void platform_aarki_user_balance_retrieved(string placement_id, int balance)
  {
    DebugManager.Log("Offerwall Aarki: user balance check retrieved: " + balance.ToString());
    if (on_points_received_event != null)
      on_points_received_event(System.Math.Max(balance - s_aarki_balance, 0), OfferWallProviders.Aarki);
    s_aarki_balance = balance;
    ((IOfferWall) this).save_point_data();
  }

  private void platform_aarki_failed_load_offer()
  {
    DebugManager.Log("Offerwall Aarki: ad failed to load");
  }

  private void platform_aarki_ignore_offer()
  {
    DebugManager.Log("Offerwall Aarki: offer ignored");
  }
}
