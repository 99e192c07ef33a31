/*
 * Holds the Inspector-set offerwall settings for the Tapjoy, Aarki and NativeX providers, with one
 * entry per store or device variant, plus a point query timeout. Each provider's property returns
 * the Amazon entry when Platforms.isAmazon is true and the Google entry otherwise. The offerwall
 * classes read these properties in their initialize methods and skip setup when the entry is null
 * or its enabled flag is false.
 */
using UnityEngine;

public class AdvertisingConfiguration : MonoBehaviour
{
  [SerializeField]  private TapJoyConfiguration tapjoy_iphone_config;
  [SerializeField]  private TapJoyConfiguration tapjoy_iphone_pro_config;
  [SerializeField]  private TapJoyConfiguration tapjoy_ipad_config;
  [SerializeField]  private TapJoyConfiguration tapjoy_ipad_pro_config;
  [SerializeField]  private TapJoyConfiguration tapjoy_google_config;
  [SerializeField]  private TapJoyConfiguration tapjoy_amazon_config;

  [SerializeField]  private AarkiConfiguration aarki_iphone_config;
  [SerializeField]  private AarkiConfiguration aarki_iphone_pro_config;
  [SerializeField]  private AarkiConfiguration aarki_ipad_config;
  [SerializeField]  private AarkiConfiguration aarki_ipad_pro_config;
  [SerializeField]  private AarkiConfiguration aarki_google_config;
  [SerializeField]  private AarkiConfiguration aarki_amazon_config;

  [SerializeField]  private NativeXConfiguration nativex_iphone_config;
  [SerializeField]  private NativeXConfiguration nativex_iphone_pro_config;
  [SerializeField]  private NativeXConfiguration nativex_ipad_config;
  [SerializeField]  private NativeXConfiguration nativex_ipad_pro_config;
  [SerializeField]  private NativeXConfiguration nativex_google_config;
  [SerializeField]  private NativeXConfiguration nativex_amazon_config;

  /// <summary>
  /// Defaults to 2 seconds, but a value saved in the scene or prefab overrides it;
  /// PointQueryTimeout only reads it.
  /// </summary>
  [SerializeField] private int point_query_timeout_in_seconds = 2;
  public int PointQueryTimeout  { get { return point_query_timeout_in_seconds; } }

  /// <summary>
  /// The platform is checked on every read, so callers get whichever entry matches the running
  /// store at that moment.
  /// </summary>
  public TapJoyConfiguration TapJoyConfig { get { if (Platforms.isAmazon) return tapjoy_amazon_config; return tapjoy_google_config; } }
  public AarkiConfiguration AarkiConfig { get { if (Platforms.isAmazon) return aarki_amazon_config; return aarki_google_config; } }
  public NativeXConfiguration NativeXConfig { get { if (Platforms.isAmazon) return nativex_amazon_config; return nativex_google_config; } }

}

/// <summary>
/// Being Serializable lets Unity show these plain classes as nested fields of
/// AdvertisingConfiguration in the Inspector; enabled defaults to false, so an untouched entry
/// keeps its provider off.
/// </summary>
[System.Serializable]
public class TapJoyConfiguration
{
  [SerializeField] public  bool enabled;
  [SerializeField] public  string application_id = string.Empty;
  [SerializeField] public  string application_secret_key = string.Empty;
}

[System.Serializable]
public class AarkiConfiguration
{
  [SerializeField] public  bool enabled;
  [SerializeField] public  string application_id = string.Empty;
  [SerializeField] public  string client_security_key = string.Empty;
  [SerializeField] public  string offer_wall_placement_id = string.Empty;
}

[System.Serializable]
public class NativeXConfiguration
{
  [SerializeField] public  bool enabled;
  /// <summary>
  /// Unlike the other providers, this id is an int, and it is passed as is both to NativeX
  /// initialization and to appWasRun.
  /// </summary>
  [SerializeField] public  int application_id = 0;
  [SerializeField] public  string display_name = string.Empty;
  [SerializeField] public  string application_package_name = string.Empty;
  [SerializeField] public  string publisher_id = string.Empty;
}
