/*
 * Matches the running platform and pro flag against one inspector entry; CaseStudy accepts any
 * matching entry.
 */
using UnityEngine;

[System.Serializable]
public class CoinDozerPlatform {
  [SerializeField] public Platform m_platform;
  [SerializeField] public bool     m_pro;
  
  public bool is_correct_platform() {
    if (Platforms.platform == m_platform
    &&  Platforms.isPro == m_pro) {
      return true;
    }
    
    return false;
  }
}
