// The start's data context of the house-ad banners (NGUI): the ad system's banner index, which each banner's visibility binds.
namespace Host
{
	public class BannersContext : EZData.Context
	{
		readonly AdSystem m_ad_system;

		public BannersContext(AdSystem ad_system) { m_ad_system = ad_system; }

		public EZData.Property<int> BannerIndexProperty { get { return m_ad_system.BannerIndexProperty; } }
	}
}
