using UnityEngine;
using System.Collections.Generic;


// The thing that holds onto the various offerwall implementions
public class OfferWallManager
{
  /// <summary>
  /// PlayerPrefs key for points received but not yet turned into coins.
  /// </summary>
  private const string ACCUMULATED_POINTS_SAVE_KEY = "ACCUMULATED_POINTS";
  
  public event System.Action<int, OfferWallProviders> on_points_changed_event = null;
  public event System.Action<int, OfferWallProviders> on_points_redeemed_event = null;
  
  // Manager data
  private int m_accumulated_points = 0;

  // Providers
  protected List< IOfferWall > m_offer_wall_providers;
  
  // State
  private bool m_enabled = false;

  /// <summary>
  /// Initialization
  /// </summary>
  /// <param name="config">Configuration.  Used to select and configure the offer wall implementations to use.</param>
  public virtual void initialize(AdvertisingConfiguration config, OfferWallProviders valid_providers)
  {
    // NGUI thread needs to attach to java for tapjoy
    if (Application.platform == RuntimePlatform.Android) 
    {
      AndroidJNI.AttachCurrentThread();
    }
    
    // Providers are added only when the config enables them and the flags allow them; the list can
    // end up empty.
    m_offer_wall_providers = new List<IOfferWall>();
    
    if(config.TapJoyConfig != null && 
       config.TapJoyConfig.enabled == true &&
       (valid_providers & OfferWallProviders.TapJoy) != 0 )
    {
      m_offer_wall_providers.Add(new OfferWallTapjoy());
    }
    
    if (config.AarkiConfig != null && 
        config.AarkiConfig.enabled == true &&
        (valid_providers & OfferWallProviders.Aarki) != 0 )
    {
      Debug.LogError ("**** For the 5/22 release we should never be here.  Report error to Programming. ****");
      m_offer_wall_providers.Add(new OfferWallAarki());
    }
    
    if (config.NativeXConfig != null && 
        config.NativeXConfig.enabled == true &&
        (valid_providers & OfferWallProviders.NativeX) != 0)
    {
      Debug.LogError ("**** For the 5/22 release we should never be here.  Report error to Programming. ****");
      m_offer_wall_providers.Add(new OfferWallNativeX());
    }
    
    // Handler is attached before initialize so points reported during provider start-up are not
    // lost.
    foreach (var offer_wall in m_offer_wall_providers)
    {
      offer_wall.on_points_received_event += point_query_handler;
      offer_wall.initialize(config);
    }

    // Order matters: callbacks attach, saved balances load, then the first query runs so it diffs
    // against restored totals.
    on_enable();
    restore_point_data();
    // Every resume triggers a new query.
    SessionManager.on_application_resume_event += on_application_resume;
    start_point_query();
    DebugManager.Log("Offerwall Manager: Initialized");
  }

  /// <summary>
  /// on_enable (): Must be called to setup callbacks with underlying 3p component.
  ///     This layer will delegate this to the underlying implmentations
  /// </summary>
  public void on_enable()
  {
    // The flag makes repeated enable calls harmless, so provider events are never attached twice.
    if (m_enabled == false)
    {
      foreach (var offer_wall in m_offer_wall_providers)
      {
        offer_wall.on_enable();
      }
      DebugManager.Log("Offerwall Manager: Events Attached");
      m_enabled = true;
    }    
  }

  /// <summary>
  /// on_disable (): should be called to tear down callbacks with underlying 3p component.  
  ///     This layer will delegate this to the underlying implmentations
  /// </summary>
  public void on_disable()
  {
    if (m_enabled == true)
    {
      foreach (var offer_wall in m_offer_wall_providers)
      {
        offer_wall.on_disable();
      }
      DebugManager.Log("Offerwall Manager: Events Detached");
      m_enabled = false;
    }
  }

