using UnityEngine;

/// <summary>
/// A house-ad banner for one of the studio's other games. A tap opens that game's store page.
/// </summary>
public class AdBanner : MonoBehaviour
{
	[SerializeField] private AdSystem.InternalAdType m_internal_ad_type = AdSystem.InternalAdType.AdsRemoved;

	public AdSystem.InternalAdType get_internal_ad_type()
	{
		return m_internal_ad_type;
	}

	void OnClick()
	{
		AdSystem.internal_banner_button_hit(m_internal_ad_type);
	}
}
