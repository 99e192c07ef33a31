using UnityEngine;
using Facebook.MiniJSON;

/// <summary>
/// This class hands the internal banners over to the ad system so it can show them accordingly.
/// </summary>


public class BannerCount : MonoBehaviour
{
  /// <summary>
  /// Handed over once in Start; if the ad system is not yet set at that point the banners are never
  /// registered.
  /// </summary>
  [SerializeField] private GameObject[] m_internal_banners;
  
  // Use this for initialization
  void Start()
  {
    if(State.s_ad_system_script != null)
    {
      State.s_ad_system_script.internal_banner_setup(m_internal_banners);  
    }    
  }
}
