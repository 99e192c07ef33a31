/*
 * Drives coin dropping and coin regeneration for the play field, and tracks app version state.
 * init subscribes to session and touch events, caches the plow transform and loads version data.
 * It then sets time scale and physics step per device and runs every manager's awake step before
 * any start step. A touch that begins on a drop-location object goes through button_down, which
 * adjusts the hit depth, then drop_coin, which classifies the tap with can_user_drop_coin, spends
 * a gift or gold coin, and spawns and registers a coin with the spawner. Each frame Update ticks
 * the regen timer and mirrors the drop-limiter counts into static EZData properties that other
 * code can observe. Static version flags are loaded once from PlayerPrefs and cleared when a new
 * session resumes; pause and quit save the logoff time and reschedule notifications.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Soomla;
using P31;

public class sGame : MonoBehaviour
{
	/// <summary>
	/// Replaces the gift coin's local z scale rather than multiplying it; x and y are multiplied by
	/// the spawner's special-coin modifier instead.
	/// </summary>
	private const float FORCED_SPAWN_GIFT_COIN_Z_SCALE = 1.5f;
	/// <summary>
	/// Taps whose hit point lies below this z are rejected as InvalidTap unless they hit the floor
	/// button or the plow. The Google clamp in button_down starts 0.05 above it, at 0.65.
	/// </summary>
	private const float MINIMUM_SPAWN_POSITION_Z = 0.6f;
	private Transform m_plow_transform = null;
	/// <summary>
	/// Serves both as the toggle state and as the loop condition of the flashing coroutine, so a
	/// repeated request for the same state is ignored instead of starting a second loop.
	/// </summary>
	private bool m_tap_here_flashing_allowed = false;
	/// <summary>
	/// True for OOC_GRACE_PERIOD_TIME seconds after the last coin is spent. While it is set, a
	/// NoCoins tap still plays its effect and sound but opens no dialog.
	/// </summary>
	private bool m_within_ooc_grace_period = false;

    /// <summary>
    /// Makes load_version run only once per process, and makes save_version refuse to write before
    /// that load has happened.
    /// </summary>
    private static bool s_loaded_version = false;
    private static float s_previous_version = 0f;
    private static float s_current_version = 0f;
    /// <summary>
    /// Both session flags are set by load_version and cleared by on_application_resume when a new
    /// session starts, so they stay true for one session at most.
    /// </summary>
    private static bool s_first_session_since_versioning = false;
    private static bool s_first_session_with_new_update = false;

	/// <summary>
	/// Result of can_user_drop_coin. drop_coin spawns a coin only for the first two values;
	/// InvalidTap reaches the default branch and does nothing.
	/// </summary>
	private enum CanDropCoinResult
	{
		CanDropNormalCoin = 0,
		CanDropGiftCoin,
		NoCoins,
		InvalidTap,
		NoDropIndicators,
	}

    public const string DEFAULT_GAME_OBJECT_TAG = "Untagged";

	/// <summary>
	/// Added to the tap point, so each coin is created half a unit above the surface on y.
	/// </summary>
	private static Vector3 COIN_DROP_OFFSET = new Vector3(0f, 0.5f, 0f);

	private static float OOC_GRACE_PERIOD_TIME = 1f;

	[SerializeField]
	public Transform TRANS_COIN_SPAWNER = null;
	
	[SerializeField]
	private GameObject m_prefab_gold_coin = null;

	[SerializeField]
	private GameObject m_prefab_gold_coin_w_box = null;

	[SerializeField]
	private GameObject m_prefab_gift_coin = null;

	[SerializeField]
	public GameObject OBJ_FLOOR_BUTTON = null;

	[SerializeField]
	public GameObject OBJ_PLOW = null;

	/// <summary>
	/// Only touches on these objects reach drop_coin. The editor check expects the array to be
	/// non-empty and to hold no null entries.
	/// </summary>
	[SerializeField]
	public GameObject[] COIN_DROP_LOCATION_OBJECTS = null;

	[SerializeField]
	public GameObject OBJ_T_TAP_HERE_LARGE = null;

	/// <summary>
	/// Each normal coin drop removes one indicator here. Update copies the available and total
	/// counts into the static properties every frame.
	/// </summary>
	[SerializeField]
	private CoinDropLimiter m_coin_drop_limiter = null;

	[SerializeField]
	public Transform TRANS_PIT_COLLIDER_LEFT = null;

	[SerializeField]
	public Transform TRANS_PIT_COLLIDER_RIGHT = null;

	[SerializeField]
	public TutorialPopup S_TUTORIAL_POPUP = null;
	
	[SerializeField]
	private GameObject m_out_of_coins_dialog = null;
	
	[SerializeField]
	private GameObject m_out_of_coins_dialog_no_free_button = null;
	
	/// <summary>
	/// These static properties wrap EZData.Property objects so that bound code can observe the
	/// values. Their setters are private, and Update rewrites the two drop counts every frame.
	/// </summary>
	private static readonly EZData.Property<int> _privateAvailableCoinDropsProperty = new  EZData.Property<int>();
	public static EZData.Property<int> AvailableCoinDropsProperty { get { return _privateAvailableCoinDropsProperty; } }
	public static int           AvailableCoinDrops
	{
		get { return AvailableCoinDropsProperty.GetValue(); }
		private set { AvailableCoinDropsProperty.SetValue(value); }
	}
	private static readonly EZData.Property<int> _privateMaxCoinDropsProperty = new  EZData.Property<int>();
	public static EZData.Property<int> MaxCoinDropsProperty { get { return _privateMaxCoinDropsProperty; } }
	public static int           MaxCoinDrops
	{
		get { return MaxCoinDropsProperty.GetValue(); }
		private set { MaxCoinDropsProperty.SetValue(value); }
	}
	/// <summary>
	/// This class only ever sets the flag to true, when a tap finds no free drop indicator.
	/// </summary>
	private static readonly EZData.Property<bool> _privateOutOfDropsEffectActiveProperty = new  EZData.Property<bool>();
	public static EZData.Property<bool> OutOfDropsEffectActiveProperty { get { return _privateOutOfDropsEffectActiveProperty; } }
	public static bool           OutOfDropsEffectActive
	{
		get { return OutOfDropsEffectActiveProperty.GetValue(); }
		private set { OutOfDropsEffectActiveProperty.SetValue(value); }
	}
	/// <summary>
	/// Holds 10 until the first Update replaces it with the real countdown.
	/// </summary>
	private static readonly EZData.Property<int> _privateCoinRegenSecondsRemainingProperty = new  EZData.Property<int>(10);
	public static EZData.Property<int> CoinRegenSecondsRemainingProperty { get { return _privateCoinRegenSecondsRemainingProperty; } }
	public static int           CoinRegenSecondsRemaining
	{
		get { return CoinRegenSecondsRemainingProperty.GetValue(); }
		private set { CoinRegenSecondsRemainingProperty.SetValue(value); }
	}
	/// <summary>
	/// Receives the countdown as two digits, or an empty string when no countdown is running, on
	/// every frame.
	/// </summary>
	public static event Action<string> regen_timer_update_event;

    /// <summary>
    /// The whole second most recently handled by the regen sound branch or the regen coin branch.
    /// Both branches share it, so each second triggers at most one of them once.
    /// </summary>
    private int m_last_update_time = 0;

    /// <summary>
    /// Cached after the first successful Resources.Load. A failed load leaves it null, so the next
    /// call tries the load again.
    /// </summary>
    private static AppInfo s_app_info = null;
    private const string s_app_info_name = "AppInfo";
    private static readonly EZData.Property<string>	_privateVersionStringProperty = new  EZData.Property<string>();
    public static EZData.Property<string>	VersionStringProperty { get { return _privateVersionStringProperty; } }
    public  static string              VersionString
    {
    	get { return VersionStringProperty.GetValue(); }
    	private set { VersionStringProperty.SetValue(value); }
    }

	/// <summary>
	/// Calls to this method compile only in editor builds. It logs one error per unassigned
	/// inspector reference.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if( TRANS_COIN_SPAWNER == null			) { Debug.LogError( "TRANS_COIN_SPAWNER not hooked up!", this ); }
		if( m_prefab_gold_coin == null			) { Debug.LogError( "not hooked up!", this ); }
		if( m_prefab_gold_coin_w_box == null	) { Debug.LogError( "not hooked up!", this ); }
		if( m_prefab_gift_coin == null			) { Debug.LogError( "not hooked up!", this ); }
		if( OBJ_FLOOR_BUTTON == null			) { Debug.LogError( "OBJ_FLOOR_BUTTON not hooked up!", this ); }
		if( OBJ_PLOW == null						) { Debug.LogError( "OBJ_PLOW not hooked up!", this ); }
		if( COIN_DROP_LOCATION_OBJECTS.Length == 0 )
		{
			Debug.LogError( "COIN_DROP_LOCATION_OBJECTS is empty!", this );
		}
		foreach( GameObject coin_drop_obj in COIN_DROP_LOCATION_OBJECTS )
		{
			if( coin_drop_obj == null ) { Debug.LogError( "COIN_DROP_LOCATION_OBJECTS not hooked up!", this ); }
		}
		if( OBJ_T_TAP_HERE_LARGE == null		) { Debug.LogError( "OBJ_T_TAP_HERE_LARGE not hooked up!", this ); }
		if( S_TUTORIAL_POPUP == null			) { Debug.LogError( "S_TUTORIAL_POPUP not hooked up!", this ); }
		if( m_coin_drop_limiter == null			) { Debug.LogError( "coin_drop_limiter not hooked up!", this ); }
		if( m_out_of_coins_dialog == null	) { Debug.LogError( "m_out_of_coins_dialog not hooked up!", this ); }
		if( m_out_of_coins_dialog_no_free_button == null	) { Debug.LogError( "m_out_of_coins_dialog not hooked up!", this ); }
		if( TRANS_PIT_COLLIDER_RIGHT == null	) { Debug.LogError( "TRANS_PIT_COLLIDER_RIGHT not hooked up!", this ); }
		if( TRANS_PIT_COLLIDER_LEFT == null		) { Debug.LogError( "TRANS_PIT_COLLIDER_LEFT not hooked up!", this ); }
	}

	/// <summary>
	/// Also editor-only. It flags any platform setting other than Google as an error and checks
	/// that the shared State scripts are registered.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void state_validity_checks()
	{
		if( Platforms.platform != Platform.Google )
		{
			Debug.LogError( "Your EasyPlatform Is Not Set Correctly!" );
		}
		if( State.s_menus_script == null			) { Debug.LogError( "Menus script not hooked up!", this ); }
		if( State.s_sound_script == null			) { Debug.LogError( "Sound script not hooked up!", this ); }
		if( State.s_pan_player_script == null		) { Debug.LogError( "Pan_Player script not hooked up!", this ); }
		if( State.s_spawner_script == null			) { Debug.LogError( "Spawner script not hooked up!", this ); }
		if( State.s_collections_manager_script == null ) { Debug.LogError( "CollectionsManager script not hooked up!", this ); }
		if( State.s_welcome_screen_script == null	) { Debug.LogError( "Welcome Screen script not hooked up!", this ); }
		if( State.s_iap_script == null				) { Debug.LogError( "IAP script not hooked up!", this ); }
		if( State.s_tutorial_popup_script == null	) { Debug.LogError( "TutorialPopup script not hooked up!", this ); }
		if( State.s_puzzle_manager_script == null	) { Debug.LogError( "PuzzleManager script not hooked up!", this ); }
		if( State.s_puzzle_screen_script == null	) { Debug.LogError( "PuzzleScreen script not hooked up!", this ); }
        if( State.s_popup_window_manager == null	) { Debug.LogError( "PopupWindowManager script not hooked up!", this ); }
        if( State.s_social_screen == null		    ) { Debug.LogError( "SocialScreen script not hooked up!", this ); }
        if( State.s_admob_script == null            ) { Debug.LogError( "AdMobScript not hooked up!", this ); }
	}

	private OfferWallManager m_offerwall_manager = null;

	/// <summary>
	/// Hooks up events, then version information, so VersionString is ready for the log lines
	/// below. All awake_* calls run before any start_* call, so each manager's awake step has
	/// finished before start steps begin.
	/// </summary>
	public void init( OfferWallManager offerwall_manager )
	{
		m_offerwall_manager = offerwall_manager;

		TimeUtility.update_legacy_timestamps();
		SessionManager.on_application_pause_event 	+= on_application_pause;
		SessionManager.on_application_resume_event 	+= on_application_resume;
        SessionManager.on_application_quit_event    += on_application_quit;
		InputManager.on_game_object_touched_event 	+= on_touched_event;

		m_plow_transform = OBJ_PLOW.transform;

		set_version_information();

		// Builds the edition label, e.g. "Pro Google Play" for a Pro Google build that is not
		// Amazon, or "Free " plus the platform name elsewhere.
		string version_string = string.Empty;
		version_string += Platforms.isPro ? "Pro " : "Free ";
		if( Platforms.platform == Platform.Google )
		{
			version_string += Platforms.isAmazon ? "Amazon" : "Google Play";
		}
		else
		{
			version_string += Platforms.platform.ToString();
		}
		Debug.Log( "Coin Dozer " + version_string + ", " + VersionString, this );
		Debug.Log( "Device: " + SystemInfo.deviceModel, this );
		Debug.Log( "Resolution: " + Screen.width + "x" + Screen.height, this );
		// Every 'a' and '_' character in the enum name is removed, not only a leading one.
		string ratio_string = AspectRatios.aspect_ratio.ToString();
		ratio_string = ratio_string.Replace( "a", string.Empty );
		ratio_string = ratio_string.Replace( "_", string.Empty );
		Debug.Log( "Aspect Ratio: " + ratio_string, this );

		init_game_speed_based_on_device( State.s_state_script );

		State.s_collections_manager_script.awake_collections_manager();
		State.s_welcome_screen_script.awake_welcome_screen();
		State.s_spawner_script.awake_spawner();
		State.s_tutorial_popup_script.awake_tutorial_popup();
        State.s_puzzle_screen_script.awake_puzzle_screen();
		State.s_popup_window_manager.awake_popup_window_manager();
		// The prompt keeps flashing until the first tap reaches drop_coin, where
		// prepare_to_drop_coin turns it off.
		tap_here_flashing( true );

		// The pit colliders are shifted only on iOS, and only once here, because each translation
		// is relative to the current position.
		if( Platforms.platform == Platform.iOS )
		{
			setup_pit_collider_position();
		}

		State.s_collections_manager_script.start_collections_manager();
		State.s_iap_script.start_iap();
		State.s_welcome_screen_script.start_welcome_screen();
		State.s_spawner_script.start_spawner();
		State.s_social_screen.start_social_screen();
		// Saved only when the key is missing, so the first launch's time is kept on later
		// launches.
		if( PlayerPrefs.HasKey( "install_time" ) == false )
		{
			TimeUtility.save_date_with_key( "install_time", DateTime.Now );
		}
        State.s_puzzle_screen_script.start_puzzle_screen();
        State.s_ad_system_script.start_ad_system();

		State.s_popup_window_manager.start_popup_window_manager();
	}

    private static AppInfo get_app_info()
    {
        // load the AppInfo file is we haven't yet
        if( s_app_info == null )
        {
            s_app_info = Resources.Load( s_app_info_name, typeof( AppInfo ) ) as AppInfo;
            if( s_app_info == null )
            {
                Debug.LogError( "s_app_info could not be loaded!" );
            }
        }
        return s_app_info;
    }

	private void tap_here_flashing( bool activate )
	{
		// Returns early on a repeated request. Turning the flag off hides the text at once, and
		// the running coroutine exits at its next loop check.
		if( m_tap_here_flashing_allowed == activate )
		{
			return;
		}
		m_tap_here_flashing_allowed = activate;
		
		if( m_tap_here_flashing_allowed )
		{
			StartCoroutine( tap_here_flashing_coroutine() );
		}
		else
		{
			OBJ_T_TAP_HERE_LARGE.SetActive( false );
		}
	}

	/// <summary>
	/// One cycle takes one second: shown for 0.5 s, hidden for 0.5 s. Because the text is hidden at
	/// the end of each pass, it ends inactive after the flag drops.
	/// </summary>
	private IEnumerator tap_here_flashing_coroutine()
	{
		while( m_tap_here_flashing_allowed )
		{
			OBJ_T_TAP_HERE_LARGE.SetActive( true );
			yield return new WaitForSeconds( 0.5f );
			OBJ_T_TAP_HERE_LARGE.SetActive( false );
			yield return new WaitForSeconds( 0.5f );
		}
	}

    /// <summary>
    /// Parses AppInfo.version as a float and formats it with one decimal, e.g. version "2.3" with
    /// revision 4 gives "Version 2.3.4". load_version afterwards does nothing if the version was
    /// already loaded.
    /// </summary>
    private static void set_version_information()
    {
        AppInfo app_info = get_app_info();
        s_current_version = Convert.ToSingle(app_info.version);
        VersionString = "Version " + s_current_version.ToString("N1") + "." + app_info.revision;
        load_version();
    }

	/// <summary>
	/// For device generations 1 to 3, both pit colliders move left by decreasing amounts (0.075,
	/// 0.045, 0.025) and gravity z gets steeper (-0.1, -0.15, -0.2). Generation 4 and up only sets
	/// -0.25. Any other value sets gravity z to 0. The x and y components of gravity are kept.
	/// </summary>
	private void setup_gravity_and_pit_collider_position()
	{
		// based on the generation of device that we have gravity can shift some.
		// so here we shift the colliders to account for it
		Vector3 old_grav = Physics.gravity;
		float new_gravity_z = 0f;
		
		// shift the pit colliders based on the generation we have
		if( Utility.device_generation == 1 )
		{
			// apply nexus or old iPad coords
			TransformUtil.translate_x( TRANS_PIT_COLLIDER_LEFT, -0.075f );
			TransformUtil.translate_x( TRANS_PIT_COLLIDER_RIGHT, -0.075f );
			new_gravity_z = -0.1f;
		}
		else if( Utility.device_generation == 2 )
		{
			// apply big nexus or old iPhone 4ish coords
			TransformUtil.translate_x( TRANS_PIT_COLLIDER_LEFT, -0.045f );
			TransformUtil.translate_x( TRANS_PIT_COLLIDER_RIGHT, -0.045f );
			new_gravity_z = -0.15f;
		}
		else if( Utility.device_generation == 3 )
		{
			TransformUtil.translate_x( TRANS_PIT_COLLIDER_LEFT, -0.025f );
			TransformUtil.translate_x( TRANS_PIT_COLLIDER_RIGHT, -0.025f );
			new_gravity_z = -0.2f;
		}
		else if( Utility.device_generation >= 4 ) 
		{
			new_gravity_z = -0.25f;
		}
		Physics.gravity = new Vector3( old_grav.x, old_grav.y, new_gravity_z );
	}

	private void setup_pit_collider_position()
	{
		// I only do this for iOS official during testing phase after launch, this should already be done for
		// Googe edition. This will have an effect on Android but it's because we will redo the x position
		// to match the iOS version, so it should play the same
		TransformUtil.translate_x( TRANS_PIT_COLLIDER_LEFT, -0.101048f );
		// Both colliders move together, so the gap between them is unchanged and only its position
		// shifts.
		TransformUtil.translate_x( TRANS_PIT_COLLIDER_RIGHT, -0.101048f );
		
		// after some time we want to make the box move when we unlock the extra hazard spots
		if( Progression.CurrentLevel > 6 )
		{
			float extra_offset = 0.08f;
			float bonus_multiplier = State.s_initial_bonuses_unlocked;
			if( Utility.device_generation == 3 )
			{
				// the iPad HD is kind of small so we need an extra multiplier to outweigh the size we're multiplying by
				// (which is the aspect ratio)
				bonus_multiplier++;
			}
			// e.g. 2 initial bonuses give 0.08 - 0.024 = 0.056, or 0.044 on generation 3 because
			// the multiplier becomes 3. At 7 or more bonuses the result goes negative and the
			// clamp makes it 0.
			extra_offset -= 0.012f * bonus_multiplier;
			extra_offset = Mathf.Clamp( extra_offset, 0f, 0.1f );
			TransformUtil.translate_x( TRANS_PIT_COLLIDER_LEFT, extra_offset );
			TransformUtil.translate_x( TRANS_PIT_COLLIDER_RIGHT, extra_offset );
		}
	}
	
	public void drop_giant_coin()
	{
		StartCoroutine( drop_giant_coin_coroutine() );
	}

	/// <summary>
	/// Waits 0.25 s of scaled game time, so a time scale of 0 holds the giant coin back.
	/// </summary>
	private static IEnumerator drop_giant_coin_coroutine()
	{
		yield return new WaitForSeconds( 0.25f );
		State.s_spawner_script.spawn_giant_coin();
	}

	/// <summary>
	/// Starts at 10%, rises to 60% at 50 coins and 80% at 55, and returns true at once at 60 or
	/// more coins on any platform.
	/// </summary>
	private static bool should_drop_gold_coin_w_box()
	{
		int total_coins = State.s_spawner_script.get_total_coins();

		int percentage_chance = 10;

		if( total_coins >= 60 )
		{
			return true;
		}
		else if( total_coins >= 55 )
		{
			percentage_chance = 80;
		}
		else if( total_coins >= 50 )
		{
			percentage_chance = 60;
		}

		// need to do this cause we're comparing device gens, but a higher value is actually
		// worse hardware (like nexus) so we need revers comparison to get value of expected
		// results.
		if( Platforms.platform == Platform.Google )
		{
			// Adds 20 points per generation below num_generations. With num_generations 4 and
			// device_generation 2, a 52-coin field gets 60 + 40 = 100, which is always a box,
			// since Random.Range(0, 100) yields 0 to 99.
			percentage_chance = percentage_chance + 20 * ( Utility.num_generations - Utility.device_generation );
		}
		else if( Platforms.platform == Platform.iOS )
		{
			// iOS ignores the coin-count tiers and always uses 10% below 60 coins.
			percentage_chance = 10;
		}
		else if( Platforms.platform == Platform.Amazon )
		{
			percentage_chance = percentage_chance + 14 * ( Utility.num_generations - Utility.device_generation );
		}

		if( UnityEngine.Random.Range( 0, 100 ) < percentage_chance )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks run in a fixed order. Friend gift coins are tested before the player's own coins, so
	/// a gift drops even at zero coins and skips the drop-indicator limit.
	/// </summary>
	private CanDropCoinResult can_user_drop_coin( GameObject touched_object, Vector3 hit_position )
	{
		// allow pit objects and floor button if we didn't tap on the playing field itself.
		if( hit_position.z < MINIMUM_SPAWN_POSITION_Z &&
			touched_object != OBJ_FLOOR_BUTTON &&
			touched_object != OBJ_PLOW )
		{
			return CanDropCoinResult.InvalidTap;
		}

		if (GiftManager.get_instance().get_gift_count_by_type(GiftManager.GiftType.FriendCoin) > 0)
		{
			// Once we drop a friend coin, remove it from the list of friend coins
			return CanDropCoinResult.CanDropGiftCoin;
		}
		else if( State.PlayerCoins < 1 )
		{
			return CanDropCoinResult.NoCoins;
		}
        else if( m_coin_drop_limiter.get_num_available_indicators() < 1 )
        {
            return CanDropCoinResult.NoDropIndicators;
        }

		return CanDropCoinResult.CanDropNormalCoin;
	}
	
	/// <summary>
	/// Gift coins go on the spawner's special list. Gold coins go on the gold list, with a flag
	/// telling whether the boxed variant was used.
	/// </summary>
	private void track_coin( GameObject coin_prefab, GameObject coin )
	{
		if( coin_prefab == m_prefab_gift_coin )
		{
			State.s_spawner_script.add_special_coin_to_list( coin );
		}
		else
		{
			State.s_spawner_script.add_gold_coin_to_list( coin, ( coin_prefab == m_prefab_gold_coin_w_box ) );
		}
	}

	/// <summary>
	/// Runs for every tap that reaches drop_coin, including rejected ones, so even a NoCoins tap
	/// resumes the coin wall timer and stops the tap prompt.
	/// </summary>
	private void prepare_to_drop_coin()
	{
		State.s_spawner_script.enable_shake_system();
		CoinWall.pause_timer( false );
		tap_here_flashing( false );
	}
	
	private static void apply_drop_coin_out_of_coins_side_effects()
	{
		State.s_pan_player_script.no_coins_effect();
		State.s_sound_script.play_sfx( Sound.SoundFX.CoinSideDrop );
	}
	
	private void drop_coin( GameObject touched_object, Vector3 hit_position )
	{
		prepare_to_drop_coin();

		GameObject coin_prefab = m_prefab_gold_coin;
		CanDropCoinResult result = can_user_drop_coin( touched_object, hit_position );
		switch( result )
		{
		case CanDropCoinResult.CanDropNormalCoin:
			// The coin is spent before it spawns. If this was the last coin, the grace period
			// starts here, so a NoCoins tap within the next second shows no dialog.
			consume_gold_coin();
			if( should_drop_gold_coin_w_box() )
			{
				coin_prefab = m_prefab_gold_coin_w_box;
			}
			break;
		case CanDropCoinResult.CanDropGiftCoin:
			GiftManager gift_manager = GiftManager.get_instance();
			if (gift_manager != null)
			{
				coin_prefab = m_prefab_gift_coin;
				gift_manager.consume_gift_by_type(GiftManager.GiftType.FriendCoin, 1);
				// the last thing done was consuming a gift coin, and it's the last gift coin
				if (gift_manager.get_gift_count_by_type(GiftManager.GiftType.FriendCoin) == 0 && State.PlayerCoins == 0)
				{
					apply_out_of_coins_side_effects();
				}
			}
			else
			{
				// if the GiftManager doesn't exist, just consume gold coin so the game doesn't break
				consume_gold_coin();
			}
			break;
		case CanDropCoinResult.NoCoins:
			apply_drop_coin_out_of_coins_side_effects();
			// Outside the grace period, the dialog variant depends on whether any offerwall is
			// active. The result is initialised only when the shown window is a
			// PopupWindowOutOfCoins.
			if( m_within_ooc_grace_period == false )
			{
				PopupWindowBase window = null;

				if( m_offerwall_manager.has_active_offerwalls() == true )
				{
					window = State.s_popup_window_manager.show_popup_window( m_out_of_coins_dialog );
				}
				else
				{
					window = State.s_popup_window_manager.show_popup_window( m_out_of_coins_dialog_no_free_button );
				}

				// need to setup offerwall stuff on the dialog which is why we cast the result here
				PopupWindowOutOfCoins out_of_coins_window = window as PopupWindowOutOfCoins;
				if( out_of_coins_window != null )
				{
					out_of_coins_window.init( m_offerwall_manager );
				}
			}
			return;
		// No coin is consumed. Only the sound plays and the observable effect flag is set.
		case CanDropCoinResult.NoDropIndicators:
			State.s_sound_script.play_sfx( Sound.SoundFX.MaxCoinsPlaced );
			OutOfDropsEffectActive = true;
			return;
		default:
			return;
		}
		// The rotation is the plow's orientation followed by a random spin of 0 to 360 degrees
		// about the local forward axis.
		GameObject coin = Instantiate( coin_prefab, hit_position + COIN_DROP_OFFSET, m_plow_transform.rotation * Quaternion.AngleAxis( UnityEngine.Random.Range( 0f, 360f ), Vector3.forward ) ) as GameObject;

		// e.g. a local scale of (1, 1, 1) with a modifier of 2 becomes (2, 2, 1.5).
		if( coin_prefab == m_prefab_gift_coin )
		{
			Transform coin_transform = coin.transform;
			Vector3 scale = coin_transform.localScale;
			
			float size_modifier = State.s_spawner_script.SPECIAL_COIN_SCALE_MODIFIER.Value;
			scale.x *= size_modifier;
			scale.y *= size_modifier;
			scale.z = FORCED_SPAWN_GIFT_COIN_Z_SCALE;
			
			coin_transform.localScale = scale;
		}

		track_coin( coin_prefab, coin );
	}

	private void consume_gold_coin()
	{
		// Removes one drop indicator and subtracts one coin. The zero check afterwards fires only
		// on the drop that empties the purse, because NoCoins taps never reach this method.
		m_coin_drop_limiter.remove_indicator();
		State.s_pan_player_script.add_coin_to_player( -1, true );

		// the first time the player drops their last coin, apply out of coin side effects
		// this way we dont have to check when they tap
		if( State.PlayerCoins == 0 )
		{
			apply_out_of_coins_side_effects();
		}
	}

	// will fire off when player places the last coin
	// drop_coin will fire after this and immediately show the out of coins dialog
	private void apply_out_of_coins_side_effects()
	{
		// The grace-period coroutine and the out-of-coins interstitial request start together.
		StartCoroutine( start_ooc_dialog_grace_period_timer() );
		show_out_of_coins_interstitial();
	}

	private static void show_out_of_coins_interstitial()
	{
		State.s_ad_system_script.out_of_coins_interstitial_android();
	}

	/// <summary>
	/// Sets the flag, waits one second of scaled time, then clears it. With a time scale of 0 the
	/// flag stays set.
	/// </summary>
	private IEnumerator start_ooc_dialog_grace_period_timer()
	{
		m_within_ooc_grace_period = true;
		yield return new WaitForSeconds( OOC_GRACE_PERIOD_TIME );
		m_within_ooc_grace_period = false;
	}

	public void play_coin_regen_sound()
	{
		StartCoroutine( play_coin_regen_sound_coroutine() );
	}

    /// <summary>
    /// The delay depends on the platform: 0.75 s on Google, 1.25 s on iOS and 0.25 s on Amazon. Any
    /// other platform logs a warning and plays the sound at once.
    /// </summary>
    private static IEnumerator play_coin_regen_sound_coroutine()
    {
		if( Platforms.platform == Platform.Google )
		{
			yield return new WaitForSeconds( 0.75f );
		}
		else if( Platforms.platform == Platform.iOS )
		{
			yield return new WaitForSeconds( 1.25f );
		}
		else if( Platforms.platform == Platform.Amazon )
		{
			yield return new WaitForSeconds( 0.25f );
		}
		else
		{
			Debug.LogWarning( "Could not find platform." );
		}

		State.s_sound_script.play_sfx( Sound.SoundFX.CoinRegenerating );
    }

    private void regenerate_coins()
	{
		// number of seconds since the game started
		int num_seconds = (int)Time.time;
		int coin_regen_seconds = State.BONUS_ONLINE_SECONDS_PER_COIN[State.s_coin_regen_bonus_index];
		// With N seconds per coin, the remaining time is N minus the elapsed seconds modulo N,
		// which ranges from 1 to N and is never 0. e.g. N = 60 at t = 125 gives 55. Time.time
		// follows Time.timeScale, so regen counts game seconds, not real ones.
		int modulo_seconds = coin_regen_seconds - num_seconds % coin_regen_seconds;

		// the regen_limit_bonus_index has caps at 8, so doing this ensures
		// you can hit it each time.
		if( State.PlayerCoins < State.get_regen_limit() || State.s_regen_limit_bonus_index >= 7 )
		{
			CoinRegenSecondsRemaining = modulo_seconds;
		}
		else
		{
			CoinRegenSecondsRemaining = 0;
		}
		if( regen_timer_update_event != null )
		{
			// "d2" pads to two digits, e.g. 5 becomes "05".
			regen_timer_update_event( CoinRegenSecondsRemaining > 0 ? CoinRegenSecondsRemaining.ToString( "d2" ) : string.Empty );
		}
		
			int before_sec = 1;
			if( Platforms.platform == Platform.iOS )
			{
				before_sec = 2;
			}
		
			// Fires 1 s before the coin is added (2 s on iOS). The sound coroutine's own delay
			// then lands the sound near the moment the coin arrives.
			if( ( num_seconds + before_sec ) % coin_regen_seconds == 0 && num_seconds != m_last_update_time )
			{
				m_last_update_time = num_seconds;
				// This was 1 in the original C++ coin dozer. I'm making it play after 1 cuz that's when the coin is added
				if( State.PlayerCoins < State.get_regen_limit() || State.s_regen_limit_bonus_index >= 7 )
				{
					play_coin_regen_sound();
				}
			}
			
			// Update runs many times per second, so the m_last_update_time guard allows only one
			// added coin per whole second. At t = 0 the guard also matches the initial 0, so no
			// coin is added at startup.
			if( num_seconds % coin_regen_seconds == 0 && num_seconds != m_last_update_time )
			{
				m_last_update_time = num_seconds;
				if( State.PlayerCoins < State.get_regen_limit() || State.s_regen_limit_bonus_index >= 7 )
				{
					State.s_pan_player_script.add_coin_to_player( 1, true );
					State.s_menus_script.Full_Regen_Message( false );
				}
			}
	}

    private void Update()
	{
		regenerate_coins();
        // Limiter counts are copied after regen each frame, so bound values reflect this frame's
        // state.
        AvailableCoinDrops = m_coin_drop_limiter.get_num_available_indicators();
        MaxCoinDrops = m_coin_drop_limiter.get_total_indicators();
		State.s_spawner_script.setup_gold_coin_friction();
	}

	private void on_touched_event( GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase )
	{
		// Only the first frame of a touch counts, so holding a finger down drops a single coin.
		if( touch_phase == TouchPhase.Began )
		{
			button_down( touched_object, intersection_point );
		}
	}

	private void button_down( GameObject touched_object, Vector3 touched_point )
	{
		// if we don't tap on anything then return
		if( touched_object == null )
		{
			return;
		}

		// iterate over the float locations and find the one that matches the touched object, then move the touched_point z-up a little to make it more consistent
		foreach( GameObject o in COIN_DROP_LOCATION_OBJECTS )
		{
			// Ignored while the game is paused. Each matching drop-location object triggers its
			// own drop attempt.
			if( touched_object == o && ( State.s_paused == false ) )
			{
				if( Platforms.platform == Platform.Google )
				{
					// we want to clamp the y a bit more because when y gets too big, the coins start spawning on top
					// of at the floor edges
					touched_point.z = Mathf.Clamp( touched_point.z + 0.3f, MINIMUM_SPAWN_POSITION_Z + 0.05f, 2.5f );
				}
				else if( Platforms.platform == Platform.iOS )
				{
					if( touched_object == OBJ_FLOOR_BUTTON )
					{
						touched_point[ 2 ] += 0.3f;
					}
					if( touched_point.z < 0.7f )
					{
						touched_point.z = 0.7f;
					}
				}
				else if( Platforms.platform == Platform.Amazon )
				{
					touched_point.z = Mathf.Clamp( touched_point.z + 0.35f, 0.7f, 2.5f );
				}
				else
				{
					Debug.LogWarning( "Could not find platform.", this );
				}

				drop_coin( touched_object, touched_point );

				// Runs after every drop attempt, including rejected ones, and passes the number of
				// used indicators. A true result sets the time scale to 0, which also freezes the
				// regen timer and scaled waits.
				if( S_TUTORIAL_POPUP.check_tutorial( TutorialPopup.SINGLE_DROP_TIP, m_coin_drop_limiter.get_num_used_indicators() ) )
				{
					Time.timeScale = 0f;
				}
			}
		}
	}

	/// <summary>
	/// Does nothing without a manager or with notifications disabled. Otherwise it clears all
	/// scheduled notifications before scheduling new ones, so earlier notifications are replaced.
	/// </summary>
	private static void schedule_notifications()
	{
		NotificationsManager manager = NotificationsManager.get_instance();
		if( manager != null )
		{
			// bail if notifications are disabled
			if( NotificationsManager.NotificationsEnabled == false )
			{
				return;
			}

			// clear out all notifications
			NotificationsManager.clear_scheduled_notifications();

			// schedule a notification timed off your PlayerCoins count
			manager.schedule_timed_notification( false );

			int coins_until_at_limit = ( State.get_regen_limit() - State.PlayerCoins );

			// determine if we're max or not, and schedule the notification appropriately
			if( coins_until_at_limit <= 0 )
			{
				manager.schedule_timed_notification( true );
			}
			else
			{
				int minutes_per_coin = (int)State.get_bonus_offline_minutes_per_coin();
				// e.g. a regen limit of 30 with 20 coins and 5 minutes per coin gives 10 × 5 = 50
				// minutes. Fractional minutes per coin are truncated before multiplying.
				int offline_regen_minutes = coins_until_at_limit * minutes_per_coin;
				manager.schedule_max_regen_notification( offline_regen_minutes, State.get_regen_limit() );
			}
		}
	}

    public static void save_version()
    {
        if (!s_loaded_version)
        {
            Debug.LogError("sGame: attempting to save unloaded data");
            return;
        }
        // Stores the current version, so the next launch reads it as the previous version.
        PlayerPrefs.SetFloat("Version", s_current_version);
    }

    public static void load_version()
    {
        if (s_loaded_version)
        {
            return;
        }

        // An existing key is compared with the current version: a lower value marks a new update,
        // and a higher value logs an error outside the editor. A missing key makes the previous
        // version equal the current one, and marks the first versioned session only for returning
        // players.
        if (PlayerPrefs.HasKey("Version"))
        {
            s_previous_version = PlayerPrefs.GetFloat("Version", s_current_version);
            if (s_previous_version < s_current_version)
            {
                s_first_session_with_new_update = true;
                Debug.Log("Version Update (" + s_previous_version + "--->" + s_current_version + ")");
            } 
            else if (s_previous_version > s_current_version && Application.isEditor == false)
            {
                Debug.LogError("Previous Version is greater than Current (" + s_previous_version + " > " + s_current_version + ")");
            }
        }
        else
        {
            if(State.IsNewPlayer == false)
            {
                s_first_session_since_versioning = true;
                Debug.Log("First Session With Versioning System");
            }
            // make the previous version equal the current version for 'fresh' intalls and new player logs ins
            s_previous_version = s_current_version;
        }
        s_loaded_version = true;
        save_version();
    }

    /// <summary>
    /// Unlike the getters below, this does not trigger loading, so it returns 0 until
    /// set_version_information has run.
    /// </summary>
    public static Single get_current_version()
    {
        return s_current_version;
    }

    public static Single get_previous_version()
    {
        if (!s_loaded_version)
        {
           set_version_information();
        }
        return s_previous_version;
    }
    
    public static bool is_versioning_system_new()
    {
        if (!s_loaded_version)
        {
            set_version_information();
        }
        return s_first_session_since_versioning;
    }

    public static bool is_new_version()
    {
        if (!s_loaded_version)
        {
            set_version_information();
        }
        return s_first_session_with_new_update;
    }

    /// <summary>
    /// Saves the logoff time on every pause, whatever session_ending is, and then reschedules
    /// notifications.
    /// </summary>
    private static void on_application_pause( bool session_ending )
    {
        // saves the logoff time to calculate offline time earned
		TimeUtility.save_date_with_key( "logoff_time", DateTime.Now );
		schedule_notifications();
    }

	/// <summary>
	/// The update flags are cleared only when the resume starts a new session, so is_new_version
	/// stays true for just the first session after an update.
	/// </summary>
	private static void on_application_resume( bool start_new_session )
	{
		if( start_new_session )
		{
			s_first_session_since_versioning = false;
			s_first_session_with_new_update = false;
		}
	}

    private static void on_application_quit()
    {
        TimeUtility.save_date_with_key( "logoff_time", DateTime.Now );
		schedule_notifications();
    }
	
	/// <summary>
	/// Uses the same multiplier for GameSpeed and Time.timeScale, and replaces Time.fixedDeltaTime
	/// outright, in game seconds. At scale 0.9 with a step of 0.027, physics steps about every 0.03
	/// real seconds. Any platform outside the three listed keeps both values at 1.0.
	/// </summary>
	private void init_game_speed_based_on_device( State state )
	{
		int device_gen = Utility.device_generation;
		// this is the default for the iPad
		float speed_multiplier = 1.0f;
		
		// this is the default for the iphone
		float fixed_update_divider = 1.0f;

		if( Platforms.platform == Platform.Google )
		{
			if( device_gen == 2 )
			{
				speed_multiplier = 0.85f;		// HTC Recon is slow, for now going to 60fps
			}
			else
			{
				speed_multiplier = 0.9f;		// tryflex3 nexus 10 and nexus 7
			}
			fixed_update_divider = 0.027f;
		}
		else if( Platforms.platform == Platform.iOS )
		{
			if( device_gen == 3 )
			{
				fixed_update_divider = 0.028f;	// iPad mini
			}
			else
			{
				fixed_update_divider = 0.025f;	// iphone 4 + ipad 1, 2, and 3
			}
		}
		else if( Platforms.platform == Platform.Amazon )
		{
			if( device_gen == 2 )
			{
				speed_multiplier = 0.81f;		// kindle 7"
				fixed_update_divider = 0.03f;
			}
			else
			{
				speed_multiplier = 0.9f;		// kindle HD 8.9"
				fixed_update_divider = 0.025f;
			}
		}

		state.GameSpeed = speed_multiplier;
		Time.timeScale = speed_multiplier;
		Time.fixedDeltaTime = fixed_update_divider;
	}

	// this should only be used for debug purposes
	public static void FILL_HOLES_CHEAT()
	{
		// Does nothing outside debug builds. Otherwise it finds the coin wall by its ID and
		// activates it when both the object and its component exist.
		if( Debug.isDebugBuild == false )
		{
			return;
		}
		
		GameObject coin_wall = GameObject.Find( CoinWall.COIN_WALL_ID );
		if( coin_wall != null )
		{
			CoinWall cw = coin_wall.GetComponent<CoinWall>();
			if( cw != null )
			{
				cw.activate();
			}
		}
	}
}
