using UnityEngine;

/*
 * This should be the class the rest of the codebase interfaces with.
 * Create this once and only once (singleton). 
 */

[RequireComponent (typeof (AdvertisingConfiguration))]
public class AdvertisingManager : MonoBehaviour
{
  private const string OFFERWALL_TEST_CASE_KEY = "OFFERWALL_TEST_CASE";
  private const string AB_TEST_SUBTYPE_1 = "ABTest";
  private const string AB_TEST_PROVIDER_KEY = "ABTest::OfferwallProvider";

  private OfferWallManager m_offerwall_manager;
  
  private void Awake()
  {
    // Keeps the manager and its provider event hookups alive across scene loads.
    DontDestroyOnLoad(this);
  }
  
  /// <summary>
  /// Bit flags of allowed providers; All until initialize or initialize_test_case sets it.
  /// </summary>
  private OfferWallProviders m_offer_wall_test_case = OfferWallProviders.All;
  public OfferWallProviders get_offerwall_test_case()
  {
    return m_offer_wall_test_case;
  }
  
  public void initialize(OfferWallManager offerwall_manager, OfferWallProviders default_providers = OfferWallProviders.All)
  { 
    // Attaches this thread to the Java VM before any Android plugin call is made.
    AndroidJNI.AttachCurrentThread();
    
    m_offerwall_manager =  offerwall_manager;
    // The passed providers replace any test case chosen earlier, so call initialize_test_case
    // first and pass its result if it should apply.
    m_offer_wall_test_case = default_providers;

    if (m_offerwall_manager != null)
    {
      AdvertisingConfiguration config = GetComponent<AdvertisingConfiguration>();
      m_offerwall_manager.initialize(config, m_offer_wall_test_case);
    }
    else
      DebugManager.LogError("No OfferWallManager passed to initialization of AdvertisingManager!");
  }
  
  public void initialize_test_case()
  {
    // Once saved, the same provider is reused on every later launch so a device stays in one test
    // group.
    if (PlayerPrefs.HasKey(OFFERWALL_TEST_CASE_KEY) == true)
    {
      m_offer_wall_test_case = (OfferWallProviders)PlayerPrefs.GetInt(OFFERWALL_TEST_CASE_KEY, (int)OfferWallProviders.All);
      DebugManager.Log("AdvertisingManager.initialize_test_case() has already selected provider: " + m_offer_wall_test_case);      
    }
    else
    {
      // We're relying on the mixpanel event to get aggregated without regard to actual device id 
      // to gauge how each offerwall is performing.  Otherwise per device id this test will have 
      // little meaning.
     
      string provider_text = string.Empty;
      // For this release only TapJoy may be selected; the other cases are kept for later test
      // rounds.
      Advertiser provider_dice_roll = Advertiser.TapJoy;
      
      switch (provider_dice_roll)
      {
      case Advertiser.TapJoy:
        m_offer_wall_test_case = OfferWallProviders.TapJoy;
        provider_text = "TapJoy";
        break;
        
      case Advertiser.Aarki:     
        Debug.LogError ("For the 5/22 release we should never be here.  Report error to Programming.");
        m_offer_wall_test_case = OfferWallProviders.Aarki;
        provider_text = "Aarki";
        break;
          
      case Advertiser.NativeX:     
        Debug.LogError ("For the 5/22 release we should never be here.  Report error to Programming.");
        m_offer_wall_test_case = OfferWallProviders.NativeX;
        provider_text = "NativeX";
        break;

      default:
        Debug.LogError ("Unhandled case for AdvertisingManager.initialize_test_case ().  We should never be here.");
        m_offer_wall_test_case = OfferWallProviders.None;
        provider_text = "None";
        break;
      }
      
      DebugManager.Log("AdvertisingManager.initialize_test_case() is choosing provider: " + m_offer_wall_test_case);
      // Saved before the metrics event so the choice is kept even if logging fails.
      PlayerPrefs.SetInt(OFFERWALL_TEST_CASE_KEY, (int)m_offer_wall_test_case);
      // Logged only on the first choice, so each device reports its group once.
      MetricsManager.log_event(provider_text, AB_TEST_SUBTYPE_1, AB_TEST_PROVIDER_KEY);
    }
  }
  
  /// <summary>
  /// Event hookups follow component enable state; the manager guards against double attach.
  /// </summary>
  private void OnEnable()
  {
    if (m_offerwall_manager != null)
      m_offerwall_manager.on_enable();
  }
  
  private void OnDisable()
  {
    if (m_offerwall_manager != null)
      m_offerwall_manager.on_disable();
  }
}
