using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Controls the bottom banner through the plugin, with a limit on how often banners are created.
/// </summary>
public class AdMobScript : MonoBehaviour 
{
	/*****************
	 * 	CONSTANTS
	*******************/
	private const	float	MIN_TIME_BETWEEN_CREATE_BANNER	= 10f;
	private const	float	MIN_CREATE_BANNER_YIELD			= 0.1f;

	/*****************
	 * 	STATIC INSTANCE DATA
	*******************/
	private static bool s_show_banner_on_recieve_ad	= false;
	private static bool s_create_banner_called		= false;
		
	/*****************
	 * 	INSTANCE DATA
	*******************/
	private bool m_init_admob_coroutine_active;

	private static bool s_banner_recieved = false;
	/// <summary>
	/// Starts negative so the first create call happens without any wait.
	/// </summary>
	private static float s_time_of_last_create_banner = -MIN_TIME_BETWEEN_CREATE_BANNER;

    private void Awake()
	{
        State.s_admob_script	= this;

		// Handlers are attached in Awake and removed in OnDestroy, so only live instances of this
		// component receive plugin events.
		AdMobAndroidManager.failedToReceiveAdEvent	+= failed_to_receive_ad_event;
		AdMobAndroidManager.receivedAdEvent			+= received_ad_event;
		
		NetworkStateManager.add_connected_event(connection_changed_event);
	}

	private void OnDestroy()
	{
		AdMobAndroidManager.failedToReceiveAdEvent	-= failed_to_receive_ad_event;
		AdMobAndroidManager.receivedAdEvent			-= received_ad_event;
		NetworkStateManager.remove_connected_event(connection_changed_event);
	}

	private void received_ad_event()
	{
		// this function gets called when the plugin receives an ad, but not necessarily after
		// create_banner() gets called, since banners settings are stored in the plugin after
		// the banner is created/loaded
		
		if (AdSystem.should_show_external_banner_ads() == false) {
			return;
		}
		
		// A received external ad turns off the internal ad. A failed load turns it back on.
		State.s_ad_system_script.set_internal_ad_active(false);

		// A banner the plugin delivers may arrive after a hide request, so it is shown only if
		// wanted and no interstitial is up.
		if (s_show_banner_on_recieve_ad && !AdSystem.is_interstitial_active())
		{
			show_banner();
		}
		else
		{
			hide_banner();
		}
		
		s_banner_recieved = true;
	}
	
	private void failed_to_receive_ad_event(string error)
	{
		State.s_ad_system_script.set_internal_ad_active(true);

		hide_banner();
		
		s_banner_recieved = false;
	}

	private void init_admob()
	{
		// dont init if user has no internet access
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		// dont init if on android and the user has an old device
		// This is due to out of memory crashes and a laggy game.
		if (Platforms.platform == Platform.ANDROID && Utility.device_generation < 3)
		{
			return;
		}
		
		// dont init if iOS and the user has iphone first gen, or ipod first gen
		if (Platforms.platform == Platform.IOS)
		{
			if (Utility.device_generation <= 2)
			{
				return;
			}

			if(!SystemInfoHelper.OSVersionIsGreaterOrEqualToThisVersion("3.2f"))
			{
				return;
			}
		}

		init_plugin(AppIDs.AdMobID);
		
		if (AdSystem.should_show_external_banner_ads())
		{
			// The first successful init sets the banner to show once it arrives. Later inits keep
			// whatever set_banner_visible last chose.
			if (!s_create_banner_called)
			{
				s_create_banner_called = true;
				s_show_banner_on_recieve_ad = true;
			}
			
			create_banner();
		}
	}
	
	public void init_admob_debug()
	{
		if (Debug.isDebugBuild)
		{
			init_admob();
		}
	}
	
	private IEnumerator init_admob_coroutine()
	{
		// since connection status can be flickering on android calling Activity.onPause/onResume
		// we need to do some manual rate limiting to prevent crashes when creating the ad banners too frequently
		// removing the full screen layout when creating the banner helped significantly (by removing overlap with
		// launching the facebook external app) but this rate limiting still seems necessary
		
		// NOTE: this double checking shouldn't really be necessary - but just incase our rate limiting isn't working
		// we double check 
		
		if (m_init_admob_coroutine_active == false)
		{
			m_init_admob_coroutine_active = true;
			
			float time_since_last_create_banner = Time.time - s_time_of_last_create_banner;
			
			if (time_since_last_create_banner < MIN_TIME_BETWEEN_CREATE_BANNER)
			{
				// Example: if the last create was 7 seconds ago, this waits 3 seconds. It always
				// waits at least 0.1 seconds.
				yield return new WaitForSeconds(Mathf.Max(MIN_TIME_BETWEEN_CREATE_BANNER - time_since_last_create_banner, MIN_CREATE_BANNER_YIELD));
			}
			
			init_admob();
			
			m_init_admob_coroutine_active = false;

		}
	}
	
	private void connection_changed_event(bool connected)
	{
		// this is an optmized admob init function which should probably replace init_admob() since
		// we need custom rate limiting and we also need to check that admob isn't already initialized
		
		if (connected)
		{
			StartCoroutine(init_admob_coroutine());
		}
		else
		{
			hide_banner();
		}
	}
	
	public static void set_banner_visible(bool visible)
	{
		if (visible)
		{ 
			show_banner();
		}
		else
		{
			hide_banner();
		}
		// Remembered so that a banner arriving later obeys the latest visibility choice.
		s_show_banner_on_recieve_ad = visible;
	}
	
	private static void hide_banner()
	{
		AdMobAndroid.hideBanner(true);
	}
	
	private static void show_banner()
	{
		AdMobAndroid.hideBanner(false);
	}
	
	private static void init_plugin(string id)
	{
		AdMobAndroid.init(id);
	}
	
	public static void destroy_banner()
	{
		AdMobAndroid.destroyBanner();
	}

	private static void create_banner()
	{
		AdMobAndroid.createBanner(AdMobAndroidAd.SmartBanner, AdMobAdPlacement.BottomCenter);
		// Every create call is timestamped, including debug creates, and this is what the
		// coroutine rate-limits against.
		s_time_of_last_create_banner = Time.time;
	}
	
	public static void create_banner_debug()
	{
		if (Debug.isDebugBuild)
		{
			create_banner();
		}
	}
	
	public static bool is_banner_ad_received()
	{
		return s_banner_recieved;
	}
}
