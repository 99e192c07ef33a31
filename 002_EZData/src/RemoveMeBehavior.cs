/*
 * Destroys its GameObject in Awake when the flag for the running platform and edition is set: free
 * or pro on iPhone and iPad, Google or Amazon on Android.
 */
using UnityEngine;

public class RemoveMeBehavior : MonoBehaviour {
	
	[SerializeField] private bool m_iphone_free;
	[SerializeField] private bool m_iphone_pro; // iphone
	[SerializeField] private bool m_ipad_free;
	[SerializeField] private bool m_ipad_pro;
	[SerializeField] private bool m_google;
	[SerializeField] private bool m_amazon;

	private void Awake() {
		// Each flag applies to exactly one platform and edition pair; on any other platform the
		// object is kept.
		if(
			(Platforms.platform == Platform.IPHONE && !Platforms.isPro && m_iphone_free) ||
			(Platforms.platform == Platform.IPHONE &&  Platforms.isPro && m_iphone_pro) ||
			(Platforms.platform == Platform.IPAD && !Platforms.isPro && m_ipad_free) ||
			(Platforms.platform == Platform.IPAD &&  Platforms.isPro && m_ipad_pro) ||
			(Platforms.platform == Platform.ANDROID && !Platforms.isAmazon && m_google) ||
			(Platforms.platform == Platform.ANDROID &&  Platforms.isAmazon && m_amazon)
			)
		{
			// kill me
			Destroy(gameObject);
		}
	}
}
