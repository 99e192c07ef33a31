/*
 * Decides which banners and full-screen interstitial ads the game shows and when. Each
 * interstitial request goes to either the Chartboost or the ValneRo network, and falls back to the
 * other network when one fails. Awake registers the instance as State.s_ad_system_script and
 * subscribes it to session, purchase, screen-change, network, Facebook, touch and ad-network
 * events, and those callbacks drive the rest. Shown interstitials are bracketed by
 * on_before_pause_event and on_after_pause_event, which share static flags for the active
 * interstitial, the idle timer and the spacing between ads. Internal banners cycle through an
 * index-keyed dictionary that internal_banner_setup builds, and the remove-ads swap and screen
 * refreshes only act after that setup has run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AdSystem : MonoBehaviour {
	private const int MAX_CHARTBOOST_INTERSTITIALS_ANDROID = 2;
	/// <summary>
	/// Each platform's Chartboost and ValneRo shares must add up to 100, which show_interstitial
	/// checks before choosing. The ValneRo value is the chance handed to the random pick, and
	/// Chartboost gets the request otherwise.
	/// </summary>
	private const int ANDROID_CHARTBOOST_PERCENTAGE = 50;
	private const int ANDROID_VALNERO_PERCENTAGE = 50;
	private const int ANDROID_CHARTBOOST_PERCENTAGE_KOREAN = 50;
	private const int ANDROID_VALNERO_PERCENTAGE_KOREAN = 50;
	private const int IOS_CHARTBOOST_PERCENTAGE = 50;
	private const int IOS_VALNERO_PERCENTAGE = 50;
	private const int AMAZON_CHARTBOOST_PERCENTAGE = 100;
	private const int AMAZON_VALNERO_PERCENTAGE = 0;
	/// <summary>
	/// Seconds without a touch, counted in Update, before show_idle_interstitial fires;
	/// on_touched_event resets the count.
	/// </summary>
	public const float IDLE_INTERSTITIAL_TIME = 90f;
	/// <summary>
	/// Minimum seconds between a dismissed interstitial and the next one, checked by both show
	/// paths against s_time_of_last_interstitial.
	/// </summary>
	private const float MIN_TIME_IN_BETWEEN_INTERSTITIALS = 90f;
	/// <summary>
	/// Chance in percent that a game-launch or new-session request goes to Chartboost instead of
	/// one of the ValneRo launch placements.
	/// </summary>
	public const int GAME_START_CHARTBOOST_PERCENTAGE = 70;
	/// <summary>
	/// Key under which TimeUtility stores when the out-of-coins interstitial last fired, for the
	/// 11-hour gap.
	/// </summary>
	private const string OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY = "ooc_last_interstitial_time";
	/// <summary>
	/// Seconds after which a pending ValneRo content request stops blocking new More Games
	/// requests.
	/// </summary>
	private const float MORE_GAMES_CONTENT_REQUEST_TIMEOUT = 5f;
	/// <summary>
	/// Seconds a network stays marked as failed after an error; during that window the other
	/// network's error handler does not fall back to it.
	/// </summary>
	private const float INTERSTITIAL_FAILURE_TIMEOUT = 20f;
	/// <summary>
	/// Stored as 1 or 0; Awake defaults a missing key to 1, so the dialog keeps being offered until
	/// a success click saves 0.
	/// </summary>
	private const string SHOULD_ASK_FOR_REVIEW_PREF = "should_ask_for_review";
	/// <summary>
	/// Chartboost location used instead of the default when the spending quota is complete; the
	/// suffix below does the same for ValneRo placement ids.
	/// </summary>
	private const string CHARTBOOST_CROSS_PROMO_PLACEMENT_ID = "coin_dozer_cp";
	private const string VALNERO_CROSS_PROMO_PLACEMENT_ID_SUFFIX = "_cp";
	
	[SerializeField] private string m_rate_us_dialog_title;
	[SerializeField] private string m_rate_us_dialog_question;
	
	/// <summary>
	/// Length of the array given to internal_banner_setup, used as the modulus when cycling; it
	/// does not count the AdsRemoved entry.
	/// </summary>
	private int m_internal_banner_count = 0;
	[SerializeField] private GameObject m_banner_collider;
	[SerializeField] private GameObject m_banner;
	/// <summary>
	/// Seconds between banner changes, read per platform through Value.
	/// </summary>
	[SerializeField] private PlatformInt m_internal_banner_cycle_time;
	/// <summary>
	/// Binding for the ads-removed banner, which is given the key right after the last real banner.
	/// </summary>
	[SerializeField] private NguiVisibilityBinding m_ads_removed_banner_ngui_visibility_binding;
	
	[NonSerialized] public bool m_show_interstitial_on_back_button_press = false;
	
	private bool m_android_interstitial_was_shown = false;
	/// <summary>
	/// Number of out-of-coins coroutines in flight; it lets the most recently started one win when
	/// several overlap.
	/// </summary>
	private int m_no_coins_coroutine_population = 0;
	
	/// <summary>
	/// True for 20 seconds after a Chartboost error; the ph flag below does the same for ValneRo.
	/// Each error handler reads the other flag before falling back.
	/// </summary>
	private bool m_cb_failed_and_waiting = false;
	private bool m_ph_failed_and_waiting = false;
	
	/// <summary>
	/// Maps the position of each accepted banner in the setup array to its ad type, plus one
	/// AdsRemoved entry after the last position; BannerIndex values are keys of this map.
	/// </summary>
	private Dictionary<int, InternalAdType> m_internal_ads = new Dictionary<int, InternalAdType>();
	
	/// Properties ///
		
	public EZData.Property<int> BannerIndexProperty
	{
		get { return _privateBannerIndexProperty; }
	}
	private readonly EZData.Property<int> _privateBannerIndexProperty = new EZData.Property<int>();

	private int BannerIndex
	{
		get { return BannerIndexProperty.GetValue(); }
		// Writing the index updates the bindable property and raises on_internal_ad_shown_event
		// with the entry's enum name, or with an empty string when the index has no entry, such as
		// -1.
		set 
		{ 
			BannerIndexProperty.SetValue(value);
			
			if (on_internal_ad_shown_event != null)
				on_internal_ad_shown_event(get_internal_ad_name_from_index(value));
		}
	}
	
	/// Event handler delegates ///
	
	public static event Action<string> on_internal_ad_shown_event = null;
	/// <summary>
	/// Raised with the enum name of the tapped banner before the connectivity check, so taps made
	/// offline are reported too.
	/// </summary>
	public static event Action<string> on_internal_ad_tapped_event = null;

	/// Checks ///
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		// Because of the Conditional attribute, calls to this method are removed from builds that
		// do not define UNITY_EDITOR.
		if (m_banner_collider == null)
			Debug.LogError("Banner collider not hooked up!", this);
		if (m_banner == null)
			Debug.LogError("Banner parent object not hooked up!", this);
		if (m_ads_removed_banner_ngui_visibility_binding == null)
			Debug.LogError("m_ads_removed_banner_ngui_visibility_binding not hooked up!", this);
	}
	
	/// Unity Methods ///
	
	void Awake()
	{
		// Registers this instance as the shared one; on_application_resume calls back through this
		// reference.
		State.s_ad_system_script = this;

		SessionManager.on_application_resume_event += on_application_resume;
		SessionManager.on_application_quit_event += on_application_quit;
		
		InAppPurchasing.on_remove_ads_purchased_event += on_remove_ads_purchased_event;
		// Every screen change refreshes the banner area; the ValneRo screen-change ads below are
		// added as a second handler only where ValneRo is supported.
		Menus.on_before_screen_change_event += on_before_screen_change_event;
		
		// Chartboost stuff
		ChartBoostAndroid.init(AppIDs.ChartBoostID, AppIDs.ChartBoostSignature);
		// Paired with onStop and onDestroy in on_application_quit.
		ChartBoostAndroid.onStart();
		ChartBoostAndroidManager.didFinishInterstitialEvent += chartboost_did_dismiss_interstitital;
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent += chartboost_error_handler;
		
		// ValneRo handlers and screen-change ads are wired only where ValneRo is supported.
		ValneRo.ValneRoManager valnero_manager_instance = ValneRo.ValneRoManager.instance;
		if (valnero_manager_instance && is_valnero_supported())
		{
			valnero_manager_instance.OnDismissContent += valnero_dismissed_content;
			valnero_manager_instance.OnErrorContentRequest += valnero_error_handler;
			valnero_manager_instance.OnWillDisplayContent += valnero_will_display_content;
			valnero_manager_instance.OnPurchasePresented += handle_valnero_purchases;
			
			Menus.on_before_screen_change_event += on_before_screen_change_event_valnero;
		}
		
		// When a Facebook login or dialog ends, whether it succeeds or fails, the idle
		// interstitial timer is re-enabled.
		GCFacebook.add_login_succeeded_event(fb_close_dialog_event);
		GCFacebook.add_login_failed_event(fb_close_dialog_event);
		FacebookManager.dialogFailedEvent += fb_close_dialog_event;
		FacebookManager.dialogCompletedWithUrlEvent += fb_close_dialog_event;
		
		NetworkStateManager.add_connected_event(connection_changed_event);
		
		// Any touch resets the idle interstitial counter.
		InputManager.on_game_object_touched_event += on_touched_event;
		
		s_should_ask_for_review = Convert.ToBoolean(PlayerPrefs.GetInt(SHOULD_ASK_FOR_REVIEW_PREF, 1));
		// Default ValneRo placement, used until set_valnero_placement_id replaces it.
		s_valnero_placement_id = AppIDs.ValneRoInterstitialContentID01;
	}
	
	public void start_ad_system()
	{
		FlurryData.init();
	}
	
	/// Internal ads stuff ///

	private static bool			s_internal_banners_initialized = false;
	
	public static bool is_valnero_supported()
	{
		// The device's Android ID is compared with a small blocklist, and Amazon builds are
		// excluded as well; many show paths check this before using ValneRo.
		string id = SystemInfoHelper.get_android_id();
		
		foreach (string some_id in INVALID_VALNERO_IDS)
		{
			if (some_id.Equals(id))
				return false;
		}
		
		if (Platforms.isAmazon)
			return false;
		
		return true;
	}
	
	private static void fb_close_dialog_event(string s)
	{
		// Only re-enables counting; the counter keeps the seconds it had already accumulated.
		set_idle_interstitial_counter_active(true);
	}
	
	private static void fb_close_dialog_event()
	{
		// Overload for the parameterless login events, which forwards to the string version.
		fb_close_dialog_event(string.Empty);
	}
	
	private void on_remove_ads_purchased_event()
	{
		// The banner swap needs the dictionary from setup; the AdMob banner is destroyed either
		// way.
		if (s_internal_banners_initialized)
		{
			BannerIndex = get_internal_ad_index_from_type(InternalAdType.AdsRemoved);
			refresh_ad_space_filler(Menus.CurrentScreen);
		}
		AdMobScript.destroy_banner();
	}
	
	public void internal_banner_setup(GameObject[] internal_banners)
	{
		// The dictionary is built before the empty check, so an empty array still leaves the
		// AdsRemoved entry at key 0 and marks setup as done.
		init_list_of_internal_ads(internal_banners);
		m_internal_banner_count = internal_banners.Length;
		if (m_internal_banner_count <= 0)
		{
			Debug.LogError("No internal banners!", this);
			return;
		}
		
		// Buyers of remove-ads get the ads-removed banner and no cycling.
		if (InAppPurchasing.RemoveAdsPurchased)
		{
			BannerIndex = get_internal_ad_index_from_type(InternalAdType.AdsRemoved);
			refresh_ad_space_filler(Menus.CurrentScreen);
			return;
		}
		
		if (!should_show_internal_banner_ads())
		{
			set_internal_ad_active(false);
			return;
		}
		
		// Starts on a random real banner; the int overload of Random.Range excludes its upper
		// bound, so the result is 0 to count - 1.
		BannerIndex = UnityEngine.Random.Range(0, m_internal_banner_count);
		StartCoroutine(next_ad_coroutine());
	}
	
	public void set_internal_ad_active(bool active)
	{
		if (m_banner != null)
			m_banner.SetActive(active);
		if (m_banner_collider != null)
			m_banner_collider.SetActive(active);
	}
	
	private IEnumerator next_ad_coroutine()
	{
		// The eligibility check runs once at start. Afterwards only a remove-ads purchase stops
		// the loop, and it is noticed after the next wait.
		if (should_show_internal_banner_ads() && !InAppPurchasing.RemoveAdsPurchased)
		{
			while (true)
			{
				yield return new WaitForSeconds(m_internal_banner_cycle_time.Value);
				if (InAppPurchasing.RemoveAdsPurchased)
					break;
				
				// Wraps with the banner count, so with 4 banners index 3 moves to 0, and the
				// AdsRemoved key is never reached by cycling.
				BannerIndex = (BannerIndex + 1) % m_internal_banner_count;
			}
		}
	}
	
	public void hide_ads()
	{
		AdMobScript.set_banner_visible(false);
		set_internal_ad_active(false);
	}
	
	public void show_ads()
	{
		// The external AdMob banner is preferred when it is allowed, loaded and online. Otherwise
		// internal banners are used, and when neither applies the current visibility is left
		// unchanged.
		if (should_show_external_banner_ads() && AdMobScript.is_banner_ad_received() && NetworkStateManager.is_connected())
		{
			set_internal_ad_active(false);
			AdMobScript.set_banner_visible(true);
		}
		else if (should_show_internal_banner_ads())
		{
			set_internal_ad_active(true);
			AdMobScript.set_banner_visible(false);
		}
	}
	
	public static bool should_show_internal_banner_ads()
	{
		return should_show_internal_banner_ads(Menus.CurrentScreen);
	}
	
	public static bool should_show_internal_banner_ads(ScreenType current_screen)
	{
		// Pro builds show no banners. Remove-ads buyers still see the banner area on the Puzzle
		// screen, where BannerIndex points at the ads-removed banner.
		if (Platforms.isPro)
			return false;
			
		if (InAppPurchasing.RemoveAdsPurchased && current_screen != ScreenType.Puzzle)
			return false;
		
		return true;
	}
	
	public static bool should_show_external_banner_ads()
	{
		if (Platforms.isPro)
			return false;
		
		// A completed spending quota hides external banners, while internal ones stay allowed.
		if (State.get_spending_quota_complete())
			return false;
		
		if (InAppPurchasing.RemoveAdsPurchased)
			return false;
		
		return true;
	}
	
	private static bool should_show_interstitials()
	{
		// iOS Pro and remove-ads buyers get no interstitials, Android Pro gets them only for
		// installs inside a fixed date window, and every other build gets them.
		if (Platforms.platform == Platform.iOS && Platforms.isPro)
			return false;
			
		if (InAppPurchasing.RemoveAdsPurchased)
			return false;
		
		// Only show ads for installs within this date range on android pro
		if (Platforms.platform == Platform.Android && Platforms.isPro)
		{
			// A missing install_time defaults to now, so the window check uses today's date.
			System.DateTime install_date = TimeUtility.get_date_from_key("install_time", System.DateTime.Now);
			System.DateTime start_date = new System.DateTime(s_show_ads_start_year, s_show_ads_start_month, s_show_ads_start_day);
			System.DateTime end_date = new System.DateTime(s_show_ads_end_year, s_show_ads_end_month, s_show_ads_end_day);
			// Both ends are inclusive and compared by date only.
			if (install_date.Date >= start_date && install_date.Date <= end_date)
			{
				return true;
			}
			return false;
		}
		
		return true;
	}
	
	/// Interstitial content ads ///

	private static string		s_valnero_placement_id = string.Empty;
	/// <summary>
	/// Device IDs for which is_valnero_supported returns false.
	/// </summary>
	private static readonly string[] INVALID_VALNERO_IDS = { "9774d56d682e549c" };
	
	/// <summary>
	/// Fixed install-date window used for Android Pro in should_show_interstitials.
	/// </summary>
	private static int			s_show_ads_start_year = 2012;
	private static int			s_show_ads_start_month = 3;
	private static int			s_show_ads_start_day = 14;
	private static int			s_show_ads_end_year = 2012;
	private static int			s_show_ads_end_month = 4;
	private static int			s_show_ads_end_day = 30;

	/// <summary>
	/// Starts one full gap in the past so the first interstitial is allowed at once: at Time.time
	/// 0, 0 - (-90) = 90, which is not below 90.
	/// </summary>
	private static float 		s_time_of_last_interstitial = -MIN_TIME_IN_BETWEEN_INTERSTITIALS;

	private static bool			s_more_games_content_requested = false;
	/// <summary>
	/// Starts one timeout in the past for the same reason as s_time_of_last_interstitial.
	/// </summary>
	private static float		s_more_games_content_request_timestamp = -MORE_GAMES_CONTENT_REQUEST_TIMEOUT;
	
	/// <summary>
	/// Each show call sets this, and the error handlers read it to decide whether to try the other
	/// network.
	/// </summary>
	private static bool 		s_use_interstitial_failure_fallback = true;
	
	/// <summary>
	/// True between on_before_pause_event and on_after_pause_event; show_interstitial and the
	/// new-session path do nothing while it is set.
	/// </summary>
	private static bool 		s_interstitial_is_active = false;
	
	public void set_valnero_placement_id(string id)
	{
		// Null or empty input is logged and the previous placement is kept.
		if (string.IsNullOrEmpty(id))
		{
			Debug.LogError("Placement id IsNullOrEmpty: " + id, this);
			return;
		}
		s_valnero_placement_id = id;
	}
	
	public static bool is_more_games_content_request_active()
	{
		// The flag expires lazily when read: for a request at 10 s, a check at 15.1 s clears it
		// because 5.1 > 5.
		if (s_more_games_content_requested && Time.time - s_more_games_content_request_timestamp > MORE_GAMES_CONTENT_REQUEST_TIMEOUT)
			s_more_games_content_requested = false;
		return s_more_games_content_requested;
	}
	
	public static void set_more_games_content_request_status(bool content_request_pending)
	{
		s_more_games_content_requested = content_request_pending;
		// The timestamp is refreshed only when a request starts; clearing leaves it as it was.
		if (content_request_pending)
			s_more_games_content_request_timestamp = Time.time;
	}
	
	private void valnero_dismissed_content(int request_id, ValneRo.DismissType dismiss_type)
	{
		// When Menus.QuitOnInterstitial is set, the app quits once the ad closes.
		if (Menus.QuitOnInterstitial)
			Application.Quit();
		
		// The cooldown is measured from the dismissal, so a failed request does not restart it.
		s_time_of_last_interstitial = Time.time;
		on_after_pause_event();
	}
	
	private void valnero_error_handler(int i, ValneRo.Error e)
	{
		if (Menus.QuitOnInterstitial)
			Application.Quit();
		
		// Restores the pause state even when the will-display event never fired.
		on_after_pause_event();
		
		// Marks ValneRo as failed for 20 s and tries Chartboost unless Chartboost is in its own
		// failure window. If Chartboost then fails too, its handler sees this flag and does not
		// bounce back to ValneRo.
		if (s_use_interstitial_failure_fallback)
		{
			StartCoroutine(valnero_interstitial_failure_waiter_coroutine());
			if (!m_cb_failed_and_waiting)
				show_chartboost_interstitial();
		}
		
		if (Debug.isDebugBuild)
			Debug.LogWarning("valnero_error_handler: " + e.description, this);
	}
	
	private void valnero_will_display_content(int i) 
	{
		// The ValneRo show paths do not pause the game themselves; this event supplies the
		// on_before_pause_event call.
		on_before_pause_event();
	}
	
	private void chartboost_did_dismiss_interstitital(string s)
	{
		if (Menus.QuitOnInterstitial)
			Application.Quit();
		
		// Same close-down as the ValneRo dismissal handler.
		s_time_of_last_interstitial = Time.time;
		on_after_pause_event();
	}
	
	/// <summary>
	/// Mirror of the ValneRo handler: marks Chartboost as failed for 20 seconds and falls back to
	/// ValneRo only if ValneRo is not itself in a failure window.
	/// </summary>
	private void chartboost_error_handler(string s)
	{
		if (Menus.QuitOnInterstitial)
			Application.Quit();
		
		on_after_pause_event();
		
		if (s_use_interstitial_failure_fallback)
		{
			StartCoroutine(chartboost_interstitial_failure_waiter_coroutine());
			if (!m_ph_failed_and_waiting)
				show_valnero_interstitial(s_valnero_placement_id);
		}
		
		if (Debug.isDebugBuild)
			Debug.LogWarning("chartboost_error_handler: " + s, this);
	}
	
	private IEnumerator chartboost_interstitial_failure_waiter_coroutine()
	{
		// A second error inside the window does not extend it; the flag clears 20 s after the
		// first error.
		if (m_cb_failed_and_waiting)
			yield break;
		
		m_cb_failed_and_waiting = true;
		
		yield return new WaitForSeconds(INTERSTITIAL_FAILURE_TIMEOUT);
		
		m_cb_failed_and_waiting = false;
	}

	private IEnumerator valnero_interstitial_failure_waiter_coroutine()
	{
		if (m_ph_failed_and_waiting)
			yield break;
		
		m_ph_failed_and_waiting = true;
		
		yield return new WaitForSeconds(INTERSTITIAL_FAILURE_TIMEOUT);
		
		m_ph_failed_and_waiting = false;
	}
	
	public void show_interstitial(string placement_id = null, bool use_fallback = true)
	{
		
		// Does nothing while an interstitial is up. A null placement_id falls back to
		// s_valnero_placement_id, and use_fallback reaches only the ValneRo path.
		if (is_interstitial_active())
			return;
			
		int chartboost_percentage = 0;
		int valnero_percentage = 0;
		
		
		// Amazon builds use the Amazon split. Other builds with the Amazon platform value use the
		// Korean or standard Android split, and Android and iOS both use the iOS constants.
		if (Platforms.platform == Platform.Amazon)
		{
			if (Platforms.isAmazon)
			{
				chartboost_percentage = AMAZON_CHARTBOOST_PERCENTAGE;
				valnero_percentage = AMAZON_VALNERO_PERCENTAGE;
			}
			else if (Application.systemLanguage == SystemLanguage.Korean)
			{
				chartboost_percentage = ANDROID_CHARTBOOST_PERCENTAGE_KOREAN;
				valnero_percentage = ANDROID_VALNERO_PERCENTAGE_KOREAN;
			}
			else
			{
				chartboost_percentage = ANDROID_CHARTBOOST_PERCENTAGE;
				valnero_percentage = ANDROID_VALNERO_PERCENTAGE;
			}
		}
		else if (Platforms.platform == Platform.Android || Platforms.platform == Platform.iOS)
		{
			chartboost_percentage = IOS_CHARTBOOST_PERCENTAGE;
			valnero_percentage = IOS_VALNERO_PERCENTAGE;
		}
		else
		{
			Debug.LogError("No interstitial case setup!", this);
			return;
		}
		
		// The sum is compared with AMAZON_CHARTBOOST_PERCENTAGE, whose value is 100; any other
		// total logs an error and shows nothing.
		if (chartboost_percentage + valnero_percentage != AMAZON_CHARTBOOST_PERCENTAGE)
		{
			Debug.LogError("Interstitial chances don't add up to 100!", this);
			return;
		}
		
		// ValneRo gets its share only where it is supported; otherwise every request goes to
		// Chartboost.
		if (is_valnero_supported() && UnityHelper.get_random_chance_from_percentage(valnero_percentage))
			show_valnero_interstitial(placement_id ?? s_valnero_placement_id, use_fallback);
		else
			show_chartboost_interstitial();
	}

	private void show_chartboost_interstitial(bool use_fallback = true)
	{
		// Gates in order: editor, offline, interstitial policy, cooldown, then supported platform;
		// failing any of them returns without pausing.
		if (Application.isEditor)
			return;
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		if (!should_show_interstitials())
			return;
		
		if (Time.time - s_time_of_last_interstitial < MIN_TIME_IN_BETWEEN_INTERSTITIALS)
			return;
		
		if (Platforms.platform != Platform.Android && Platforms.platform != Platform.iOS && 
			Platforms.platform != Platform.Amazon)
		{
			return;
		}
		
		// Pauses before the request so banners are hidden while the ad loads;
		// chartboost_error_handler undoes the pause if loading fails.
		on_before_pause_event();

		s_use_interstitial_failure_fallback = use_fallback;
		
		show_chartboost_interstitial_internal();
	}
	
	private void show_chartboost_interstitial_internal()
	{
		string placement = null;
		
		// With the quota complete the cross-promo location is used; otherwise the location stays
		// null.
		if (State.get_spending_quota_complete())
		{
			placement = CHARTBOOST_CROSS_PROMO_PLACEMENT_ID;
		}
		
		if (Debug.isDebugBuild)
			Debug.Log("Showing Chartboost interstitial. Location = " + (placement ?? "<null>"), this);
		
		ChartBoostAndroid.showInterstitial(placement);
	}
	
	/// <summary>
	/// Debug-only path that skips every gate and turns off the failure fallback.
	/// </summary>
	public void show_chartboost_interstitial_debug()
	{
		if (Debug.isDebugBuild)
		{
			on_before_pause_event();
			s_use_interstitial_failure_fallback = false;
			show_chartboost_interstitial_internal();
		}
	}
	
	public void show_valnero_interstitial(string placement_id, bool use_fallback = true)
	{
		// Policy and cooldown are checked here, while the editor, support and connectivity checks
		// happen in show_valnero_content.
		if (!should_show_interstitials())
			return;
		
		if (Time.time - s_time_of_last_interstitial < MIN_TIME_IN_BETWEEN_INTERSTITIALS)
			return;
		
		show_quota_adjusted_valnero_content(placement_id, use_fallback);
	}
	
	public void show_quota_adjusted_valnero_content(string placement_id, bool use_fallback)
	{
		s_use_interstitial_failure_fallback = use_fallback;
		
		// With the quota complete, a placement "abc" becomes "abc_cp".
		if (State.get_spending_quota_complete())
			placement_id += VALNERO_CROSS_PROMO_PLACEMENT_ID_SUFFIX;
		
		show_valnero_content(placement_id);
	}

	private static void show_valnero_content(string placement_id)
	{
		if (Application.isEditor)
			return;
		
		if (!is_valnero_supported())
			return;
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		show_valnero_content_internal(placement_id);
	}
	
	private static void show_valnero_content_internal(string placement_id)
	{
		if (ValneRo.ValneRoManager.instance != null)
		{
			// Marking the request pending makes show_more_games ignore repeat taps until
			// on_after_pause_event clears the flag or 5 s pass.
			set_more_games_content_request_status(true);
			ValneRo.ValneRoManager.instance.ContentRequest(placement_id);
		}
	}
	
	public void show_valnero_content_internal_debug()
	{
		if (Debug.isDebugBuild)
			show_quota_adjusted_valnero_content(AppIDs.ValneRoInterstitialContentID01, false);
	}
	
	public void on_before_pause_event()
	{
		// Pauses the coin wall and shaking, flags the interstitial as active, and stops the resume
		// from counting as a new session, so returning from the ad does not trigger launch ads. It
		// also hides banners and stops the idle timer.
		CoinWall.pause_timer(true);
		
		if (State.s_spawner_script)
			State.s_spawner_script.disable_shake_system();
		
		set_interstitial_is_active_flag(true);
		SessionManager.set_start_new_session_on_resume(false);
		hide_ads();
		// Blocks out-of-coins interstitials until the next new session resets this flag.
		m_android_interstitial_was_shown = true;
		set_idle_interstitial_counter_active(false);
	}
	
	public void on_after_pause_event() 
	{
		if (State.s_spawner_script)
			State.s_spawner_script.enable_shake_system();
		
		// Reverses on_before_pause_event, and show_ads picks which banner returns.
		set_more_games_content_request_status(false);
		set_interstitial_is_active_flag(false);
		show_ads();
		SessionManager.set_start_new_session_on_resume(true);
		CoinWall.pause_timer(false);
		set_idle_interstitial_counter_active(true);
	}
	
	private void on_application_resume(bool start_new_session)
	{
		// Banners are restored on every resume, whether or not it starts a new session.
		show_ads();
		
		if (start_new_session)
		{
			// A new session makes the out-of-coins interstitial eligible again.
			m_android_interstitial_was_shown = false;
			
			// Don't interrupt videos or other interstitial content
			if (is_interstitial_active())
				return;
			
			// Same choice as show_game_launch_interstitial, except that supported devices first
			// open the ValneRo notification.
			if (!is_valnero_supported())
			{
				State.s_ad_system_script.show_chartboost_interstitial();
				return;
			}
			
			// Valnero notification
			ValneRo.ValneRoManager.instance.OpenNotification();
			
			// valnero interstitial
			if (State.s_case_study_manager_script == null)
			{
				State.s_ad_system_script.show_chartboost_interstitial();
				return;
			}
			
			// Don't go straight to PH to see what we get from Chartboost
			if (UnityHelper.get_random_chance_from_percentage(GAME_START_CHARTBOOST_PERCENTAGE))
			{
				State.s_ad_system_script.show_chartboost_interstitial();
				return;
			}
			
			if (State.s_case_study_manager_script.should_show_welcome_interstitial_a())
				State.s_ad_system_script.show_valnero_interstitial(AppIDs.ValneRoGameLaunchA, false);
			else
				State.s_ad_system_script.show_valnero_interstitial(AppIDs.ValneRoGameLaunchB, false);
		}
	}
	
	/// Screen override properties ///
	
	public void show_interstitial_on_back_button_press()
	{
		m_show_interstitial_on_back_button_press = true;
	}
	
	public static void internal_banner_button_hit(InternalAdType app_type)
	{
		if (on_internal_ad_tapped_event != null)
			on_internal_ad_tapped_event(app_type.ToString());

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// The offline message appears only when State.s_iap_script is set.
			if (State.s_iap_script)
				StatusMessage.show_message("Internet Connection Required", 3f, false, false);
			return;
		}
		
		string url = URLData.get_app_url(app_type);
		
		if (!string.IsNullOrEmpty(url))
		{
			// Work around this: The app we send the user to will call the pause event,
			// but once the OS is taps home and restores, it'll only call the resume event. 
			// (No pause event) So we need to set it back to true
			SessionManager.set_start_new_session_on_resume(false);
			UtilityToolsAndroid.openMarket(url, Platforms.isAmazon);
		}
		else
		{
			Debug.LogError("URL address was empty!", URLData.get_instance());
		}
	}
	
	public void show_rate_us_dialog()
	{
		// Once a success click has stored false, the dialog is never offered again.
		if (!s_should_ask_for_review)
			return;
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		// The game stays paused until one of the three dialog events arrives.
		on_before_pause_event();

		// The handlers are added on each show and removed together in clicked_rate_us_button, so
		// repeated dialogs do not stack them. Don't-ask-again and opening the market count as
		// success, and remind-me-later does not.
		EtceteraAndroidManager.askForReviewDontAskAgainEvent += clicked_rate_us_button_success;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += clicked_rate_us_button;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += clicked_rate_us_button_success;
		EtceteraAndroid.askForReviewNow(m_rate_us_dialog_title, m_rate_us_dialog_question, Platforms.isAmazon);
	}
	
	public void clicked_rate_us_button()
	{
		on_after_pause_event();
		
		EtceteraAndroidManager.askForReviewDontAskAgainEvent -= clicked_rate_us_button_success;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= clicked_rate_us_button;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= clicked_rate_us_button_success;
	}
	
	public void clicked_rate_us_button_success()
	{
		s_should_ask_for_review = false;
		// Persists false as 0.
		PlayerPrefs.SetInt(SHOULD_ASK_FOR_REVIEW_PREF, Convert.ToInt32(s_should_ask_for_review));
		clicked_rate_us_button();
	}
	
	public void show_idle_interstitial()
	{
		// Uses the normal network split with the idle placement.
		show_interstitial(AppIDs.ValneRoInterstitialContentID02);
	}
	
	public static void show_more_games(MoreGamesPlacement placement_id)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required", 3f, false, false);
			return;
		}
		
		// With the quota complete, the in-game More Games screen opens regardless of ValneRo
		// support.
		if (State.get_spending_quota_complete())
		{
			MoreGamesScreenBehavior.show_screen();
		}
		else
		{
			if (!is_valnero_supported())
			{
				StatusMessage.show_message("This feature is not supported.", 3f, false, false);
				return;
			}
			
			// Ignores the tap while an earlier request is pending, for up to 5 s.
			if (is_more_games_content_request_active())
				return;
			
			string content_id = string.Empty;
			
			switch (placement_id)
			{
			case MoreGamesPlacement.Main:
				content_id = AppIDs.ValneRoMoreGamesContentID01;
				// On Pro builds the Main placement gets the cross-promo suffix.
				if (Platforms.isPro)
				{
					content_id += VALNERO_CROSS_PROMO_PLACEMENT_ID_SUFFIX;
				}
				break;
			case MoreGamesPlacement.Menu:
				content_id = AppIDs.ValneRoMoreGamesContentID02;
				break;
			case MoreGamesPlacement.Exit:
				content_id = AppIDs.ValneRoMoreGamesContentID03;
				break;
			default:
				if (Debug.isDebugBuild)
					Debug.LogError("AdSystem: No content_id for " + placement_id.ToString());
				return;
			}
			// More Games requests never fall back, so a ValneRo error only restores the pause
			// state.
			s_use_interstitial_failure_fallback = false;
			show_valnero_content(content_id);
		}
	}
	
	public void show_quit_game_interstitial()
	{
		// Remove-ads buyers quit at once. Otherwise the app quits in the dismiss or error handler
		// when Menus.QuitOnInterstitial is set.
		if (InAppPurchasing.RemoveAdsPurchased)
		{
			Application.Quit();
			return;
		}
		
		if (is_valnero_supported())
			show_valnero_interstitial(AppIDs.ValneRoQuitInterstitialContentID, false);
		else
			show_chartboost_interstitial(false);
	}
	
	/// Static flags ///
	
	public static bool is_interstitial_active()
	{
		return s_interstitial_is_active;	
	}
	
	public static void set_interstitial_is_active_flag(bool flag)
	{
		s_interstitial_is_active = flag;
	}
	
	// OUT OF COINS STUFF ///
	
	public void out_of_coins_interstitial_android()
	{
		StartCoroutine(out_of_coins_interstitial_android_coroutine());
	}
	
	private IEnumerator out_of_coins_interstitial_android_coroutine()
	{
		// This check happens before the counter is incremented, so this exit needs no decrement;
		// every later exit decrements.
		if (!should_show_interstitials())
			yield break;
		
		m_no_coins_coroutine_population++;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}
		
		// Give users in pre game bonus a chance to claim their free coins
		if (State.IsNewPlayer)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}

		if (m_android_interstitial_was_shown)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}
		
		if (State.s_iap_script && State.s_iap_script.was_purchase_made())
		{
			m_no_coins_coroutine_population--;
			yield break;
		}
		
		// OutOfCoins is called on the EventStart (and other) screen every time the player opens the app, 
		// so add this check to not go too close from coming off the exit ad nag popup
		DateTime date_of_last_popup = TimeUtility.get_date_from_key(OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY, DateTime.MinValue);
	    // A missing key gives DateTime.MinValue and a huge gap. A popup 10 hours ago gives 10 <
	    // 11, so the coroutine exits.
	    TimeSpan time_difference = DateTime.Now - date_of_last_popup;
		if (time_difference.TotalHours < 11)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}

		// Waits 10 s and then checks the conditions again, because the player may have bought
		// coins or left the screen.
		yield return new WaitForSeconds(10);
		
		// Stop more than 1 instance of this coroutine from continuing
		// Ran into an issue where you'd hit the main menu button and bring up the interstitial,
		// but then if you bought coins, the interstitial would appear again.
		if (m_no_coins_coroutine_population > 1)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}

		if (State.s_menus_script && Menus.CurrentScreen == ScreenType.CoinShop)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}
		
		if (State.s_menus_script && Menus.CurrentScreen == ScreenType.Prize)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}

		// Shows the ad only if the player still has no coins after the wait.
		if (State.PlayerCoins > 0)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}
		
		// The time is saved before the show call, so the 11-hour gap restarts even when
		// show_interstitial declines.
		TimeUtility.save_date_with_key(OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY, DateTime.Now);
		
		show_interstitial(AppIDs.ValneRoInterstitialContentID02);
		
		m_no_coins_coroutine_population--;
	}
	
	private void on_before_screen_change_event_valnero(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		// Entering the menu takes precedence over leaving the coin shop; neither request falls
		// back to Chartboost.
		if (screen_after_change == ScreenType.Menu)
		{
			show_valnero_interstitial(AppIDs.ValneRoEntersMenu, false);
			return;
		}
		
		if (screen_before_change == ScreenType.CoinShop)
		{
			if (!InAppPurchasing.was_purchase_made_this_session())
				show_valnero_interstitial(AppIDs.ValneRoExitsShopWithoutPurchase, false);
			return;
		}
	}
	
	private void on_before_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		// Runs on every screen change, before the new screen appears.
		refresh_ad_space_filler(screen_after_change);
	}
	
	private void refresh_ad_space_filler(ScreenType current_screen)
	{
		// Acts only after remove-ads and setup, turning the banner area on for Puzzle and off
		// everywhere else.
		if (InAppPurchasing.RemoveAdsPurchased && s_internal_banners_initialized)
		{
			set_internal_ad_active(should_show_internal_banner_ads(current_screen));
		}
	}
	
	private void handle_valnero_purchases(int request_id, ValneRo.Purchase purchase) 
	{
		// Restores the pause state before the purchase is handed to the IAP script.
		on_after_pause_event();
		
		State.s_iap_script.handle_valnero_purchases(request_id, purchase);
	}
	
	/// Internal ads System ///

	public enum InternalAdType
	{
		/// <summary>
		/// The entry that init_list_of_internal_ads adds after the real banners.
		/// </summary>
		AdsRemoved,
		HorseFrenzy,
		PrizeClaw,
		Paplinko,
		CookieDozer,
		CoinDozerSeasons,
		CoinDozerWorldTour,
		CoinDozerPro,
	}
	
	private void init_list_of_internal_ads(GameObject[] internal_banners)
	{
		// Cleared so a repeated setup rebuilds the keys from scratch.
		m_internal_ads.Clear();
		
		int i;
		for (i = 0; i < internal_banners.Length; ++i)
		{
			var some_banner = internal_banners[i];
			var ad_script = some_banner.GetComponent<AdBanner>();
			// A skipped banner leaves a gap in the keys but still counts toward
			// m_internal_banner_count, so cycling can land on an index with no entry.
			if (ad_script == null)
			{
				Debug.LogWarning("GetComponent() failed: AdBanner", some_banner);
				continue;
			}
			
			var binding = some_banner.GetComponent<NguiVisibilityBinding>();
			if (binding == null)
			{
				Debug.LogWarning("GetComponent() failed: NguiVisibilityBinding", some_banner);
				continue;
			}
			
			// Each binding gets the same number as its dictionary key.
			binding.Reference = i;
			binding.UpdateBinding();
			
			m_internal_ads.Add(i, ad_script.get_internal_ad_type());
		}
		
		// After the loop i equals the array length, so with 3 banners the ads-removed entry gets
		// key 3.
		m_ads_removed_banner_ngui_visibility_binding.Reference = i;
		m_ads_removed_banner_ngui_visibility_binding.UpdateBinding();
		
		m_internal_ads.Add(i, InternalAdType.AdsRemoved);
		
		s_internal_banners_initialized = true;
	}
		
	private string get_internal_ad_name_from_index(int index)
	{
		// An index with no entry returns an empty name.
		if (m_internal_ads.ContainsKey(index))
			return m_internal_ads[index].ToString();
		
		return string.Empty;
	}
	
	private int get_internal_ad_index_from_type(InternalAdType type)
	{
		// Visits every key, also when a skipped banner left a gap in the keys; returns -1
		// if the type is absent, including before setup has run.
		foreach (int i in m_internal_ads.Keys)
		{
			if (m_internal_ads[i] == type)
				return i;
		}
		return -1;
	}
	
	/// Game Start ///
	
	public void show_game_launch_interstitial()
	{
		// Unsupported devices and a missing case-study manager go straight to Chartboost;
		// otherwise the 70 % roll decides, and then the manager picks launch placement A or B.
		if (!is_valnero_supported())
		{
			show_chartboost_interstitial();
			return;
		}
		
		if (State.s_case_study_manager_script == null)
		{
			show_chartboost_interstitial();
			return;
		}
		
		// Don't go straight to PH to see what we get from Chartboost
		if (UnityHelper.get_random_chance_from_percentage(GAME_START_CHARTBOOST_PERCENTAGE))
		{
			show_chartboost_interstitial();
			return;
		}
		
		if (State.s_case_study_manager_script.should_show_welcome_interstitial_a())
			show_valnero_interstitial(AppIDs.ValneRoGameLaunchA, false);
		else
			show_valnero_interstitial(AppIDs.ValneRoGameLaunchB, false);
	}
	
	/// Ad System Manager ///
	
	private void connection_changed_event(bool connected)
	{
		// Going offline switches to internal banners when they are allowed; reconnecting changes
		// nothing here.
		if (!connected && should_show_internal_banner_ads())
			set_internal_ad_active(true);
	}
	
	void Update()
	{
		// The counter is static and grows only while enabled; show_interstitial still applies its
		// own active check and cooldown.
		if (s_idle_interstitial_enabled)
		{
			s_idle_interstitial_counter += Time.deltaTime;
			if (s_idle_interstitial_counter >= IDLE_INTERSTITIAL_TIME)
			{
				// Reset before the call, so an idle player gets a request every 90 s.
				s_idle_interstitial_counter = 0f;
				show_idle_interstitial();
			}
		}
	}
	
	private static float s_idle_interstitial_counter = 0f;
	private static bool s_idle_interstitial_enabled = true;
	
	public static void set_idle_interstitial_counter_active(bool flag)
	{
		// Disabling only freezes the counter, and re-enabling continues from the stored value.
		s_idle_interstitial_enabled = flag;
	}
	
	private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
	{
		s_idle_interstitial_counter = 0f;
	}
	
	// Review System //
	
	private static bool 		s_should_ask_for_review = true;
	
	private void on_application_quit()
	{
		// Pairs with the onStart call in Awake.
		ChartBoostAndroid.onStop();
		ChartBoostAndroid.onDestroy();
	}
	
	public enum MoreGamesPlacement
	{
		/// <summary>
		/// Each value maps to its own ValneRo content id in show_more_games; any other value logs
		/// an error in debug builds and shows nothing.
		/// </summary>
		Main,
		Menu,
		Exit,
	}
}