 /// <summary>
 // show_offerwall (): The * user * facing api call to show an offerwall.
 //     This method remains virtual, so that it can be shimmed via a decorator in the project.
 // </summary>
  public virtual void show_offerwall()
  {
    // A/B test: choose which provider to show.
    if (m_offer_wall_providers.Count == 0)
    {
      return;
    }
    
    // Int Range excludes the top, so any index from 0 to Count-1 can be picked, each equally
    // likely.
    int random_offerwall_for_test_case = Random.Range(0, m_offer_wall_providers.Count);
    IOfferWall[] enabled_walls = m_offer_wall_providers.ToArray();
    if (enabled_walls != null)
      show_specific_offerwall(enabled_walls[random_offerwall_for_test_case].get_advertiser());
  }
  
/// <summary>
/// show_specific_offerwall(): The * user * facing API call to show a specific offerwall
/// </summary>
  public void show_specific_offerwall(Advertiser adver)
  {
    DebugManager.Log("Offerwall Manager: show_specific_offerwall: attempting show for " + adver.ToString());
    foreach (var offerwall in m_offer_wall_providers)
    {
      // Only the first provider with that advertiser is shown; an advertiser not in the list shows
      // nothing.
      if (offerwall.get_advertiser() == adver)
      {
        offerwall.show_offerwall();
        break;
      }
    }
  }
  
 /// <summary>
/// start_point_query (): async kickoff interface initiating a point query.  Results are back via an async event.  
/// See point_query_handler ().
/// </summary>
  public void start_point_query()
  {
    DebugManager.Log("Offerwall Manager: start_point_query ()");
    foreach (var offerwall in m_offer_wall_providers)
    {
      offerwall.start_point_query();
    }    
  }
  
  public void on_application_resume(bool should_start_new_session)
  {
    start_point_query();
  }
    
/// <summary>
/// point_query_handler (): callback for async notification to normalize the 3p callback data.
/// </summary>  
  public void point_query_handler(int points, OfferWallProviders provider)
  {
    // Points are added and saved before listeners run, so a listener that resets the total sees
    // this batch included.
    m_accumulated_points += points;
    save_point_data();
   
    if(on_points_changed_event != null)
    {
      on_points_changed_event(points, provider);
    }
  }

/// <summary>
/// Should be local to provider independent methods that range from A/B test bookeping
/// through points records.  
/// </summary>  
  public int get_accumulated_points()
  {
    return m_accumulated_points;
  }

  /// <summary>
  /// Fires with 0 points and provider None so listeners can tell a reset from a real grant.
  /// </summary>
  public void reset_accumulated_points()
  {
    m_accumulated_points = 0;
    save_point_data();
    if(on_points_changed_event != null)
    {
      on_points_changed_event(0, OfferWallProviders.None);
    }
  }
  
  /////////////////////////////////////////////////////
// Child class Helpers
/////////////////////////////////////////////////////
  protected void call_on_points_redeemed(int num_points_redeemed, OfferWallProviders provider)
  {
    if(on_points_redeemed_event != null)
    {
      on_points_redeemed_event(num_points_redeemed, provider);
    }
  }

  /////////////////////////////////////////////////////
// Save system interface
/////////////////////////////////////////////////////
  private void restore_point_data()
  {
    DebugManager.Log("Restoring Offerwall Point Data");
    // A missing key reads as 0.
    m_accumulated_points = PlayerPrefs.GetInt(ACCUMULATED_POINTS_SAVE_KEY);
    foreach (var offer_wall in m_offer_wall_providers)
    {
      offer_wall.restore_point_data();
    }
  }

  private void save_point_data()
  {
    DebugManager.Log("Saving Offerwall Point Data");
    PlayerPrefs.SetInt(ACCUMULATED_POINTS_SAVE_KEY, m_accumulated_points);
    // Each provider saves its own balance alongside the manager total.
    foreach (var offer_wall in m_offer_wall_providers)
    {
      offer_wall.save_point_data();
    }
  }

/// <summary>
/// The tapjoy SDK needs the action_complete () method at least per today's platform 
/// documentation.  
/// </summary>  
  public void action_complete(string action_id)
  {
    foreach (var offer_wall in m_offer_wall_providers)
    {
      offer_wall.action_complete(action_id);
    }
  }

/// <summary>
/// App handler for "do we show the support/help screen" or "do we show offerwall" or "skip offerwall"
/// type and such flows.
/// </summary>  
  public bool has_active_offerwalls()
  {
    // False when no provider passed the config and flag checks in initialize.
    return (m_offer_wall_providers.Count > 0);
  }
}
