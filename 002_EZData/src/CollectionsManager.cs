/*
 * Runs the prize collections: it spawns prize objects into the play area with tuned physics,
 * tracks them until they are collected or removed, and stores per-item collected counts in
 * PlayerPrefs under keys built from the set and member index. It also drives the scrollable prize
 * screen, handling touch drags, fling momentum and spring-back, and shows the selected prize or
 * collection bonus in an info area. Awake registers the instance in State and subscribes to
 * session, input and menu events. Callers are expected to run awake_collections_manager, then
 * start_collections_manager, and to call load_trinkets_in_game before save_trinkets will write
 * anything. Two parallel lists hold each live prize object and its set/member pair, and they must
 * stay index-aligned. Static EZData properties expose the prize-button particle flag and the
 * unlock popup state for UI binding.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CollectionsManager : MonoBehaviour {
	public static readonly int EXTRA_TIER_UNLOCK_COST = 10;
	/// <summary>
	/// Every prize line has exactly four members. This bounds item indices and splits a flat index
	/// into set and member with i / 4 and i % 4; for example, flat index 9 gives set 2 and member
	/// 1.
	/// </summary>
	private const int COLLECTION_SIZE = 4;
	/// <summary>
	/// These values index A_COLLECTION_SCRIPTS directly, and set_collectable_counts_display_start
	/// assigns each collection its array position as its prize line, so the inspector order must
	/// match this enum. The integer values are also part of the saved PlayerPrefs keys, so
	/// renumbering them would point saved counts at different lines.
	/// </summary>
	public enum PrizeLineIndex {
		Bears 		= 0,
		Dice 		= 1,
		Gems 		= 2,
		Hearts 		= 3,
		Whistles 	= 4,
		Yoyos 		= 5,
		Umbrellas	= 6,
		Sunglasses 	= 7,
		Fish		= 8,
		Puppy		= 9,
		Cars		= 10,
	}
	
	// Used to disable "is never assigned to" warning/error
	#pragma warning disable 0649
	[SerializeField] private Collection[] A_COLLECTION_SCRIPTS;
	
	/// <summary>
	/// Assigned in Awake to this object's own transform. The whole prize screen scrolls by changing
	/// this transform's local y.
	/// </summary>
	private Transform TRANS_COLLECTIONS_MENU;
	#pragma warning restore
	/// <summary>
	/// Incremented by one each time a collectable is tapped and shown in the info area.
	/// </summary>
	private const string PLAYER_PREF_PRIZES_TAPPED_COUNTER = "PrizesTapped";
	/// <summary>
	/// Stores the highest tier unlocked so far, so dozer_dollar_tier_reached still works after a
	/// restart.
	/// </summary>
	private const string MAX_UNLOCKED_TIER_PREF = "max_unlocked_tier";

	/// <summary>
	/// Set when a touch ends with a fling, then decayed every frame by scrolling(). Any new touch
	/// event clears it to zero.
	/// </summary>
	private float m_scrolling_momentum = 0.0f;
	/// <summary>
	/// Upper scroll bound. set_scrolling_max_y overwrites these defaults on Apple devices and on
	/// Android when it finds a matching table entry.
	/// </summary>
	private float[] MAX_Y = new float[] {3.5f, 3.5f};	//Index0:Banner ads, Index1:No banner ads 
	/// <summary>
	/// Lower scroll bound, set only by set_scroll_limits. On platforms that method does not handle,
	/// it keeps its default of zero.
	/// </summary>
	private float MIN_Y;
	public Transform TRANS_SELECTION_BOX;
	public Transform TRANS_SELECTED_LOCK_BOX;
	public Texture2D[] TEXTURE_LOCK_AND_TIERS;		// Indexes 0 - 3 (0 = locked)
	public Texture2D[] TEXTURE_LOCK_AND_TIERS_EXTRA;
	public GameObject PREFAB_FX_NEW_TRINKET_SPARKLE;
	/// <summary>
	/// Sums the absolute vertical movement of the current touch. If the total is still at or below
	/// m_max_delta_y_for_button_press when the touch ends, the release counts as a button press.
	/// </summary>
	private float m_delta_y_position_total_this_touch = 0.0f;
	/// <summary>
	/// Once a drag passes the movement threshold, this stays true until the touch ends, so later
	/// small moves in the same touch keep scrolling.
	/// </summary>
	private bool m_scrolling = false;
	
	public GameObject OBJ_T_SELLING_WILL_LOCK;
	public GameObject OBJ_PRIZE_INFO_AREA;
	public GameObject OBJ_B_SELL;
	public GameObject OBJ_B_UPGRADE;
	public Transform TRANS_SELECTED_SPAWN_POINT;
	public GameObject OBJ_LINE_1_COLLECTION_BONUS;
	public TextMesh TEXT_LINE_2_BONUS_MESSAGE;
	public TextMesh TEXT_LINE_2_BONUS_MESSAGE_OTHER;
	public TextMesh TEXT_LINE_3_TRADE_MESSAGE;

	/// <summary>
	/// Units per second at which the menu slides back toward a bound once momentum has died out.
	/// </summary>
	private float RETURN_SPEED = 2.5f;
	/// <summary>
	/// Raised with the GameplayItem name and the spawn type, but only when the spawned prefab
	/// carries a GameplayItem component.
	/// </summary>
	public static event Action<string, PrizeSpawnType> on_prize_spawned_event;
	/// <summary>
	/// Raised by unlock_dozer_dollars after State is updated.
	/// </summary>
	public static event Action on_dozer_dollars_unlocked_event;

	/// <summary>
	/// Parallel to a_indices_trinkets_in_play_area: every add or remove must touch both lists at
	/// the same index. save_trinkets and trinket_recieved_coroutine pair the two lists by index.
	/// </summary>
	[NonSerialized] public List<GameObject> a_obj_trinkets_in_play_area = new List<GameObject>();
	private List<Vector2> a_indices_trinkets_in_play_area = new List<Vector2>();  // Stores the set(x) and member(y) of the same index trinket in a_obj_trinkets_in_play_area 
	/// <summary>
	/// Counts receive coroutines that are still inside their two-second window. The prize-button
	/// particles switch off only when this count drops to zero.
	/// </summary>
	private int m_prizes_recieved_queue = 0;

	public enum PrizeSpawnType {
		Normal,
		GiantCoinPrizeLineBonus,
		DebugCheat,
		BonusItemPrizeBox
	}
	
	/// <summary>
	/// Starts true, so the first turn_on_tier_badges(true) does nothing. A later false call hides
	/// the badges and records the change.
	/// </summary>
	private bool m_badge_active = true;
	
	/// <summary>
	/// Overwritten by set_sell_info_area_values on Apple and Android, from the per-platform or
	/// per-aspect tables or their defaults.
	/// </summary>
	private float[] PRIZE_INFO_AREA_POS_Y = new float[] {0.0f, -0.12661216f};	//Index0:Banner ads, Index1:No banner ads

	/// <summary>
	/// Clone of the tapped collectable shown in the info area. It is destroyed whenever another
	/// prize or a lock icon is selected.
	/// </summary>
	private GameObject m_object_being_displayed = null;
	private Collection m_collection_script_of_object_being_displayed = null;
	
	/// <summary>
	/// Three-sample history of touch positions. Scroll deltas are measured across two frames, from
	/// m_position_frame_before_last to m_position_this_frame.
	/// </summary>
	private Vector2 m_position_frame_before_last = Vector2.zero;
	private Vector2 m_position_last_frame = Vector2.zero;
	private Vector2 m_position_this_frame = Vector2.zero;
	
	/// <summary>
	/// True while unlocking_display_coroutine runs. It makes both touch handling and Update's
	/// momentum scrolling return early, so the scripted scroll position is not disturbed.
	/// </summary>
	private bool m_unlocking_display;
	public Transform TRANS_TRINKET_SPAWN;
	public RotatingPrizes m_rotating_prizes_script;
	
	/// <summary>
	/// Compared against vertical deltas in the same units as touch_position. Both the scroll-start
	/// test and the button-press test use it.
	/// </summary>
	private float m_max_delta_y_for_button_press = 11.0f;

	/// <summary>
	/// Captured in start_collections_manager so reset_collection_bonus_text can undo the
	/// per-collection offset and scale applied when a lock icon is tapped.
	/// </summary>
	private Vector3 m_original_bonus_text_scale = Vector3.one;
	private float m_original_bonus_text_position_y = 0.0f;

	/// <summary>
	/// World-space box checked when saved prizes are restored. A restored prize whose position
	/// falls outside it on any axis is removed by destroy_if_out_of_bounds.
	/// </summary>
	public const float LOAD_MIN_X = -1.3f;
	public const float LOAD_MAX_X = 1.3f;
	public const float LOAD_MIN_Y = -1.1f;
	public const float LOAD_MAX_Y = 1.5f;
	public const float LOAD_MIN_Z = -4.5f;
	public const float LOAD_MAX_Z = 1.6f;

	/// <summary>
	/// In every aspect and platform table, x holds the value used when banner ads show and y the
	/// value used when they don't. This matches index 0 and index 1 of MAX_Y and
	/// PRIZE_INFO_AREA_POS_Y.
	/// </summary>
	[SerializeField] private AspectSpecificValueVector2[] m_info_area_values_by_aspect;
	[SerializeField] private Vector2 m_info_area_values_by_aspect_default;
	[SerializeField] private PlatformSpecificValueVector2[] m_info_area_values_by_platform;
	[SerializeField] private Vector2 m_info_area_values_by_platform_default;
	[SerializeField] private AspectSpecificValueVector2[] m_scrolling_max_y_by_aspect;
	[SerializeField] private PlatformSpecificValueVector2[] m_scrolling_max_y_by_platform;
	[SerializeField] private Transform m_upgrade_button_transition_start;
	[SerializeField] private GameObject m_popup_window_prize_tier_upgrade;

	public const string PRIZE_GAMEOBJECT_TAG = "Trinket";
	public const string PRIZE_SCREEN_BUTTON_TAG = "PrizeButton";

	/// <summary>
	/// Set only by load_trinkets_in_game. save_trinkets refuses to write until it is true, so a
	/// pause or quit before loading cannot overwrite the stored prize list with an empty one.
	/// </summary>
	private bool m_loaded_saved_trinkets = false;
	private int m_max_unlocked_tier = 0;
	/// <summary>
	/// Set when the Prize screen is entered. Move and end events are then dropped until a new touch
	/// begins, so a touch carried over from the previous screen cannot scroll or press buttons.
	/// </summary>
	private bool m_ignore_previous_input = false;
	
	/// <summary>
	/// Static index of the collection whose lock icon was tapped last. The upgrade button opens the
	/// tier popup for this collection.
	/// </summary>
	private static int s_selected_collection = 0;
	/// <summary>
	/// Each popup or particle value follows the same pattern: a private EZData.Property backing
	/// store, a public accessor for binding, and a plain property that forwards to GetValue and
	/// SetValue.
	/// </summary>
	private static readonly EZData.Property<bool> _privatePrizeButtonParticlesActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> PrizeButtonParticlesActiveProperty { get { return _privatePrizeButtonParticlesActiveProperty; } }
	public static bool PrizeButtonParticlesActive { get { return PrizeButtonParticlesActiveProperty.GetValue(); } set { PrizeButtonParticlesActiveProperty.SetValue(value); } }
	private static readonly EZData.Property<bool> _privateRewardUnlockedPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> RewardUnlockedPopupActiveProperty { get { return _privateRewardUnlockedPopupActiveProperty; } }
	public static bool RewardUnlockedPopupActive { get { return RewardUnlockedPopupActiveProperty.GetValue(); } set { RewardUnlockedPopupActiveProperty.SetValue(value); } }
	private static readonly EZData.Property<string> _privateRewardUnlockedPopupTextProperty = new EZData.Property<string>();
	public static EZData.Property<string> RewardUnlockedPopupTextProperty { get { return _privateRewardUnlockedPopupTextProperty; } }
	public static string RewardUnlockedPopupText { get { return RewardUnlockedPopupTextProperty.GetValue(); } set { RewardUnlockedPopupTextProperty.SetValue(value); } }
	
	private void Awake() {
		// Publishes this instance through State; show_unlock_tiers_popup later checks that this
		// reference is non-null.
		State.s_collections_manager_script = this;

		SessionManager.on_application_pause_event	+= on_application_pause;
		SessionManager.on_application_quit_event	+= on_application_quit;
		InputManager.on_game_object_touched_event	+= on_touched_event;
		Menus.on_before_screen_change_event += on_before_screen_change_event;
		
		// Cached here, because the scrolling code moves this transform every frame.
		TRANS_COLLECTIONS_MENU = transform;
	}
	
	/// <summary>
	/// The Conditional attribute removes every call to this method from builds that do not define
	/// UNITY_EDITOR.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks() {
		if ( A_COLLECTION_SCRIPTS.Length == 0 ) {
			Debug.LogError("A_COLLECTION_SCRIPTS is empty!", this);
		}
		foreach ( Collection collection_script in A_COLLECTION_SCRIPTS ) {
			if ( collection_script == null ) {
				Debug.LogError("A_COLLECTION_SCRIPTS[" + collection_script + "] is null!", this);
			}
		}

		if ( TRANS_COLLECTIONS_MENU == null ) {
			Debug.LogError("TRANS_COLLECTIONS_MENU not hooked up!", this);
		}
		if ( TRANS_SELECTION_BOX == null ) {
			Debug.LogError("TRANS_SELECTION_BOX not hooked up!", this);
		}
		if ( TRANS_SELECTED_LOCK_BOX == null ) {
			Debug.LogError("TRANS_SELECTED_LOCK_BOX not hooked up!", this);
		}

		if ( TEXTURE_LOCK_AND_TIERS.Length == 0 ) {
			Debug.LogError("TEXTURE_LOCK_AND_TIERS is empty!", this);
		}
		if ( TEXTURE_LOCK_AND_TIERS_EXTRA.Length == 0 ) {
			Debug.LogError("TEXTURE_LOCK_AND_TIERS_EXTRA is empty!", this);
		}
		
		foreach ( Texture2D texture_lock_and_tier in TEXTURE_LOCK_AND_TIERS) {
			if ( texture_lock_and_tier == null ) {
				Debug.LogError("TEXTURE_LOCK_AND_TIERS[" + texture_lock_and_tier + "] is null!", this);
			}
		}
		foreach ( Texture2D texture_lock_and_tier_extra in TEXTURE_LOCK_AND_TIERS_EXTRA) {
			if ( texture_lock_and_tier_extra == null ) {
				Debug.LogError("TEXTURE_LOCK_AND_TIERS_EXTRA[" + texture_lock_and_tier_extra + "] is null!", this);
			}
		}
		
		if ( PREFAB_FX_NEW_TRINKET_SPARKLE == null ) {
			Debug.LogError("PREFAB_FX_NEW_TRINKET_SPARKLE not hooked up!", this);
		}
		
		if ( OBJ_T_SELLING_WILL_LOCK == null ) {
			Debug.LogError("OBJ_T_SELLING_WILL_LOCK not hooked up!", this);
		}
		if ( OBJ_PRIZE_INFO_AREA == null ) {
			Debug.LogError("OBJ_PRIZE_INFO_AREA not hooked up!", this);
		}
		if ( OBJ_B_SELL == null ) {
			Debug.LogError("OBJ_B_SELL not hooked up!", this);
		}
		if ( TRANS_SELECTED_SPAWN_POINT == null ) {
			Debug.LogError("TRANS_SELECTED_SPAWN_POINT not hooked up!", this);
		}
		if ( OBJ_LINE_1_COLLECTION_BONUS == null ) {
			Debug.LogError("OBJ_LINE_1_COLLECTION_BONUS not hooked up!", this);
		}
		if ( TEXT_LINE_2_BONUS_MESSAGE == null ) {
			Debug.LogError("TEXT_LINE_2_BONUS_MESSAGE not hooked up!", this);
		}
		if ( TEXT_LINE_2_BONUS_MESSAGE_OTHER == null ) {
			Debug.LogError("TEXT_LINE_2_BONUS_MESSAGE_OTHER not hooked up!", this);
		}
		if ( TEXT_LINE_3_TRADE_MESSAGE == null ) {
			Debug.LogError("TEXT_LINE_3_TRADE_MESSAGE not hooked up!", this);
		}
		
		if ( TRANS_TRINKET_SPAWN == null ) {
			Debug.LogError("TRANS_TRINKET_SPAWN not hooked up!", this);
		}

		if ( OBJ_B_UPGRADE == null ) {
			Debug.LogError("OBJ_B_UPGRADE not hooked up!", this);
		}
		if ( m_rotating_prizes_script == null ) {
			Debug.LogError("m_rotating_prizes_script not hooked up!", this);
		}
		if ( m_upgrade_button_transition_start == null ) {
			Debug.LogError("m_upgrade_button_transition_start not hooked up!", this);
		}
		if ( m_popup_window_prize_tier_upgrade == null ) {
			Debug.LogError("m_popup_window_prize_tier_upgrade not hooked up!", this);
		}
		
		// The array length must equal the number of PrizeLineIndex values, because those values
		// are used directly as array indices throughout.
		if ( A_COLLECTION_SCRIPTS.Length != Enum.GetValues(typeof(PrizeLineIndex)).Length ) {
			Debug.LogError("PrizeLineIndex length != collection scripts!", this);
		}
	}


	/// <summary>
	/// Forwards the awake step to each collection script. Call it before start_collections_manager
	/// so the collections are initialised before counts and tiers are read.
	/// </summary>
	public void awake_collections_manager() {
		for ( int i = 0; i < A_COLLECTION_SCRIPTS.Length; i++ ) {
			A_COLLECTION_SCRIPTS[i].awake_collection();
		}
	}
	
	public void start_collections_manager() {
		// This runs first because it assigns each collection its prize line index. patch_save_data
		// and the collections' own start logic read that index.
		set_collectable_counts_display_start();
		
		//Set render queues
		OBJ_PRIZE_INFO_AREA.renderer.material.renderQueue = 4000;
		// Higher render queues draw later. The info area (4000) is drawn first, the text lines
		// (6000) over it, and the sell button (7000) above everything.
		OBJ_LINE_1_COLLECTION_BONUS.renderer.material.renderQueue = 6000;
		TEXT_LINE_2_BONUS_MESSAGE.renderer.material.renderQueue = 6000;
		TEXT_LINE_2_BONUS_MESSAGE_OTHER.renderer.material.renderQueue = 6000;
		TEXT_LINE_3_TRADE_MESSAGE.renderer.material.renderQueue = 6000;
		OBJ_B_SELL.renderer.material.renderQueue = 7000;
		OBJ_T_SELLING_WILL_LOCK.renderer.material.renderQueue = 6000;
		
		// Runs before the bonus indices are computed, so a patched unlock flag or bonus level is
		// picked up by State.set_all_bonus_indices and the collections' start step.
		patch_save_data();
		
		State.set_all_bonus_indices();
		for ( int i = 0; i < A_COLLECTION_SCRIPTS.Length; i++ ) {
			A_COLLECTION_SCRIPTS[i].start_collection();
		}
		// Must run after start_collection, since it writes BEST_VISIBILITY_POS_Y on the collection
		// scripts.
		setup_platform_specific_values();
		// The bonus text's original position and scale are captured once here, after layout, and
		// restored by reset_collection_bonus_text.
		m_original_bonus_text_position_y = TEXT_LINE_2_BONUS_MESSAGE.transform.localPosition.y;
		m_original_bonus_text_scale = TEXT_LINE_2_BONUS_MESSAGE.transform.localScale;
	}
	
	/// <summary>
	/// The patch applies only on Android when Platforms.isAmazon is false. Every other case gets
	/// cur_version 0 and returns at once. On Android it runs only when sGame reports a new version
	/// and the previous version was exactly 4.5.
	/// </summary>
	private void patch_save_data() {
		float cur_version = (Platforms.platform == Platform.ANDROID && !Platforms.isAmazon) ? 4.5f : 0.0f;
		if ( cur_version <= 0 ) {
			return;
		}
		
		if ( sGame.is_new_version() && sGame.get_previous_version() == cur_version ) {
			patch_bears_cars_index();
		}
	}
	
	/// <summary>
	/// If either the Bears or the Cars line has its tier-unlock pref set to 1, both are set to 1.
	/// The bonus levels of both lines are then recomputed from their stored counts. The keys take
	/// the form "Set" + index + "::TierUnlock", using the index each collection script reports.
	/// </summary>
	private void patch_bears_cars_index() {
		if ( A_COLLECTION_SCRIPTS[(int)PrizeLineIndex.Bears] == null || A_COLLECTION_SCRIPTS[(int)PrizeLineIndex.Cars] == null ) {
			Debug.LogError("patch_bears_PrizeLineIndex.Cars()--->null", this);
			return;
		}
		string bears_tier_unlock_string = "Set" + ((int)A_COLLECTION_SCRIPTS[(int)PrizeLineIndex.Bears].get_prize_line_index()).ToString() + "::TierUnlock";
		string cars_tier_unlock_string = "Set" + ((int)A_COLLECTION_SCRIPTS[(int)PrizeLineIndex.Cars].get_prize_line_index()).ToString() + "::TierUnlock";
		bool bear_unlocked = PlayerPrefs.GetInt(bears_tier_unlock_string, 0) == 1;
		bool cars_unlocked = PlayerPrefs.GetInt(cars_tier_unlock_string, 0) == 1;
		if ( bear_unlocked || cars_unlocked ) {
			PlayerPrefs.SetInt(bears_tier_unlock_string, 1);
			PlayerPrefs.SetInt(cars_tier_unlock_string, 1);
		}
		
		recalculate_bonus_level(PrizeLineIndex.Bears, "bears_cbonus");
		recalculate_bonus_level(PrizeLineIndex.Cars,  "cars_cbonus");
	}
	
	/// <summary>
	/// The bonus level is the smallest count among the line's four members, capped at 9 by its
	/// starting value. For counts 3, 5, 0, 2 it is 0; for counts 12, 10, 11, 15 it is 9. The pref
	/// is written only when the value differs from the one stored.
	/// </summary>
	private void recalculate_bonus_level(PrizeLineIndex prize_line_index, string player_pref_bonus_string) {
		if ( A_COLLECTION_SCRIPTS[(int)prize_line_index] == null ) {
			Debug.LogError("recalculate_bonus_level()--->null", this);
			return;
		}
		int	 bonus_level = 9;  // the lowest bonus
		for ( int i = 0; i < COLLECTION_SIZE; i++ ) {
			string player_pref_string = "collectable" + ((int)prize_line_index).ToString() + i.ToString();
			int collectable_count = PlayerPrefs.GetInt(player_pref_string, 0);
			if( collectable_count < bonus_level ) {
				bonus_level = collectable_count;
			}
		}
		if ( bonus_level != PlayerPrefs.GetInt(player_pref_bonus_string, 0) ) {
			PlayerPrefs.SetInt(player_pref_bonus_string, bonus_level);
		}
	}
	
	private void setup_platform_specific_values() {
		// Order matters here. set_best_y_location_for_collections reads MIN_Y and
		// get_scrolling_max_y(), so both scroll-limit setters must run before it.
		set_scroll_limits();
		set_scrolling_max_y();
		set_best_y_location_for_collections();
		set_sell_info_area_values();
	}


	private float get_scrolling_max_y() {
		// Index 0 when internal banner ads should show, index 1 otherwise.
		return MAX_Y[AdSystem.should_show_internal_banner_ads() ? 0 : 1];
	}
	
	/// <summary>
	/// iPhone and iPad look up their value by platform, and Android looks it up by aspect ratio.
	/// When nothing matches, a warning is logged and MAX_Y keeps its current values. Other
	/// platforms are left unchanged.
	/// </summary>
	private void set_scrolling_max_y() {
		if ( Platforms.platform == Platform.APPLE_IPHONE || Platforms.platform == Platform.APPLE_IPAD ) {
			for ( int i = 0; i < m_scrolling_max_y_by_platform.Length; i++ ) {
				if ( m_scrolling_max_y_by_platform[i].m_Platform == Platforms.platform ) {
					MAX_Y[0] = m_scrolling_max_y_by_platform[i].m_value.x;
					MAX_Y[1] = m_scrolling_max_y_by_platform[i].m_value.y;
					return;
				}
			}
			Debug.LogWarning("set_scrolling_max_y(): Could not find matching platform", this);
		}
		else if ( Platforms.platform == Platform.ANDROID ) {
			for ( int i = 0; i < m_scrolling_max_y_by_aspect.Length; i++ ) {
				if ( m_scrolling_max_y_by_aspect[i].m_aspect_ratio == AspectRatios.aspect_ratio ) {
					MAX_Y[0] = m_scrolling_max_y_by_aspect[i].m_value.x;
					MAX_Y[1] = m_scrolling_max_y_by_aspect[i].m_value.y;
					return;
				}
			}
			Debug.LogWarning("set_scrolling_max_y(): Could not find matching platform", this);
		}
	}
	
	/// <summary>
	/// Same lookup scheme as set_scrolling_max_y, but a missing match falls back to the inspector
	/// default values silently rather than logging.
	/// </summary>
	private void set_sell_info_area_values() {
		if ( Platforms.platform == Platform.APPLE_IPHONE || Platforms.platform == Platform.APPLE_IPAD ) {				
			for ( int i = 0; i < m_info_area_values_by_platform.Length; i++ ) {
				if ( m_info_area_values_by_platform[i].m_Platform == Platforms.platform ) {
					PRIZE_INFO_AREA_POS_Y[0] = m_info_area_values_by_platform[i].m_value.x;
					PRIZE_INFO_AREA_POS_Y[1] = m_info_area_values_by_platform[i].m_value.y;
					return;
				}
			}
			
			PRIZE_INFO_AREA_POS_Y[0] = m_info_area_values_by_platform_default.x;
			PRIZE_INFO_AREA_POS_Y[1] = m_info_area_values_by_platform_default.y;
			return;
		}
		else if ( Platforms.platform == Platform.ANDROID ) {
			for ( int i = 0; i < m_info_area_values_by_aspect.Length; i++ ) {
				if ( m_info_area_values_by_aspect[i].m_aspect_ratio == AspectRatios.aspect_ratio ) {
					PRIZE_INFO_AREA_POS_Y[0] = m_info_area_values_by_aspect[i].m_value.x;
					PRIZE_INFO_AREA_POS_Y[1] = m_info_area_values_by_aspect[i].m_value.y;
					return;
				}
			}
			
			PRIZE_INFO_AREA_POS_Y[0] = m_info_area_values_by_aspect_default.x;
			PRIZE_INFO_AREA_POS_Y[1] = m_info_area_values_by_aspect_default.y;
			return;
		}
	}

	/// <summary>
	/// Android starts from a base value that the listed aspect ratios override. Aspect ratios not
	/// listed keep the base value, and platforms not handled here leave MIN_Y untouched.
	/// </summary>
	private void set_scroll_limits() {
		if ( Platforms.platform == Platform.APPLE_IPHONE ) {
			MIN_Y = -0.7522419f;
		}
		else if ( Platforms.platform == Platform.APPLE_IPAD ) {
			MIN_Y = -0.7522419f;
		}
		else if ( Platforms.platform == Platform.ANDROID ) {
			MIN_Y = -0.7280747f;
			
			switch(AspectRatios.aspect_ratio) {
				case MPTKAspectRatio.AR_960_540: //Banner ads, aspect ratio 16:9
					MIN_Y = -0.7866383f;
					break;
				
				case MPTKAspectRatio.AR_800_480: //Banner ads, aspect ratio 5:3					
					MIN_Y = -0.5600000000f;
					break;

				case MPTKAspectRatio.AR_916_515:
					MIN_Y = -0.6272846f;
					break;

				case MPTKAspectRatio.AR_1024_600:
					MIN_Y = -0.6573536f;
					break;

				case MPTKAspectRatio.AR_1016_571:
					MIN_Y = -0.7107061f;
					break;

				case MPTKAspectRatio.AR_1232_800:
				case MPTKAspectRatio.AR_320_240:
				case MPTKAspectRatio.AR_2560_1856:
				case MPTKAspectRatio.AR_2800_1856:
					MIN_Y = -0.7532578f;
					break;
			}
		}
	}
	
	/// <summary>
	/// On Android every line gets mass 1 and drag 4. Only the angular drag varies: 0.05 for
	/// Sunglasses, Fish and Puppy, and 0.1 for the rest.
	/// </summary>
	private static void set_rigid_body_properties_android(PrizeLineIndex prize_line_index, Rigidbody rb) {
		switch ( prize_line_index ) {
			case PrizeLineIndex.Bears:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
	
			case PrizeLineIndex.Dice:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
	
			case PrizeLineIndex.Gems:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Hearts:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Whistles:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Yoyos:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Umbrellas:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Sunglasses:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.05f;
				break;
				
			case PrizeLineIndex.Fish:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.05f;
				break;
				
			case PrizeLineIndex.Puppy:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.05f;
				break;
				
			case PrizeLineIndex.Cars:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
		}
	}
	
	/// <summary>
	/// The iPad settings match Android except that Puppy is lighter, at mass 0.8, and Cars has
	/// angular drag 0.05.
	/// </summary>
	private static void set_rigid_body_properties_ipad(PrizeLineIndex prize_line_index, Rigidbody rb) {
		switch ( prize_line_index ) {
			case PrizeLineIndex.Bears:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
	
			case PrizeLineIndex.Dice:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
	
			case PrizeLineIndex.Gems:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Hearts:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Whistles:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Yoyos:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Umbrellas:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.1f;
				break;
				
			case PrizeLineIndex.Sunglasses:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.05f;
				break;
				
			case PrizeLineIndex.Fish:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.05f;
				break;
				
			case PrizeLineIndex.Puppy:
				rb.mass = 0.8f;
				rb.drag = 4f;
				rb.angularDrag = 0.05f;
				break;
				
			case PrizeLineIndex.Cars:
				rb.mass = 1.00f;
				rb.drag = 4f;
				rb.angularDrag = 0.05f;
				break;
		}
	}
	
	/// <summary>
	/// Only Android and iPad are tuned here. On iPhone and any other platform the prefab's own
	/// Rigidbody values stay in place.
	/// </summary>
	private void set_rigid_body_properties(PrizeLineIndex prize_line_index, Rigidbody rb) {
		if ( Platforms.platform == Platform.ANDROID ) {
			set_rigid_body_properties_android(prize_line_index, rb);
		}
		else if ( Platforms.platform == Platform.APPLE_IPAD ) {
			set_rigid_body_properties_ipad(prize_line_index, rb);
		}
	}
	
	private void turn_on_tier_badges(bool flag) {
		// Returns early when nothing would change, so repeated screen changes do not touch every
		// collection. Null entries in the array are skipped.
		if ( m_badge_active == flag ) {
			return;
		}
		
		m_badge_active = flag;
		for ( int i = 0; i < A_COLLECTION_SCRIPTS.Length; i++ ) {
			if( A_COLLECTION_SCRIPTS[i] ) {
				A_COLLECTION_SCRIPTS[i].show_tier_badges(flag);
			}
		}
	}
	
	// Returns the new prize object
	private GameObject spawn_trinket(PrizeSpawnType spawn_type, PrizeLineIndex prize_line_index, int item_index) {
		// Only item_index is range-checked. prize_line_index is used to index A_COLLECTION_SCRIPTS
		// without a check.
		if ( item_index >= COLLECTION_SIZE || item_index < 0) {
			Debug.LogError("Invalid argument: item_index passed into function CollectionsManager:spawn_trinket()", this);
			return null;
		}
		
		float spawn_distance = 0;
		// Giant-coin bonus prizes start farther up and back from the spawn point. If the
		// multiplier entry were 5, spawn_distance would be 0.4: y rises by 0.4 and z drops by 0.3.
		if ( spawn_type == PrizeSpawnType.GiantCoinPrizeLineBonus ) {
			spawn_distance = State.GIANT_COIN_PRIZE_SPAWN_DISTANCE_MULTIPLIER[State.s_giant_coin_prize_bonus_index] * 0.08f;
		}
		
		GameObject prefab = A_COLLECTION_SCRIPTS[(int)prize_line_index].A_TRINKET_PREFABS[item_index];
		GameObject obj_trinket = (GameObject)Instantiate(prefab, TRANS_TRINKET_SPAWN.position, TRANS_TRINKET_SPAWN.rotation);

		Rigidbody rigid_body = obj_trinket.rigidbody;
		set_rigid_body_properties(prize_line_index, rigid_body);
		// Mass and drag are read after the platform tuning, so the coroutine later restores the
		// tuned values. Until then the prize enters very light and nearly drag-free, moving at a
		// fixed z velocity of -1.15.
		float original_mass = rigid_body.mass;
		float original_drag = rigid_body.drag;

		rigid_body.mass = 0.05f;
		rigid_body.drag = 0.05f;
		Vector3 velocity = rigid_body.velocity;
		velocity.z = -1.15f;
		rigid_body.velocity = velocity;

		Transform trans_trinket = obj_trinket.transform;
		Vector3 position = trans_trinket.position;
		position.z = position.z - 0.750f * spawn_distance;
		position.y = position.y + spawn_distance;		
		// x is replaced rather than offset, so prizes land anywhere from -0.3 to 0.3 whatever the
		// spawn point's own x.
		position.x = UnityEngine.Random.Range(-0.3f, 0.3f);
		trans_trinket.position = position;
		//random entry angle
		int random_angle = UnityEngine.Random.Range(0, 360);
		if(prize_line_index == CollectionsManager.PrizeLineIndex.Puppy) {
			// Puppy entry angle always 0, and from 0 to 180
			int rand = 270 + UnityEngine.Random.Range(0, 180);
			// The yaw runs from 270 to 449 degrees, which Unity treats the same as 270–360 and
			// 0–89. The pitch is fixed at 270.
			trans_trinket.eulerAngles = new Vector3(270.0f, (float)rand, 0.0f);
		}
		else if(prize_line_index == CollectionsManager.PrizeLineIndex.Cars) {
			// Cars entry angle always 0, and from 0 to 180
			int rand = 270 + UnityEngine.Random.Range(0, 180);
			trans_trinket.eulerAngles = new Vector3(0.0f, (float)rand, 0.0f);
		}
		else {
			// rest of the prizes
			random_angle = UnityEngine.Random.Range(0, 360);
			// The same random value is used on all three axes.
			trans_trinket.eulerAngles = new Vector3( random_angle,  random_angle,  random_angle);
		}
		// Both lists are appended together. The set and member indices are stored as floats in a
		// Vector2 and cast back to int wherever they are read.
		a_obj_trinkets_in_play_area.Add(obj_trinket);
		a_indices_trinkets_in_play_area.Add( new Vector2((int)prize_line_index, item_index));
		State.s_sound_script.play_sfx(Sound.SoundFX.NewPrizeAppears);
		
		GameObject obj_sparkle_instance = (GameObject)Instantiate(PREFAB_FX_NEW_TRINKET_SPARKLE, trans_trinket.position, trans_trinket.rotation);
		// Parented to the prize so the sparkle follows it and is destroyed along with it.
		obj_sparkle_instance.transform.parent = trans_trinket;

		State.s_pan_player_script.spawned_first_prize();
		
		// After State's GameSpeed delay, the coroutine replaces the light entry physics with the
		// tuned values plus a per-bonus increase.
		adjust_trinket_properties(obj_trinket, obj_sparkle_instance, original_mass, original_drag);

		GameplayItem game_item = obj_trinket.GetComponent<GameplayItem>();
		if ( game_item != null && on_prize_spawned_event != null ) {
			on_prize_spawned_event(game_item.get_name(), spawn_type);
		}
		
		return obj_trinket;
	}
	
	private void adjust_trinket_properties(GameObject new_trinket, GameObject new_sparkle, float original_mass, float original_drag) {
		StartCoroutine(adjust_trinket_properties_coroutine(new_trinket, new_sparkle, original_mass, original_drag));
	}
	
	/// <summary>
	/// After waiting, the Unity bool check skips a prize that was destroyed in the meantime. Mass
	/// becomes the original plus 0.1 for each initial bonus unlocked. Drag gets 0.3 per bonus on
	/// iPad and 0.5 on Android or iPhone. For example, mass 1 and drag 4 with two bonuses on
	/// Android become 1.2 and 5.0. On any other platform drag stays at the 0.05 entry value.
	/// </summary>
	private IEnumerator adjust_trinket_properties_coroutine(GameObject new_trinket, GameObject new_sparkle, float original_mass, float original_drag) {
		yield return new WaitForSeconds( State.s_state_script.GameSpeed );
		if( (bool)new_trinket ){
			/*
			 * Slow the trinkets faster if GAME_SPEED is ramping up
			 */
			Rigidbody new_trinket_rigid_body = new_trinket.rigidbody; 
			new_trinket_rigid_body.mass = original_mass + State.s_initial_bonuses_unlocked * 0.1f;
			if ( Platforms.platform == Platform.APPLE_IPAD ) {
				new_trinket_rigid_body.drag = original_drag + State.s_initial_bonuses_unlocked * 0.3f;
			}
			else if ( Platforms.platform == Platform.ANDROID || Platforms.platform == Platform.APPLE_IPHONE ) {
				new_trinket_rigid_body.drag = original_drag + State.s_initial_bonuses_unlocked * 0.5f;
			}
			
			/*
			 * Turn off the rest of the sparkle's particle effects.
			 */
			if ( new_sparkle != null ) {
				// Stopping emission ends new particles, and those already emitted fade out on
				// their own.
				new_sparkle.particleEmitter.emit = false;
			}
		}
	}
	
	/// <summary>
	/// Works like spawn_trinket with a random line and member, but the prefab is instantiated at
	/// its own stored pose. It gets no entry velocity, sound or sparkle, and is reported as
	/// BonusItemPrizeBox, so the caller positions the returned object.
	/// </summary>
	public GameObject spawn_random_prize_from_box() {
		int random_line_index = UnityEngine.Random.Range(0, A_COLLECTION_SCRIPTS.Length);
		int random_item_index = UnityEngine.Random.Range(0, COLLECTION_SIZE);

		if ( (random_item_index >= COLLECTION_SIZE) || (random_item_index < 0)) {
			Debug.LogError("random_item_index is out of range", this);
			return null;
		}
		
		GameObject prefab = A_COLLECTION_SCRIPTS[random_line_index].A_TRINKET_PREFABS[random_item_index];
		GameObject obj_trinket = (GameObject)Instantiate(prefab);

		Rigidbody rigid_body = obj_trinket.rigidbody;
		// The random int is cast straight to PrizeLineIndex, which relies on array order matching
		// the enum.
		set_rigid_body_properties((PrizeLineIndex)random_line_index, rigid_body);
		
		float original_mass = rigid_body.mass;
		float original_drag = rigid_body.drag;
		
		rigid_body.mass = 0.05f;
		rigid_body.drag = 0.05f;
		
		Transform trans_trinket = obj_trinket.transform;
		//random entry angle
		int random_angle = UnityEngine.Random.Range(0, 360);
		if(random_line_index == (int)PrizeLineIndex.Puppy) {
			// Puppy entry angle always 0, and from 0 to 180
			int rand = 270 + UnityEngine.Random.Range(0, 180);
			trans_trinket.eulerAngles = new Vector3(270.0f, (float)rand, 0.0f);
		}
		else if(random_line_index == (int)PrizeLineIndex.Cars) {
			// Cars entry angle always 0, and from 0 to 180
			int rand = 270 + UnityEngine.Random.Range(0, 180);
			trans_trinket.eulerAngles = new Vector3(0.0f, (float)rand, 0.0f);
		}
		else {
			// rest of the prizes
			random_angle = UnityEngine.Random.Range(0, 360);
			trans_trinket.eulerAngles = new Vector3( random_angle,  random_angle,  random_angle);
		}
		a_obj_trinkets_in_play_area.Add(obj_trinket);
		a_indices_trinkets_in_play_area.Add( new Vector2(random_line_index, random_item_index));
		State.s_pan_player_script.spawned_first_prize();

		adjust_trinket_properties(obj_trinket, null, original_mass, original_drag);
		
		GameplayItem game_item = obj_trinket.GetComponent<GameplayItem>();
		if ( game_item != null && on_prize_spawned_event != null ) {
			on_prize_spawned_event(game_item.get_name(), PrizeSpawnType.BonusItemPrizeBox);
		}
		
		return obj_trinket;
	}
	
	/// <summary>
	/// Gives the puzzle manager first chance to claim the spawn, except for giant-coin bonus
	/// spawns, which always yield a prize. When a puzzle piece is chosen this returns null, so
	/// callers must handle a null result.
	/// </summary>
	public GameObject spawn_random_prize(PrizeSpawnType spawn_type = PrizeSpawnType.Normal) {
		bool spawn_puzzle_piece = false;
		
		if ( spawn_type != PrizeSpawnType.GiantCoinPrizeLineBonus && State.s_puzzle_manager_script.can_spawn_puzzle_piece() ) {
			spawn_puzzle_piece = State.s_puzzle_manager_script.increment_puzzle_counter();
		}

		if ( !spawn_puzzle_piece ) {
			// Spawn a prize
			int random_line_index = UnityEngine.Random.Range(0, A_COLLECTION_SCRIPTS.Length);
			int random_item_index = UnityEngine.Random.Range(0, COLLECTION_SIZE);
			
			//force car spawng for one time
			if(PlayerPrefs.GetInt("spanwed_car", 0) == 0) {
				random_line_index = (int)CollectionsManager.PrizeLineIndex.Cars;
				PlayerPrefs.SetInt("spanwed_car", 1);
			}
			
			// When the related bonus is active, a Whistles or Fish result is rerolled half the
			// time over all lines. With 11 lines, Whistles drops from 1/11 to 1/11 × (1/2 + 1/22)
			// = 6/121, about 5%. A reroll result is not checked again.
			if ( ((int)PrizeLineIndex.Whistles == random_line_index) && (State.s_save_from_sides_bonus_index > 0) && (UnityEngine.Random.Range(0, 2) == 1) ) {
				// Spawn something other than a whistle
				random_line_index = UnityEngine.Random.Range(0, A_COLLECTION_SCRIPTS.Length);
			} 
			else if ( ((int)PrizeLineIndex.Fish == random_line_index) && (State.s_giant_coin_prize_bonus_index > 0) && (UnityEngine.Random.Range(0, 2) == 1) ) {
				// Spawn something other than a fish
				random_line_index = UnityEngine.Random.Range(0, A_COLLECTION_SCRIPTS.Length);
			}
			return spawn_trinket(spawn_type, (PrizeLineIndex) random_line_index, random_item_index);
		}
		else {
			// Spawn an event
			return null;
		}
	}


	public void close_collections_menu() {
		// Disabling the component stops Update, which halts momentum scrolling and spring-back.
		if ( enabled ) {
			enabled = false;
		}
	}
	
	
	public void unlocking_display(PrizeLineIndex prize_line_index, int tier) {
		// The highest tier is recorded and saved before the animation starts, so it persists even
		// if the coroutine is cut short.
		m_max_unlocked_tier = Mathf.Max(m_max_unlocked_tier, tier);
		PlayerPrefs.SetInt(MAX_UNLOCKED_TIER_PREF, m_max_unlocked_tier);
		
		StartCoroutine(unlocking_display_coroutine(prize_line_index, tier));
	}
	
	/// <summary>
	/// Scripted unlock sequence. It prepares the ad hooks, refreshes the counts, switches to the
	/// Prize screen and scrolls to the collection's best position, then shows the popup, plays a
	/// sound and swaps the tier icon. The waits are longer on iPhone, about 6.68 s in total against
	/// 1.7 s elsewhere. m_unlocking_display blocks touches and momentum for the whole run.
	/// </summary>
	private IEnumerator unlocking_display_coroutine(PrizeLineIndex prize_line_index, int tier) {
		if ( State.s_ad_system_script ) {
			State.s_ad_system_script.show_interstitial_on_back_button_press();
			State.s_ad_system_script.set_valnero_placement_id(AppIDs.ValneRoInterstitialContentID01);
		}
		
		if ( Platforms.platform == Platform.APPLE_IPHONE ) {
			yield return new WaitForSeconds(1.75f);
		} else {
			yield return new WaitForSeconds(0.45f);
		}
		
		Collection collection_script = A_COLLECTION_SCRIPTS[(int)prize_line_index];
		set_collectable_counts_display();
		Menus.set_screen(ScreenType.Prize, true);

		// Scroll the prizes into view so the player can see 
		TransformUtil.set_y_pos(TRANS_COLLECTIONS_MENU, collection_script.BEST_VISIBILITY_POS_Y);
		
		// Get our popup text ready now and display it a short time after the index locks
		m_unlocking_display = true;
		// Re-enables Update, which close_collections_menu may have turned off. Update then returns
		// early until m_unlocking_display is cleared.
		enabled = true;
		
		if ( Platforms.platform == Platform.APPLE_IPHONE ) {
			yield return new WaitForSeconds(1.25f);
		}
		else {
			yield return new WaitForSeconds(0.35f);
		}
		
		RewardUnlockedPopupActive = true;
		// For example, tier 2 of a line whose get_tier_limit returns 3 produces "Tier 2 of 3
		// unlocked!".
		RewardUnlockedPopupText   = "Tier " + tier + " of " + collection_script.get_tier_limit() + " unlocked!";

		if ( Platforms.platform == Platform.APPLE_IPHONE ) {
			yield return new WaitForSeconds(1.13f);
		}
		else {
			yield return new WaitForSeconds(0.25f);
		}
		
		State.s_sound_script.play_sfx(Sound.SoundFX.CollectionUnlocked);

		if ( Platforms.platform == Platform.APPLE_IPHONE ) {
			yield return new WaitForSeconds(2.15f);
		}
		else {
			yield return new WaitForSeconds(0.25f);
		}
		// The icon is swapped only after the popup and sound have played. The final 0.4 s wait
		// then holds input off while the change is visible.
		collection_script.switch_tier_icon(tier);
		
		yield return new WaitForSeconds(0.4f);
		m_unlocking_display = false;
	}
	
	public void trinket_recieved(GameObject trinket) {
		StartCoroutine(trinket_recieved_coroutine(trinket));
	}
	
	/// <summary>
	/// Finds the prize in the live list, credits its stored set and member, and removes it from
	/// both lists before destroying it. The particle flag then stays on for two seconds.
	/// Overlapping receipts extend it through the counter: with prizes at 0 s and 1 s the count
	/// goes 1, 2, 1, 0, and the particles turn off at 3 s.
	/// </summary>
	private IEnumerator trinket_recieved_coroutine(GameObject trinket) {
		for ( int i = 0; i < a_obj_trinkets_in_play_area.Count; i++ ) {
			if ( trinket == a_obj_trinkets_in_play_area[i]) {
				Vector2 trinket_values = a_indices_trinkets_in_play_area[i];
				int set_value 	= (int)trinket_values.x;	// x - Collection set
				int member_value = (int)trinket_values.y;	// y - Item within collection set
				add_to_collection(set_value, member_value);
				a_obj_trinkets_in_play_area.RemoveAt(i);
				a_indices_trinkets_in_play_area.RemoveAt(i);
				Destroy(trinket);
			}
		}
		
		// The counter rises even when the object was not in the list, so a stray call still lights
		// the particles for two seconds.
		m_prizes_recieved_queue = m_prizes_recieved_queue + 1;
		
		PrizeButtonParticlesActive = true;
		
		yield return new WaitForSeconds(2f);
		
		m_prizes_recieved_queue = m_prizes_recieved_queue - 1;
		
		if ( m_prizes_recieved_queue <= 0 ) {
			PrizeButtonParticlesActive = false;
		}
		yield break;
	}
	
	/// <summary>
	/// Removes and destroys the prize without crediting any collection. destroy_if_out_of_bounds
	/// also calls this.
	/// </summary>
	public void remove_trinket_from_play(GameObject trinket) {
		for ( int i = 0; i < a_obj_trinkets_in_play_area.Count; i++ ) {
			if ( trinket == a_obj_trinkets_in_play_area[i]) {
				a_obj_trinkets_in_play_area.RemoveAt(i);
				a_indices_trinkets_in_play_area.RemoveAt(i);
				Destroy(trinket);
			}
		}
	}
	
	private void add_to_collection(int set_value, int member_value) {
		// Add to the collection
		string player_pref_string = "collectable" + set_value.ToString() + member_value.ToString();
		int collectable_count = PlayerPrefs.GetInt(player_pref_string, 0);
		PlayerPrefs.SetInt(player_pref_string, collectable_count + 1);
		
		// Update tier status
		Collection collection_script = A_COLLECTION_SCRIPTS[set_value];
		// Lets the collection re-evaluate its tier after every single increment.
		collection_script.update_tier_status();
	}
	
	/// <summary>
	/// Decrements the same key that add_to_collection increments. It does not call
	/// update_tier_status.
	/// </summary>
	private void remove_from_collection(int set_value, int member_value) {
		string player_pref_string = "collectable" + set_value.ToString() + member_value.ToString();
		int collectable_count = PlayerPrefs.GetInt(player_pref_string, 0);
		PlayerPrefs.SetInt(player_pref_string, collectable_count - 1);
	}
	
	/// <summary>
	/// Walks every collectable by flat index and writes its "x&lt;count&gt;" label. It also calls
	/// attach_lock_icon, set_prize_line_index and get_tier on the owning collection, so each of
	/// those runs four times per collection. The prize line index assigned is the array position.
	/// </summary>
	private void set_collectable_counts_display_start() {
		int total_collectables = A_COLLECTION_SCRIPTS.Length * COLLECTION_SIZE;
		for ( int i = 0; i < total_collectables; i++ ) {
			string player_pref_string = "collectable" + (i / COLLECTION_SIZE).ToString() + (i % COLLECTION_SIZE).ToString();
			int collectable_count = PlayerPrefs.GetInt(player_pref_string, 0);
			
			int collection_script_index = i / COLLECTION_SIZE;
			Collection collection_script = A_COLLECTION_SCRIPTS[collection_script_index];
			
			collection_script.attach_lock_icon();
			
			collection_script.set_prize_line_index( (CollectionsManager.PrizeLineIndex)collection_script_index );
			collection_script.A_COLLECTABLES_TEXT[i % COLLECTION_SIZE].text = "x" + collectable_count;
			
			collection_script.get_tier();
		}
	}
	
	/// <summary>
	/// Label-only refresh, using the same key scheme as set_collectable_counts_display_start.
	/// </summary>
	public void set_collectable_counts_display() {
		int total_collectables = A_COLLECTION_SCRIPTS.Length * COLLECTION_SIZE;
		for ( int i = 0; i < total_collectables; i++ ) {
			string player_pref_string = "collectable" + (i / COLLECTION_SIZE).ToString() + (i % COLLECTION_SIZE).ToString();
			int collectable_count = PlayerPrefs.GetInt(player_pref_string, 0);
			A_COLLECTION_SCRIPTS[ i / COLLECTION_SIZE ].A_COLLECTABLES_TEXT[i % COLLECTION_SIZE].text = "x" + collectable_count;
		}
	}

	private float get_sell_info_area_pos_y(bool is_banner_showing) {
		// Index 0 when the banner shows, matching how the tables were filled.
		return PRIZE_INFO_AREA_POS_Y[is_banner_showing ? 0 : 1];
	}
	
	private void set_sell_info_area_pos() {
		TransformUtil.set_y_pos(OBJ_PRIZE_INFO_AREA.transform, get_sell_info_area_pos_y(AdSystem.should_show_internal_banner_ads(ScreenType.Prize)));
	}
	
	/// <summary>
	/// Replaces any previously shown prize with a fresh clone of the tapped collectable. The clone
	/// is placed at the selected spawn point, stripped of its Rigidbody so it does not fall, then
	/// posed and scaled for the info area.
	/// </summary>
	private void clicked_on_trinket(GameObject touched_object) {
		// Display the prize we clicked on
		if ( OBJ_B_UPGRADE != null ) {
			OBJ_B_UPGRADE.SetActive(false);
		}
		
		set_sell_info_area_pos();
		
		if ( m_object_being_displayed != null ) {
			m_collection_script_of_object_being_displayed.unclick_collectable();
			Destroy(m_object_being_displayed);
		}
		
		m_collection_script_of_object_being_displayed = touched_object.transform.parent.GetComponent<Collection>();
		GameObject old_collectable = m_collection_script_of_object_being_displayed.clicked_collectable(touched_object);
		
		GameObject collectable = (GameObject)Instantiate(old_collectable, TRANS_SELECTED_SPAWN_POINT.position, TRANS_SELECTED_SPAWN_POINT.rotation);
		Destroy(collectable.rigidbody);
		
		// The clone would otherwise keep the PrizeButton tag, and button_up would treat a tap on
		// the displayed copy as another collectable tap.
		collectable.tag = "Untagged";
		
		Transform collectable_transform = collectable.transform;

		// Set custom positions, scales, and angles for the prizes
		Transform collectable_yoyo_transform 	= collectable_transform.Find("YoYo");
		Transform collectable_umbrella_transform = collectable_transform.Find("Umbrella");
		if (collectable_yoyo_transform != null ) {
			collectable_yoyo_transform.renderer.material.renderQueue 	= 10000;
			collectable_transform.localScale 	*= 1.1f;
		}
		else if (collectable_umbrella_transform != null) {
			// Increase queue because shader umbrella doesn't write z buffer
			collectable_umbrella_transform.renderer.material.renderQueue = 10000;
			// Adjust rotation
			collectable_transform.eulerAngles = new Vector3(0, 45, -90);
		}
		else {
			collectable.renderer.material.renderQueue = 10000;
		}
		
		// Per-line pose and size. Dice, Yoyos and Umbrellas have no case and keep whatever the
		// previous steps set.
		switch(m_collection_script_of_object_being_displayed.get_prize_line_index()) {
			case CollectionsManager.PrizeLineIndex.Bears:
				collectable_transform.eulerAngles = new Vector3(-45.0f, 0.0f, 0.0f);
				collectable_transform.localScale = collectable_transform.localScale * 0.95f;
				break;
				
			case CollectionsManager.PrizeLineIndex.Sunglasses:
				collectable_transform.eulerAngles = new Vector3(315, 180, 0);
				break;
			
			case CollectionsManager.PrizeLineIndex.Hearts:
				collectable_transform.eulerAngles = Vector3.zero;
				collectable_transform.localScale = collectable_transform.localScale * 1.25f;
				break;

			case CollectionsManager.PrizeLineIndex.Gems:
				collectable_transform.eulerAngles = new Vector3(180, 0, 0);
				break;
				
			case CollectionsManager.PrizeLineIndex.Whistles:
				// in prize screen this is the horizontal angle (aka tilted see angle)
				collectable_transform.eulerAngles = new Vector3(320.0f, 145.0f, 306.0f);
				break;
				
			case CollectionsManager.PrizeLineIndex.Puppy:
				Vector3 position = collectable_transform.position;
				position[1] += 0.05f;
				collectable_transform.position = position;
				collectable_transform.localEulerAngles = collectable_transform.localEulerAngles + new Vector3(280.0f, 0.0f, 160.0f);
				collectable_transform.localScale = collectable_transform.localScale * 0.9f;
				break;
				
			case CollectionsManager.PrizeLineIndex.Cars:
				collectable_transform.eulerAngles = new Vector3(45.0f, 0.0f, 0.0f);
				collectable_transform.localScale = collectable_transform.localScale * 0.95f;
				break;

			case CollectionsManager.PrizeLineIndex.Fish:
				collectable_transform.localScale = collectable_transform.localScale * 0.75f;
				collectable_transform.eulerAngles = new Vector3(305.507f, 0.0f, 90.0f);
				break;
		}
		
		// Scales multiply together. Hearts end at 1.25 × 0.30 = 0.375 of the prefab scale on iPad.
		// On Android at AR_960_540 they end at 1.25 × 0.26 × 0.88 = 0.286.
		if ( Platforms.platform == Platform.APPLE_IPAD ) {
			collectable_transform.localScale = collectable_transform.localScale * 0.30f;
		}
		else {
			collectable_transform.localScale = collectable_transform.localScale * 0.26f;
			
			// On non-iPad devices without a banner, the prize is nudged 0.02 along z.
			if ( !AdSystem.should_show_internal_banner_ads() ) {
				TransformUtil.translate_z(collectable_transform, 0.02f );
			}
		}
		
		switch (AspectRatios.aspect_ratio) {
			case MPTKAspectRatio.AR_960_540:
				collectable_transform.localScale = collectable_transform.localScale * 0.88f;
				break;
				
			case MPTKAspectRatio.AR_800_480:
				collectable_transform.localScale = collectable_transform.localScale * 1.10f;
				TransformUtil.translate_z(collectable_transform, -0.05f);
				break;
				
			case MPTKAspectRatio.AR_1016_571:
				collectable_transform.localScale = collectable_transform.localScale * 0.88f;
				break;
		}
	
		m_object_being_displayed = collectable;
		// Parenting to this object's parent, not to the scrolling menu, keeps the displayed prize
		// still while the list scrolls.
		collectable_transform.parent = base.transform.parent;
		
		Utility.increment_pref(PLAYER_PREF_PRIZES_TAPPED_COUNTER, 1);
	}
	
	/// <summary>
	/// Handles a completed tap. Checks run in order: collectable tag, upgrade button, sell button,
	/// then any lock icon, and only the first match acts.
	/// </summary>
	private void button_up(GameObject touched_object) {
		if (touched_object == null) {
			return;
		}
		if(touched_object.tag == PRIZE_SCREEN_BUTTON_TAG){
			clicked_on_trinket(touched_object);
		}
		else if (touched_object == OBJ_B_UPGRADE ) {
			show_unlock_tiers_popup(A_COLLECTION_SCRIPTS[s_selected_collection]);
		}
		else if (touched_object == OBJ_B_SELL) {
			// Selling needs a collectable on display. After a lock icon is tapped, the displayed
			// clone is destroyed but this script reference is kept.
			if( m_collection_script_of_object_being_displayed) {
				m_collection_script_of_object_being_displayed.sell_trinket();
				sell_warning_text();
			}
		}
		else if (touched_object.tag == "Lock_Icon") {
			OBJ_T_SELLING_WILL_LOCK.SetActive(false);
			// Finds the collection that owns the tapped lock. It then switches the info area from
			// sell mode to bonus-description mode and marks the lock with the selection box.
			for (int i = 0; i < A_COLLECTION_SCRIPTS.Length; i++ ) {
				if (touched_object == A_COLLECTION_SCRIPTS[i].OBJ_LOCK ) {
					s_selected_collection = i;
					set_sell_info_area_pos();
					
					//destroy previously created prize
					if ( m_object_being_displayed != null ) {
						m_collection_script_of_object_being_displayed.unclick_collectable();
						Destroy(m_object_being_displayed);
					}
					
					TRANS_SELECTED_LOCK_BOX.gameObject.SetActive(true);
					TRANS_SELECTED_LOCK_BOX.position = touched_object.transform.position;
					// A small z offset keeps the selection box from fighting with the lock icon in
					// depth.
					TransformUtil.translate_z(TRANS_SELECTED_LOCK_BOX, 0.001f);
					
					OBJ_B_SELL.SetActive(false);
					OBJ_LINE_1_COLLECTION_BONUS.SetActive(true);
					TEXT_LINE_3_TRADE_MESSAGE.text = string.Empty;
					
					// The text is reset before the modifiers are applied, so tapping locks
					// repeatedly does not compound the offset or scale.
					reset_collection_bonus_text();
					
					TEXT_LINE_2_BONUS_MESSAGE.text = A_COLLECTION_SCRIPTS[i].get_prize_line_primary_description();
					TEXT_LINE_2_BONUS_MESSAGE_OTHER.text = A_COLLECTION_SCRIPTS[i].get_prize_line_secondary_description();
					
					float pos_y_mod = A_COLLECTION_SCRIPTS[i].get_bonus_description_text_y_pos_modifier();
					// A modifier of zero or less leaves the original position, and the scale check
					// below works the same way.
					if ( pos_y_mod > 0 ) {
						TransformUtil.set_y_pos(TEXT_LINE_2_BONUS_MESSAGE.transform, m_original_bonus_text_position_y + pos_y_mod);
					}
					
					float scale_multiplier = A_COLLECTION_SCRIPTS[i].get_bonus_description_text_scale_multiplier();
					if ( scale_multiplier > 0 ) {
						TEXT_LINE_2_BONUS_MESSAGE.transform.localScale *= scale_multiplier;
					}

					show_popup_for_bonus_button_hit(A_COLLECTION_SCRIPTS[i]);
					
					// Enable tier unlock if it is locked
					if(A_COLLECTION_SCRIPTS[i].get_tier_unlocked() == false && !State.DozerDollarsFeatureLocked){
						OBJ_B_UPGRADE.SetActive(true);
			        }
					else {
						OBJ_B_UPGRADE.SetActive(false);
					}
	
					break;
				}
			}
		}
	}
	
	private void sell_warning_text(){
		// Shows the warning line when the displayed collection reports that selling would lock its
		// bonus, and hides it otherwise.
		if( m_collection_script_of_object_being_displayed.selling_will_lock_bonus()){
			OBJ_T_SELLING_WILL_LOCK.SetActive(true);
		}
		else{
			OBJ_T_SELLING_WILL_LOCK.SetActive(false);
		}
	}
	
	/// <summary>
	/// Switches the info area into sell mode: sell button on, bonus lines cleared, trade message
	/// shown, warning refreshed.
	/// </summary>
	public void set_sell_display_text(string trade_message) {
		OBJ_B_SELL.SetActive(true);
		OBJ_LINE_1_COLLECTION_BONUS.SetActive(false);
		TEXT_LINE_2_BONUS_MESSAGE.text = string.Empty;
		TEXT_LINE_2_BONUS_MESSAGE_OTHER.text = string.Empty;
		TEXT_LINE_3_TRADE_MESSAGE.text = trade_message;
		
		//warning text
		sell_warning_text();
	}



	private void on_application_pause(bool session_ending) {
		// Pause and quit both save, so live prizes survive the app being killed while
		// backgrounded.
		save_trinkets();
	}

	private void on_application_quit() {
		save_trinkets();
	}

	/// <summary>
	/// Each live prize is written to indexed keys holding its set, member, position and Euler
	/// angles, followed by the count in "trinks_saved". Entries beyond that count from an earlier,
	/// longer save stay in PlayerPrefs but are never read, because loading stops at the count.
	/// </summary>
	public void save_trinkets() {
		if ( m_loaded_saved_trinkets == false ) {
			Debug.LogError("CollectionsManager: attempting to save unloaded data", this);
			return;
		}
		
		int num_valid_trinkets = 0;
		for ( int i = 0; i < a_indices_trinkets_in_play_area.Count; i++ ) {
			Vector2 current_indices = a_indices_trinkets_in_play_area[i];
			// Guards against the two lists drifting apart in length. Saving stops at the shorter
			// list.
			if ( i >= a_obj_trinkets_in_play_area.Count) {
				Debug.LogWarning("WARNING a_indices_trinkets_in_play_area.length > a_obj_trinkets_in_play_area.length", this);
				break;
			}
			GameObject gameObject_trinket = a_obj_trinkets_in_play_area[i];
			Transform transform_trinket = gameObject_trinket.transform;
			PlayerPrefs.SetInt( "s_trink_set" + i, (int)current_indices.x);
			PlayerPrefs.SetInt( "s_trink_member" + i, (int)current_indices.y);
			
			
			PlayerPrefs.SetFloat( "s_trink_pos_x" + i, transform_trinket.position.x);
			PlayerPrefs.SetFloat( "s_trink_pos_y" + i, transform_trinket.position.y);
			PlayerPrefs.SetFloat( "s_trink_pos_z" + i, transform_trinket.position.z);
			
			PlayerPrefs.SetFloat( "s_trink_angle_x" + i, transform_trinket.eulerAngles.x);
			PlayerPrefs.SetFloat( "s_trink_angle_y" + i, transform_trinket.eulerAngles.y);
			PlayerPrefs.SetFloat( "s_trink_angle_z" + i, transform_trinket.eulerAngles.z);
			num_valid_trinkets++;
		}
		
		PlayerPrefs.SetInt( "trinks_saved", num_valid_trinkets);
		
	}
	
	public void load_trinkets_in_game() {
		// The flag is set first, so saving is allowed even when nothing was stored.
		m_loaded_saved_trinkets = true;
		
		int num_of_saved_trinkets = PlayerPrefs.GetInt("trinks_saved", 0);
		for ( int i = 0; i < num_of_saved_trinkets; i++) {
			Vector2 current_indices;
			current_indices.x = PlayerPrefs.GetInt("s_trink_set" + i, 0);
			current_indices.y = PlayerPrefs.GetInt("s_trink_member" + i, 0);
			
			// Any out-of-range set or member stops the whole restore at that entry, and later
			// entries are not loaded.
			if((int)current_indices.x + 1 > A_COLLECTION_SCRIPTS.Length) {
				break;
			}
			else if((int)current_indices.x < 0) {
				break;
			}
			
			if((int)current_indices.y + 1 > A_COLLECTION_SCRIPTS[(int)current_indices.x].A_TRINKET_PREFABS.Length) {
				break;
			}
			else if((int)current_indices.y < 0) {
				break;
			}
	
			GameObject prefab = A_COLLECTION_SCRIPTS[(int)current_indices.x].A_TRINKET_PREFABS[(int)current_indices.y];
			// Restored prizes come from the prefab at the spawn point and are then moved to their
			// saved pose. Unlike spawn_trinket, no platform physics tuning or entry adjustment is
			// applied.
			GameObject obj_trinket = (GameObject)Instantiate(prefab, TRANS_TRINKET_SPAWN.position, TRANS_TRINKET_SPAWN.rotation);
			
			a_obj_trinkets_in_play_area.Add(obj_trinket);
			a_indices_trinkets_in_play_area.Add(current_indices);
			
			Transform trans_trinket = obj_trinket.transform;
			// A missing float key falls back to 1.
			trans_trinket.position = new Vector3(PlayerPrefs.GetFloat( "s_trink_pos_x" + i, 1), PlayerPrefs.GetFloat( "s_trink_pos_y" + i, 1), PlayerPrefs.GetFloat( "s_trink_pos_z" + i, 1));
			trans_trinket.eulerAngles = new Vector3(PlayerPrefs.GetFloat( "s_trink_angle_x" + i, 1), PlayerPrefs.GetFloat( "s_trink_angle_y" + i, 1), PlayerPrefs.GetFloat( "s_trink_angle_z" + i, 1));
			// Called after the prize was added to both lists, so removal takes the entry just
			// added.
			destroy_if_out_of_bounds(trans_trinket);
		}
		
		m_max_unlocked_tier = PlayerPrefs.GetInt(MAX_UNLOCKED_TIER_PREF, 0);
	}
	
	/// <summary>
	/// A saved position outside the LOAD box on any single axis removes the prize. For example, x =
	/// 1.4 exceeds LOAD_MAX_X of 1.3.
	/// </summary>
	private void destroy_if_out_of_bounds(Transform trinket_transform) {
		bool trasform_out_of_bounds = false;
		
		if(trinket_transform.position.x < LOAD_MIN_X || trinket_transform.position.x > LOAD_MAX_X ) {
			trasform_out_of_bounds = true;
		}
		if(trinket_transform.position.y < LOAD_MIN_Y || trinket_transform.position.y > LOAD_MAX_Y ) {
			trasform_out_of_bounds = true;
		}
		if(trinket_transform.position.z < LOAD_MIN_Z || trinket_transform.position.z > LOAD_MAX_Z ) {
			trasform_out_of_bounds = true;
		}
		if(trasform_out_of_bounds) {
			remove_trinket_from_play(trinket_transform.gameObject);
		}
	}

	//-------------------------------------------------------------------------
	// Touch events
	//-------------------------------------------------------------------------
	private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase) {
		// Touches matter only on the Prize screen and never during the unlock animation.
		if ( Menus.CurrentScreen != ScreenType.Prize ) {
			return;
		}
		if ( m_unlocking_display ) {
			return;
		}
		
		// Any touch event stops fling momentum, so touching the list catches it.
		m_scrolling_momentum = 0;

		Vector2 delta_position = Vector2.zero;
		// Shifts the three-sample history by one, making room for the new touch position.
		m_position_frame_before_last = m_position_last_frame;
		m_position_last_frame 		 = m_position_this_frame;
		m_position_this_frame 		 = touch_position;

		
		if (touch_phase == TouchPhase.Began) {
			// On a new touch the history collapses onto the touch point, so the next move is
			// measured from where this touch began and not from where the previous touch ended.
			m_position_frame_before_last = m_position_last_frame;
			m_position_last_frame 		 = m_position_this_frame;
			m_ignore_previous_input = false;
		}
		else if ( m_ignore_previous_input ) {
			return;
		}
		
		// The delta spans two frames, which smooths single-frame jitter.
		delta_position = m_position_this_frame - m_position_frame_before_last;
		
		if ( touch_phase != TouchPhase.Began ) {
			if (Mathf.Abs(delta_position.y) > m_max_delta_y_for_button_press || m_scrolling ) {
				// Movement is scaled by screen height. A 108-pixel drag on a 1080-pixel-tall
				// screen moves the menu 0.1 × 0.85 = 0.085 units.
				float delta_y_normalized = delta_position.y / (float)Screen.height;
				float motion = delta_y_normalized * 0.85f; //Just a little bit of whatever that was needed to make scrolling acceptable
				
				
				TransformUtil.translate_y(TRANS_COLLECTIONS_MENU, motion);

				// Don't allow scrolling beyond the delayed maximum boundary
				if ( TRANS_COLLECTIONS_MENU.localPosition.y > get_scrolling_max_y() + 0.6f ) {
					TransformUtil.set_y_pos(TRANS_COLLECTIONS_MENU, get_scrolling_max_y() + 0.6f);
				} else if (TRANS_COLLECTIONS_MENU.localPosition.y < MIN_Y - 0.6f ) {
					TransformUtil.set_y_pos(TRANS_COLLECTIONS_MENU, MIN_Y - 0.6f);
				}
				
				m_scrolling = true;
			}
		}
		
		
		if ( touch_phase == TouchPhase.Ended ) {
			if (Mathf.Abs(delta_position.y) > m_max_delta_y_for_button_press) {
				// Fling speed is 0.04 times the last delta, clamped to ±3. A 50-unit delta gives
				// 2.0, and a 100-unit delta gives 4, which is clamped to 3.
				m_scrolling_momentum = delta_position.y * 0.040f;
				
				float speed_limit = 3f;
				if (m_scrolling_momentum < 0) {
					m_scrolling_momentum = Mathf.Clamp(m_scrolling_momentum, -speed_limit, 0.0f);
				}
				else if (m_scrolling_momentum > 0){
					m_scrolling_momentum = Mathf.Clamp(m_scrolling_momentum, 0.0f, speed_limit);
				}
			}
			m_scrolling = false;
		}
		
		
		if ( touch_phase == TouchPhase.Began ) {
			m_delta_y_position_total_this_touch = 0;
		}
		else if ( touch_phase == TouchPhase.Ended ) {
			// The total excludes the final frame's delta. A touch whose accumulated movement
			// stayed within the threshold is treated as a tap.
			if ( m_delta_y_position_total_this_touch <= m_max_delta_y_for_button_press ) {
				button_up(touched_object);
			}
			m_delta_y_position_total_this_touch = 0;
		}
		else {
			m_delta_y_position_total_this_touch = m_delta_y_position_total_this_touch + Mathf.Abs(delta_position.y);
		}
	}
	
	//-------------------------------------------------------------------------
	// Screen Updates & Touch tracking for delta position
	//-------------------------------------------------------------------------
	
	private void Update() {
		// Scripted scrolling during the unlock animation must not be overridden by momentum or
		// spring-back.
		if ( m_unlocking_display ) {
			return;
		}		
		
		scrolling();
	}

	/// <summary>
	/// While momentum exceeds 0.025 it moves the menu and decays per frame: to 92% inside the
	/// bounds and to 30% outside them. A fling of 3 falls below 0.025 after 58 frames inside the
	/// bounds. Once momentum is spent, an out-of-range menu slides back at RETURN_SPEED and snaps
	/// exactly to the bound rather than passing it.
	/// </summary>
	private void scrolling() {
		float position_y = TRANS_COLLECTIONS_MENU.localPosition.y;
	    if (Mathf.Abs(m_scrolling_momentum) > 0.025f) {
            if (position_y > get_scrolling_max_y()) {
                m_scrolling_momentum *= 0.3f;
            }
            else if (position_y < MIN_Y) {
                m_scrolling_momentum *= 0.3f;
            }
            else {
                m_scrolling_momentum *= 0.92f;
            }
			
			TransformUtil.translate_y(TRANS_COLLECTIONS_MENU, m_scrolling_momentum * Time.deltaTime);
        }
        else if (position_y > get_scrolling_max_y()) {
 			float new_y = position_y - (RETURN_SPEED * Time.deltaTime);
			
            if (new_y <= get_scrolling_max_y()) {
				TransformUtil.set_y_pos(TRANS_COLLECTIONS_MENU, get_scrolling_max_y());
			}
			else {
				TransformUtil.set_y_pos(TRANS_COLLECTIONS_MENU, new_y);
			}
        }
        else if (position_y < MIN_Y) {
			float new_y = position_y + (RETURN_SPEED * Time.deltaTime);
			if (new_y >= MIN_Y) {
				TransformUtil.set_y_pos(TRANS_COLLECTIONS_MENU, MIN_Y);
			}
			else {
				TransformUtil.set_y_pos(TRANS_COLLECTIONS_MENU, new_y);
			}
        }
    }
		
	/// <summary>
	/// Sets the scroll position that best shows each collection, indexed by PrizeLineIndex value;
	/// Bears, for example, is index 0. Bears use MIN_Y and Yoyos use the current max, so this needs
	/// both bounds computed first. On Android aspect ratios not listed, the values stay as they
	/// were.
	/// </summary>
	private void set_best_y_location_for_collections() {
		if ( Platforms.platform == Platform.APPLE_IPHONE ) {
			A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
			A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
			A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.2749336f; 
			A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.2278081f;
			A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.7468127f;
			A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.183852f; 
			A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.652196f;  		
			A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.124537f; 			
			A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.580616f; 			
			A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.06325f; 
			A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  
		} else if ( Platforms.platform == Platform.APPLE_IPAD ) {
			A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
			A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
			A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.2732935f; 
			A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.2221237f;
			A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.8184919f;
			A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.299685f; 
			A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.790367f;  		
			A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.322899f; 			
			A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.698313f; 			
			A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.234019f; 
			A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  
		}
		else if ( Platforms.platform == Platform.ANDROID ) {
			switch(AspectRatios.aspect_ratio) {
				case MPTKAspectRatio.AR_960_540: //Banner ads, aspect ratio 16:9
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.2527023f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.2787734f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.8748701f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.373913f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.898934f;			
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.375266f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.876408f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.361572f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;
	
				case MPTKAspectRatio.AR_800_480: //Banner ads, aspect ratio 5:3
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.04696883f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4788091f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 1.04129f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.435265f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.927004f;
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.450471f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.87203f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.327941f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;
	
				case MPTKAspectRatio.AR_916_515:
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.03340504f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4831623f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.9699066f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.440448f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.887614f; 		
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.418817f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.829427f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.408068f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;
	
				case MPTKAspectRatio.AR_1024_600:
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.06076985f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4857533f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 1.029979f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.458213f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.887343f; 		
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.391525f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.837351f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.345186f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;
	
				case MPTKAspectRatio.AR_1016_571:
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.1162691f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.3960949f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.8987902f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.384884f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.877406f;  		
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.315036f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.787392f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.322171f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;
	
				case MPTKAspectRatio.AR_320_240:
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = 0.05211912f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4533656f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.9766563f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.426353f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.918649f;  		
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.407857f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.78988f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.296623f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;

				case MPTKAspectRatio.AR_1232_800:
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.1038133f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4039686f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.868152f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.345613f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.844479f;  		
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.303014f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.73911f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.295122f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;
				
				case MPTKAspectRatio.AR_2560_1856:
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = -0.5135021f;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.05753689f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4250505f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.9128577f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.364843f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.860034f;  		
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.308327f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.793452f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.246668f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;
				
				case MPTKAspectRatio.AR_2800_1856:
					A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
					A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = -0.5679255f;
					A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.07500508f; 
					A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.3608078f; 
					A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.8356723f;
					A_COLLECTION_SCRIPTS[10].BEST_VISIBILITY_POS_Y = 1.368958f; 
					A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.831774f;  		
					A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.230943f; 		
					A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.748f; 		
					A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.203122f; 		
					A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();  		
					break;
			}
		}
	}
	
	public void unlock_dozer_dollars() {
		// The upgrade button is shown only when no prize is on display, since the prize view
		// shares the info area with it. Listeners are then notified.
		State.set_dozer_dollars_locked(false);
		
		if ( m_object_being_displayed ) {
			OBJ_B_UPGRADE.SetActive(false);
		} else {
			OBJ_B_UPGRADE.SetActive(true);
		}
		
		if ( on_dozer_dollars_unlocked_event != null ) {
			on_dozer_dollars_unlocked_event();
		}
	}
	
	private void reset_collection_bonus_text() {
		// Restores the values captured in start_collections_manager.
		TransformUtil.set_y_pos(TEXT_LINE_2_BONUS_MESSAGE.transform, m_original_bonus_text_position_y);
		TEXT_LINE_2_BONUS_MESSAGE.transform.localScale = m_original_bonus_text_scale;
	}
	
	private void reset_accelerometer() {
		if ( m_rotating_prizes_script ) {
			m_rotating_prizes_script.reset_accelerometer();
		}
	}
	
	/// <summary>
	/// The popup is offered only for a collection whose tier is still locked, and only while the
	/// dozer dollars feature is unlocked. The fallback passed for a missing date is the current
	/// time, so when that fallback is used the difference is near zero and no popup appears.
	/// </summary>
	private void show_popup_for_bonus_button_hit(Collection collection) {
		if ( collection == null ) {
			Debug.LogError("Collection is null.", this);
			return;
		}
		
		if ( State.DozerDollarsFeatureLocked ) {
			return;
		}
		
		if ( collection.get_tier_unlocked() ) {
			return;
		}
		
		DateTime last_show_date = TimeUtility.get_date_from_key("tier_popup_time", DateTime.Now);
		TimeSpan difference = DateTime.Now.Subtract(last_show_date);

		// Show the popup only once the cooldown in days has passed since it was last shown
		if(difference.TotalDays >= 6.0) {
			show_unlock_tiers_popup(collection);
		}
	}
	
	/// <summary>
	/// Builds two ScriptableObject parameters for the popup manager and destroys them right after
	/// show_popup_window returns, so they are valid only during that call. It then records the time
	/// that the six-day cooldown in show_popup_for_bonus_button_hit measures from.
	/// </summary>
	private void show_unlock_tiers_popup(Collection collection) {
		if ( collection == null ) {
			Debug.LogError("Collection is null.", this);
			return;
		}
		
		if ( State.s_popup_window_manager == null || State.s_collections_manager_script == null ) {
			return;
		}
		
		if ( m_upgrade_button_transition_start == null ) {
			return;
		}
				
		// Both early returns above happen before any parameter objects are created, so nothing is
		// left to destroy.
		PopupWindowParam popup_collection_param = ScriptableObject.CreateInstance<PopupWindowParam>();
		PopupWindowParam popup_transition_start_param = ScriptableObject.CreateInstance<PopupWindowParam>();
		popup_collection_param.init(PopupWindowParam.Type.Collection, collection);
		popup_transition_start_param.init(PopupWindowParam.Type.TransitionStart, m_upgrade_button_transition_start);
		State.s_popup_window_manager.show_popup_window(m_popup_window_prize_tier_upgrade, new PopupWindowParam[] {popup_collection_param, popup_transition_start_param});
		Destroy(popup_collection_param);
		Destroy(popup_transition_start_param);
		TimeUtility.save_date_with_key("tier_popup_time", DateTime.Now);
	}
	
	/// <summary>
	/// On entering the Prize screen it shows the tier badges, resets the accelerometer and clears
	/// all touch history and momentum. It also sets m_ignore_previous_input so a carried-over touch
	/// is ignored. Leaving the screen hides the badges.
	/// </summary>
	private void on_before_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition) {
		if ( screen_after_change == ScreenType.Prize ) {
			turn_on_tier_badges(true);
			
			reset_accelerometer();
			
			m_position_frame_before_last = Vector2.zero;
			m_position_last_frame 		 = Vector2.zero;
			m_position_this_frame 		 = Vector2.zero;
			
			m_scrolling_momentum = 0.0f;
			m_scrolling = false;
			m_ignore_previous_input = true;
		}
		else {
			turn_on_tier_badges(false);
		}
	}

	/// <summary>
	/// Adds num_of_prizes to every member of every line through add_to_collection, so tier status
	/// is re-evaluated after each single increment. With 11 lines and 3 prizes that is 132 calls.
	/// </summary>
	public void GIVE_MYSELF_ALL_PRIZES_CHEAT(int num_of_prizes) {
		for ( int set = 0; set < A_COLLECTION_SCRIPTS.Length; set++ ) {
			for ( int member = 0; member < COLLECTION_SIZE; member++ ) {
				for ( int i = 0; i < num_of_prizes; i++ ) {
					add_to_collection(set, member);
				}
			}
		}
	}
	
	/// <summary>
	/// Matches on the index each collection reports rather than its array position, and returns an
	/// empty string when none matches.
	/// </summary>
	public string get_prize_line_name_from_index(PrizeLineIndex prize_line_index) {
		for ( int i = 0; i < A_COLLECTION_SCRIPTS.Length; i++ ) {
			if ( A_COLLECTION_SCRIPTS[i].get_prize_line_index() == prize_line_index ) {
				return A_COLLECTION_SCRIPTS[i].get_prize_line_name();
			}
		}
		return string.Empty;
	}
	
	public bool dozer_dollar_tier_reached() {
		// True once any tier at or above Collection.DOZER_DOLLAR_TIER has been recorded by
		// unlocking_display or loaded by load_trinkets_in_game.
		return m_max_unlocked_tier >= Collection.DOZER_DOLLAR_TIER;
	}
}
