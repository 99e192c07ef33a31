/*
 * Holds the game's shared static state: references to other scripts, the player's coin and dozer
 * dollar totals, whether the dozer dollar feature is locked, and a set of bonus indices that pick
 * values from fixed ten-entry tables. init must run first. It stores this instance and the level
 * bonus manager, hooks the quit, pause and resume events, and reads every bonus index from
 * PlayerPrefs. It then works out whether the player is new, loads dozer dollars, the lock flag and
 * the spending quota, and loads coins last. Totals live in EZData properties so bound UI can
 * follow changes. Several getters load lazily and log an error when reached before their load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This is the main state flow for the game.
// It does the following:
// * handles the player coins, dozer dollars, and bonus indices.
// * loads and saves this data through PlayerPrefs.

public class State : MonoBehaviour {

	/// <summary>
	/// Shared script references read across the game; within this class only s_state_script and
	/// s_level_bonus_manager_script are assigned, both in init, so the rest stay null until
	/// assigned outside it.
	/// </summary>
	public static Menus 				s_menus_script 						= null;
	public static Sound 				s_sound_script 						= null;
	public static Pan_Player 			s_pan_player_script 				= null;
	public static Pan_Carnie 			s_pan_carnie_script 				= null;
	public static Spawner 				s_spawner_script 					= null;
    public static CollectionsManager    s_collections_manager_script        = null;
    public static WelcomeScreen         s_welcome_screen_script             = null;
	public static InAppPurchasing 		s_iap_script						= null;
	public static TutorialPopup 		s_tutorial_popup_script				= null;
	public static PuzzleManager 		s_puzzle_manager_script				= null;
	public static PuzzleScreen 			s_puzzle_screen_script				= null;
	public static GameCenterScript 		s_game_center_script				= null;
	public static PopupWindowManager 	s_popup_window_manager				= null;
	public static State 				s_state_script						= null;
	public static AdSystem 				s_ad_system_script					= null;
	public static CaseStudyManager 		s_case_study_manager_script			= null;
	public static AdMobScript 			s_admob_script						= null;
	public static MoreGamesScreenBehavior s_more_games_screen_script		= null;
    private static LevelBonusManager    s_level_bonus_manager_script        = null;
	public static SocialScreen 			s_social_screen						= null;
	
	public static float					s_game_volume						= 7f;

	public static bool					s_paused							= false;

	private const int					STARTING_DOZER_DOLLARS				= 5;

	/// <summary>
	/// Reason attached to each earning, passed to on_dozer_dollar_earned_event along with the
	/// amount and a source name.
	/// </summary>
	public enum DozerDollarEarnType {
		InAppPurchase,
		PuzzleBoardReward,
		PuzzlePieceReward,
		Notification,
		ValneRo, // uses "rewarded engagements"
		VersionPatch, // rewarded dozer dollars after a version patch
		DebugCheat
	}

	/// <summary>
	/// Raised by add_dozer_dollars after the new total is saved, with the amount added, its earn
	/// type and the caller's source name.
	/// </summary>
	public static event Action<int, DozerDollarEarnType, string> on_dozer_dollar_earned_event = null;

	public enum DozerDollarSpendType {
		UnlockPuzzleBoard,
		SpawnPuzzlePiece,
		UnlockPrizeLineTier,
		ActivateBonusItem
	}
	
	/// <summary>
	/// Raised by spend_dozer_dollars only when the balance covered the cost and the new total was
	/// saved.
	/// </summary>
	public static event Action<int, DozerDollarSpendType, string> on_dozer_dollar_spent_event = null;

	//Game speed measured such that 1 = normal, 0 = stopped.
	public float GameSpeed {
		get {return s_game_speed; }
		set {s_game_speed = value; }
	}
	/// <summary>
	/// Static, so the instance property GameSpeed reads and writes one value shared by every
	/// instance; resume_default_game_speed copies it into Time.timeScale.
	/// </summary>
	private static float s_game_speed	= 1f;

	static bool s_is_first_app_session = false;
	public static bool IsFirstAppSession {
		get { return s_is_first_app_session; }
		private set { s_is_first_app_session = value; }
	}

	/// <summary>
	/// Guards load_new_player_values so the PlayerPrefs check and the Spawner first-time setup run
	/// at most once, whether reached from init or from the IsNewPlayer getter.
	/// </summary>
	private static bool loaded_new_player_values = false;
	static bool s_is_new_player = false;
	public static bool IsNewPlayer {
		get {
			if (!loaded_new_player_values) {
				load_new_player_values();
			}
			return s_is_new_player;
		}
		private set {s_is_new_player = value; }
	}

	public static float s_in_bounds_min_x = -1.3f;
	public static float s_out_of_bounds_min_x = 1.3f;

	public static float s_in_bounds_min_y = -0.5f;
	public static float s_out_of_bounds_min_y = 1.5f;

	public static float s_in_bounds_min_z = -2.4f;
	public static float s_out_of_bounds_min_z = 1.6f;

	// member variables...


	public static int s_coin_regen_bonus_index			= 0;
	public static readonly int[] BONUS_ONLINE_SECONDS_PER_COIN = { 30, 26, 25, 24, 23, 22, 21, 20, 19, 18 };

	/// <summary>
	/// Filled from BONUS_OFFLINE_REGEN_RATE_9 by get_bonus_offline_minutes_per_coin whenever it is
	/// null or empty.
	/// </summary>
	static List<float>    s_bonus_offline_regen_rate  = new List<float>();
    /// <summary>
    /// Minutes per offline coin, indexed by s_coin_regen_bonus_index: index 0 gives 9 and index 7
    /// gives 2.5. Like every bonus table here it has ten entries, so a stored index must lie in 0
    /// to 9 or the lookup throws.
    /// </summary>
    private static readonly float[] BONUS_OFFLINE_REGEN_RATE_9 = { 9, 8, 7, 6, 5, 4, 3, 2.5f, 2, 1.5f };

	public static int s_coin_walls_bonus_index			= 0;
	public static readonly int[] BONUS_BARRIER_DURATION	= { 18, 19, 20, 21, 22, 23, 24, 25, 26, 27 };

	public static int s_special_coin_value_bonus_index	= 0;

	// going to call these "xp" coins
	// still using sp and s_special_coin_value_bonus_index for now although it probably should be changed later
	public static readonly int[] BONUS_RED_COIN_VALUE_INCREASE = { 0, 1, 2, 2, 3, 3, 5, 5, 5, 6 };
	public static readonly int[] BONUS_BLUE_COIN_VALUE_INCREASE = { 0, 1, 1, 2, 2, 3, 3, 4, 5, 6 };
	public static readonly int[] BONUS_LIGHTBLUE_COIN_VALUE_INCREASE = { 0, 1, 1, 2, 2, 3, 3, 4, 5, 6 };

	public static readonly int[] BONUS_SILVER_COIN_VALUE_INCREASE	= { 0, 1, 1, 1, 1, 2, 3, 4, 4, 5 };
	
	public static readonly int[] BONUS_GIANT_COIN_VALUE_INCREASE	= { 0, 2, 3, 3, 4, 4, 5, 6, 7, 8 };
	
	public static readonly int[] BONUS_XP_COIN_VALUE_INCREASE		= { 0, 1, 1, 1, 1, 2, 2, 3, 3, 4};
	public static readonly int[] BONUS_GC_COIN_VALUE_INCREASE		= { 0, 1, 1, 1, 1, 2, 2, 3, 3, 4 };

    // these coins are only meant to reward in terms of prize value, not for other things
    // so do not truck in the sp coin value indexing name
    public static float s_xp_bonus_index		= 0;
    public static readonly int[] XP_BONUS_FOR_PRIZES_AND_SP_COINS = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
 
 	public static int s_drop_frequency_bonus_index = 0;
	public static readonly int[] BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER = { 0, 3, 5, 6, 7, 8, 9, 10, 11, 12 };

	public static int s_save_from_sides_bonus_index = 0;
	// You know things are messed up when you need a minimum param for clamping
	public static int s_bonus_save_prize_from_side_chance = 1;
	/// <summary>
	/// Read by get_percent_chance_to_recover_gutter_coin; the first two entries are zero, so
	/// indices 0 and 1 both give no chance.
	/// </summary>
	private static readonly float[] BONUS_SAVE_COINS_FROM_SIDE_CHANCE = { 0.0f, 0.00f, 0.15f, 0.18f, 0.21f, 0.25f, 0.30f, 0.35f, 0.40f, 0.45f };

	public static int s_regen_limit_bonus_index = 0;
    private static List<int> s_coin_regen_limit_from_prizes = new List<int>();
	/// <summary>
	/// Regen limit tables indexed by s_regen_limit_bonus_index. The 45 table is used when
	/// LevelBonusManager reports the legacy regen limit system, otherwise the 40 table, which is
	/// five lower at every index.
	/// </summary>
	private static readonly int[] BONUS_COIN_REGEN_LIMIT_AB_TEST_45 = { 45, 50, 55, 60, 65, 70, 75, 85, 90, 100 };
    private static readonly int[] BONUS_COIN_REGEN_LIMIT_AB_TEST_40 = { 40, 45, 50, 55, 60, 65, 70, 80, 85, 95 };

	public static int s_coin_shower_bonus_index = 0;
	public static readonly int[] BONUS_COIN_SHOWER_AMOUNT = { 8, 9, 10, 10, 11, 11, 12, 13, 14, 15 };
	
	/// <summary>
	/// Count of bonuses whose index is above zero, rebuilt by set_all_bonus_indices; which bonuses
	/// count depends on the platform.
	/// </summary>
	public static int s_initial_bonuses_unlocked = 0;

	public static int s_giant_coin_prize_bonus_index = 0;
	public static readonly int[] GIANT_COIN_PRIZE_SPAWN_DISTANCE_MULTIPLIER = { 0, 5, 6, 7, 8, 9, 10, 12, 13, 14 };
	public static readonly int[] CHANCE_TO_SPAWN_PRIZE_WHEN_COLLECTING_GIANT_COIN = { 0, 15, 20, 25, 28, 30, 35, 40, 45, 50 };

	public static int s_silver_coin_collection_bonus_index = 0;
	public static readonly int[] CHANCE_TO_CHANGE_TO_SILVER = { 0, 2, 4, 5, 6, 7, 8, 9, 10, 11 };


	public static int s_cars_collection_bonus_index = 0;

	/// <summary>
	/// Set by set_starting_player_coins at the end of init; save refuses to write until it is true,
	/// so initial property values never replace stored totals.
	/// </summary>
	private static bool s_loaded_data = false;
	private static bool s_loaded_dozer_dollars = false;
	private static bool s_player_spending_quota_complete = false;
	private static bool s_loaded_player_spending_quota_complete = false;
	
	/// <summary>
	/// With no bonus (index 0) the table gives 0; the index must stay in 0 to 9.
	/// </summary>
	public static int get_chance_to_change_to_silver() {
		return CHANCE_TO_CHANGE_TO_SILVER[s_silver_coin_collection_bonus_index];
	}
    
	public void init(LevelBonusManager level_bonus_manager) {
		s_level_bonus_manager_script = level_bonus_manager;

		s_state_script		= 	this;
		// These handlers save on quit and on pause, and clear the new player flag when a resume
		// starts a new session.
		SessionManager.on_application_quit_event += on_application_quit;
		SessionManager.on_application_pause_event += on_application_pause;
        SessionManager.on_application_resume_event += on_application_resume;
        set_all_bonus_indices();
		load_new_player_values();
		// load_state runs before set_starting_player_coins, which sets s_loaded_data; only after
		// that can save write coins and dozer dollars.
		load_state();
		set_starting_player_coins();
	}

	/// <summary>
	/// Each value is loaded once. A second call to load_dozer_dollars or
	/// load_spending_quota_complete logs an error and keeps the current value, while the lock flag
	/// loader simply returns.
	/// </summary>
	private static void load_state() {
		load_dozer_dollars();
		load_dozer_dollars_feature_unlocked();
		load_spending_quota_complete();
	}

	static void load_new_player_values() {
		if (loaded_new_player_values) {
			return;
		}
		loaded_new_player_values = true;
		// A missing logoff_time key is taken as a first launch, so this run is flagged as both a
		// new player and a first session, and the Spawner does its first-time setup.
		if (!PlayerPrefs.HasKey("logoff_time")) {
			s_is_new_player = true;
			s_is_first_app_session = true;
			Spawner.setup_first_time_playing();
		}
	}

	/// <summary>
	/// Chooses the default used only when total_coins was never saved: iOS gives 75 for pro and 40
	/// otherwise, Blackberry 100 for pro and 55 otherwise, and Amazon 45. Any other platform logs
	/// an error and keeps 45. A fresh non-pro iOS install therefore starts with 40 coins, while a
	/// returning player gets the saved total on every platform.
	/// </summary>
	private static void set_starting_player_coins() {
		int starting_coins = 45;
		if (Platforms.platform == Platform.kIOS) {
			if (Platforms.isPro) {
				starting_coins = 75;
			}
			else {
				starting_coins = 40;
			}
		}
		else if (Platforms.platform == Platform.kBlackberry) {
			if (Platforms.isPro) {
				starting_coins = 100;
			}
			else {
				starting_coins = 55;
			}
		}
		else if (Platforms.platform == Platform.kAmazon) {
			starting_coins = 45;
		}
		else {
			Debug.LogError("Could not find platform.", s_state_script);
		}
		
		PlayerCoins = PlayerPrefs.GetInt("total_coins", starting_coins);
		// From here on save() may write, because coins now hold loaded data.
		s_loaded_data = true;
	}
	
	public static void resume_default_game_speed() {
		// Relies on init having set s_state_script.
		Time.timeScale = s_state_script.GameSpeed;
	}
		
	public static int get_regen_limit() {
		// Prize-based limit plus the level bonus; for example index 2 under the legacy system
		// gives 55, plus whatever get_regen_limit_bonus returns.
		return (int)get_coin_regen_limit_from_prizes() + s_level_bonus_manager_script.get_regen_limit_bonus();	
	}
	
	/// <summary>
	/// Builds the list on the first call, then looks up s_coin_regen_bonus_index, so index 0 yields
	/// 9 minutes per coin.
	/// </summary>
	public static float get_bonus_offline_minutes_per_coin() { // is number of minutes per coin
		if (s_bonus_offline_regen_rate == null || s_bonus_offline_regen_rate.Count == 0) {
			load_bonus_offline_regen_rate();
		}
		
		return s_bonus_offline_regen_rate[s_coin_regen_bonus_index];
	}
	
	private static void load_bonus_offline_regen_rate() {
		s_bonus_offline_regen_rate = new List<float>(
                BONUS_OFFLINE_REGEN_RATE_9);
	}
	
	/// <summary>
	/// Caches the chosen table on the first call. The list is never cleared here, so the table
	/// picked then holds for the rest of the run even if the legacy setting changes.
	/// </summary>
	public static float get_coin_regen_limit_from_prizes() {
		if (s_coin_regen_limit_from_prizes == null || s_coin_regen_limit_from_prizes.Count == 0) {
			load_coin_regen_limit_from_prizes();
		}
		
		return s_coin_regen_limit_from_prizes[s_regen_limit_bonus_index];
	}
	
	private static void load_coin_regen_limit_from_prizes() {
        s_coin_regen_limit_from_prizes = new List<int>
            (LevelBonusManager.is_legacy_regen_limit_system_enabled() ?
                BONUS_COIN_REGEN_LIMIT_AB_TEST_45 : BONUS_COIN_REGEN_LIMIT_AB_TEST_40);
	}

	public static int get_percent_chance_to_recover_gutter_coin() {
	    // Turns the stored fraction into a whole percent: index 4 holds 0.21f, which times 100
	    // rounds to 21.
	    return Mathf.RoundToInt(BONUS_SAVE_COINS_FROM_SIDE_CHANCE[s_save_from_sides_bonus_index]*100);
	}

	public static int get_xp_bonus() {
		// s_xp_bonus_index is a float, so the cast truncates toward zero; index 3 gives a bonus of
		// 3.
		return XP_BONUS_FOR_PRIZES_AND_SP_COINS[(int)s_xp_bonus_index];
	}

	/// <summary>
	/// Each setter below copies one saved index from its own PlayerPrefs key and defaults to 0 when
	/// the key is absent. The value is used as stored, so it must already be a valid table index.
	/// </summary>
	public static void set_coin_regeneration_index() {
		s_coin_regen_bonus_index					= PlayerPrefs.GetInt("bears_cbonus", 0);
	}
	
	public static void set_current_barrier_duration_index() {
		s_coin_walls_bonus_index					= PlayerPrefs.GetInt("dice_cbonus", 0);
	}
	
	public static void set_current_special_coin_value_index() {
		s_special_coin_value_bonus_index			= PlayerPrefs.GetInt("gems_cbonus", 0);
	}
	
	public static void set_current_drop_frequency_index() {
		s_drop_frequency_bonus_index				= PlayerPrefs.GetInt("hearts_cbonus", 0);
	}
	
	public static void set_current_chance_to_save_index() {
		s_save_from_sides_bonus_index				= PlayerPrefs.GetInt("whistles_cbonus", 0);
	}
	
	public static void set_current_coin_regeneration_index() {
		s_regen_limit_bonus_index					= PlayerPrefs.GetInt("yoyos_cbonus", 0);
	}
	
	public static void set_current_coin_shower_index() {
		s_coin_shower_bonus_index					= PlayerPrefs.GetInt("umbrellas_cbonus", 0);
	}
	
	public static void set_current_xp_bonus_value() {
		s_xp_bonus_index			= PlayerPrefs.GetInt("sunglasses_cbonus", 0);
	}

	public static void set_giant_coin_prize_bonus_value()
	{
		s_giant_coin_prize_bonus_index = PlayerPrefs.GetInt("fish_cbonus", 0);
	}

	public static void set_bonus_coin_chance_bonus_value()
	{
		s_silver_coin_collection_bonus_index = PlayerPrefs.GetInt("puppies_cbonus", 0);
	}

	public static void set_cars_bonus_value() {
		s_cars_collection_bonus_index = PlayerPrefs.GetInt("cars_cbonus", 0);
	}
    
	/// <summary>
	/// Loads all eleven indices, then counts how many are above zero.
	/// </summary>
	public static void set_all_bonus_indices() {
		set_coin_regeneration_index();
		set_current_barrier_duration_index();
		set_current_special_coin_value_index();
		set_current_drop_frequency_index();
		set_current_chance_to_save_index();
		set_current_coin_regeneration_index();
		set_current_coin_shower_index();
		set_current_xp_bonus_value();
		set_giant_coin_prize_bonus_value();
		set_bonus_coin_chance_bonus_value();
		set_cars_bonus_value();
		
		// Reset before counting so that repeated calls do not add up.
		s_initial_bonuses_unlocked = 0;

		// these defaults will change with the 2.3 case study feature
		if (s_coin_regen_bonus_index > 0) {
			s_initial_bonuses_unlocked++;
		}
		if (s_coin_walls_bonus_index > 0) {
			s_initial_bonuses_unlocked++;
		}
		if (s_special_coin_value_bonus_index > 0) {
			s_initial_bonuses_unlocked++;
		}
		if (s_drop_frequency_bonus_index > 0) {
			s_initial_bonuses_unlocked++;
		}
		if (s_save_from_sides_bonus_index > 0) {
			s_initial_bonuses_unlocked++;
		}
		if (s_regen_limit_bonus_index > 0) {
			s_initial_bonuses_unlocked++;
		}
		if (s_coin_shower_bonus_index > 0) {
			s_initial_bonuses_unlocked++;
		}
		
		// Amazon and Blackberry also count the silver coin, xp and giant coin bonuses, iOS adds
		// only the cars bonus, and any other platform logs an error and counts just the seven. For
		// example, on iOS with the regen and shower indices at 1 and cars at 2, the count is 3.
		if (Platforms.platform == Platform.kAmazon ||
		    Platforms.platform == Platform.kBlackberry) {
			if (s_silver_coin_collection_bonus_index > 0) {
				s_initial_bonuses_unlocked++;
			}
			if (s_xp_bonus_index > 0) {
				s_initial_bonuses_unlocked++;
			}
			if (s_giant_coin_prize_bonus_index > 0) {
				s_initial_bonuses_unlocked++;
			}
		}
		else if (Platforms.platform == Platform.kIOS) {
			if (s_cars_collection_bonus_index > 0) {
				s_initial_bonuses_unlocked++;
			}
		}
		else {
			Debug.LogError("Could not find platform.", s_state_script);
		}
	}

	/// <summary>
	/// Registered in init on SessionManager; quitting and pausing both write coins and dozer
	/// dollars.
	/// </summary>
	void on_application_quit() {
		save();
	}

	static void on_application_pause(bool session_ending) {
		save();
	}

	static void on_application_resume(bool start_new_session) {
		// Only a resume that starts a new session clears the new player flag; a plain resume keeps
		// it.
		if (start_new_session) {
			IsNewPlayer = false; // used to not show the IAP at startup
		}
	}

	/// <summary>
	/// Writes coins and dozer dollars only after init has loaded them, so a save fired too early
	/// cannot replace stored totals with initial values.
	/// </summary>
	static void save() {
		if (!s_loaded_data) {
			Debug.LogError("State: attempting to save unloaded data!", s_state_script);
			return;
		}
		PlayerPrefs.SetInt("total_coins", PlayerCoins);
		PlayerPrefs.SetInt("total_dozer_dollars", PlayerDozerDollars);
	}

	// totally changes Player Dozer Dollar lock and unlock
	public static void set_dozer_dollars_locked(bool on) {
		// Sets the flag and writes it at once; the write is skipped with an error if the flag was
		// never loaded.
		DozerDollarsFeatureLocked = on;
		save_dozer_dollar_locked();
	}

	/// <summary>
	/// EZData properties expose each value for binding, and the plain static properties below read
	/// and write through them.
	/// </summary>
	private static readonly EZData.Property<bool> _privateDozerDollarsFeatureLockedProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> DozerDollarsFeatureLockedProperty {
		get { return _privateDozerDollarsFeatureLockedProperty; }
	}
	public static bool DozerDollarsFeatureLocked {
		get {
			// Loads from PlayerPrefs the first time it is read.
			if (!s_loaded_dozer_dollars_feature_locked) {
				load_dozer_dollars_feature_unlocked();
			}
			return DozerDollarsFeatureLockedProperty.GetValue();
		}
		set { DozerDollarsFeatureLockedProperty.SetValue(value); }
	}
	
	private static bool s_loaded_dozer_dollars_feature_locked = false;
	
	/// <summary>
	/// The key stores the inverse: 0 or no key means locked, and 1 means unlocked. The setter used
	/// here does not check the loaded flag, so assigning before the flag is set works.
	/// </summary>
	private static void load_dozer_dollars_feature_unlocked() {
		if (s_loaded_dozer_dollars_feature_locked) {
			return;
		}
		DozerDollarsFeatureLocked = (PlayerPrefs.GetInt("dozer_dollars_unlocked", 0) == 0);
		s_loaded_dozer_dollars_feature_locked = true;
	}
	
	private static void save_dozer_dollar_locked() {
		if (!s_loaded_dozer_dollars_feature_locked) {
			Debug.LogError("State: Trying to save m_dozer_dollars_locked before load!", s_state_script);
			return;
		}
		PlayerPrefs.SetInt("dozer_dollars_unlocked", (DozerDollarsFeatureLocked) ? 0 : 1);
	}

	private static readonly EZData.Property<int> _privatePlayerCoinsProperty = new EZData.Property<int>();
	public static EZData.Property<int> PlayerCoinsProperty {
		get { return _privatePlayerCoinsProperty; }
	}
	public static int PlayerCoins {
		// There is no load guard here; until set_starting_player_coins runs, this returns the
		// property's initial value rather than saved coins.
		get { return PlayerCoinsProperty.GetValue(); }
		set { PlayerCoinsProperty.SetValue(value); }
	}

	public static string RegenLimitString {
		// D3 pads to at least three digits, so a limit of 55 shows as 055 and 100 shows as 100.
		get { return get_regen_limit().ToString("D3"); }
	}

	/// <summary>
	/// Starts at STARTING_DOZER_DOLLARS, which load_dozer_dollars uses as the fallback when
	/// total_dozer_dollars was never saved.
	/// </summary>
	private static readonly EZData.Property<int> _privatePlayerDozerDollarsProperty = new EZData.Property<int>(STARTING_DOZER_DOLLARS);
	public static EZData.Property<int> PlayerDozerDollarsProperty {
		get { return _privatePlayerDozerDollarsProperty; }
	}
	public static int PlayerDozerDollars {
		get { return PlayerDozerDollarsProperty.GetValue(); }
		set { PlayerDozerDollarsProperty.SetValue(value); }
	}

	/// <summary>
	/// Set to true by add_dozer_dollars; nothing in this class clears it.
	/// </summary>
	private static readonly EZData.Property<bool> _privateDozerDollarCollectedPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> DozerDollarCollectedPopupActiveProperty {
		get { return _privateDozerDollarCollectedPopupActiveProperty; }
	}
	public static bool DozerDollarCollectedPopupActive {
		get { return DozerDollarCollectedPopupActiveProperty.GetValue(); }
		set { DozerDollarCollectedPopupActiveProperty.SetValue(value); }
	}

	/// <summary>
	/// Zero and negative costs both log an error and return false. A missing load is handled by
	/// logging and then loading right away.
	/// </summary>
	public static bool has_enough_dozer_dollars(int cost) {
		if (cost <= 0) {
			Debug.LogError("Negative cost!", s_state_script);
			return false;
		}
		if (!s_loaded_dozer_dollars) {
			Debug.LogError("Trying to access unloaded data!", s_state_script);	// this is like an if not loaded function
			load_dozer_dollars();
		}
		return (get_dozer_dollars() >= cost);
	}

	/// <summary>
	/// Before load it logs, loads and returns the loaded value, so callers get the stored total or
	/// the starting amount.
	/// </summary>
	public static int get_dozer_dollars() {
		if (!s_loaded_dozer_dollars) {
			Debug.LogError("Trying to get m_dozer_dollars before load!", s_state_script);
			return load_dozer_dollars();
		}
		return PlayerDozerDollars;
	}

	/// <summary>
	/// Steps run in this order: reject non-positive costs, load if needed, check the balance,
	/// subtract, save, then raise the spent event. With 7 dollars and a cost of 5, the total
	/// becomes 2 and is written before listeners run; with a cost of 8 nothing changes and only an
	/// error is logged.
	/// </summary>
	public static void spend_dozer_dollars(int cost, DozerDollarSpendType spend_type, string source_name) {
		if (cost <= 0) {
			Debug.LogError("Negative Cost: " + cost.ToString(), s_state_script);
			return;
		}
		if (!s_loaded_dozer_dollars) {
			Debug.LogError("Trying to spend dozer dollars before load!", s_state_script);	// this is like an if not loaded function
			load_dozer_dollars();
		}

		if (has_enough_dozer_dollars(cost)) {
			PlayerDozerDollars -= cost;
			save_dozer_dollars();
			
			if (on_dozer_dollar_spent_event != null) {
				on_dozer_dollar_spent_event(cost, spend_type, source_name);
			}
		}
		else {
			Debug.LogError("Insufficient Dozer Dollars to make purchase! Cost: " + cost.ToString() + ", Current: " + get_dozer_dollars().ToString(), s_state_script);
		}
	}

	public static void add_dozer_dollars(int dollars, DozerDollarEarnType earn_type, string source_name) {
		if (dollars <= 0) {
			Debug.LogError("Trying to add negative dozer dollars: " + dollars.ToString(), s_state_script);
			return;
		}
		if (!s_loaded_dozer_dollars) {
			Debug.LogError("Trying to add dozer dollars before load!", s_state_script);	// this is like an if not loaded function
			load_dozer_dollars();
		}
		
		// The total is saved before listeners hear about it.
		PlayerDozerDollars += dollars;
		save_dozer_dollars();
		
		if (on_dozer_dollar_earned_event != null) {
			on_dozer_dollar_earned_event(dollars, earn_type, source_name);
		}
		
		// A locked feature is unlocked only when a collections manager exists and reports the
		// dozer dollar tier reached; an already unlocked feature is left alone.
		if (DozerDollarsFeatureLocked &&
		    s_collections_manager_script &&
		    s_collections_manager_script.dozer_dollar_tier_reached()) {
			s_collections_manager_script.unlock_dozer_dollars();
		}

		// The sound and popup flag follow every successful add, so s_sound_script must be set by
		// then.
		s_sound_script.play_sfx(Sound.SoundFX.PrizeReceived);
		DozerDollarCollectedPopupActive = true;
	}

	private static int load_dozer_dollars() {
		if (s_loaded_dozer_dollars) {
			Debug.LogError("Trying to load total_dozer_dollars more than once!", s_state_script);
			return PlayerDozerDollars;
		}
		// Falls back to the property's current value, which starts as STARTING_DOZER_DOLLARS, so a
		// player with no saved total begins with 5.
		PlayerDozerDollars = PlayerPrefs.GetInt("total_dozer_dollars", PlayerDozerDollars); // this one was 10
		s_loaded_dozer_dollars = true;
		
		return PlayerDozerDollars;
	}

	private static void save_dozer_dollars() {
		if (!s_loaded_dozer_dollars) {
			Debug.LogError("Trying to save total_dozer_dollars before load!", s_state_script);
			return;
		}
		PlayerPrefs.SetInt("total_dozer_dollars", PlayerDozerDollars);
	}

	/// <summary>
	/// Logs and loads if needed before answering.
	/// </summary>
	public static bool get_spending_quota_complete() {
		if (!s_loaded_player_spending_quota_complete) {
			Debug.LogError("Trying to get s_player_spending_quota_complete without calling load first!", s_state_script);
			load_spending_quota_complete();
		}
		return s_player_spending_quota_complete;
	}

	private static void save_spending_quota_complete() {
		if (!s_loaded_player_spending_quota_complete) {
			Debug.LogError("Trying to save s_player_spending_quota_complete without calling load first!", s_state_script);
			return;
		}
		PlayerPrefs.SetInt("SpendingQuota", (s_player_spending_quota_complete) ? 1 : 0);
	}

	private static void load_spending_quota_complete() {
		if (s_loaded_player_spending_quota_complete) {
			Debug.LogError("Trying to load s_player_spending_quota_complete more than once!", s_state_script);
			return;
		}
		s_player_spending_quota_complete = PlayerPrefs.GetInt("SpendingQuota", 0) == 1;
		s_loaded_player_spending_quota_complete = true;
	}

	public static void set_spending_quota_complete() {
		// Within this class the flag becomes true only here or by loading a saved 1, and it is
		// never set back to false; it is written to SpendingQuota as 1.
		s_player_spending_quota_complete = true;
		save_spending_quota_complete();
	}
	
	public void save_game_state() {
		// The coroutine runs on this instance, so its GameObject must be active.
		StartCoroutine(save_important_data_coroutine());
	}
	
	// These coroutines ensure that the intensive save operations have enough time between them to complete without cutting out their audio periodically
	// When saving occurs on pausing game, the systems cannot collect backlogged coins so this temporary audio cutting is not important.
	private IEnumerator save_important_data_coroutine() {
		yield return new WaitForSeconds(0.01f);
		s_collections_manager_script.save_trinkets();
		
		yield return new WaitForSeconds(0.01f);
		s_spawner_script.save_special_coins_in_game();

		yield return new WaitForSeconds(0.01f);
		s_puzzle_manager_script.save_puzzles_on_field();
		
		yield return new WaitForSeconds(0.01f);
		s_spawner_script.save_extras();
	}
}
