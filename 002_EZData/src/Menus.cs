/*
 * Shows one screen at a time by sliding a single menus transform along x to a fixed position for
 * each ScreenType. The current screen lives in a static EZData int property, and before and after
 * change events fire around each switch. Touches from InputManager count as taps only when they
 * begin and end on the same object; button_up then routes them to screen changes, popups or the
 * puzzle manager. The hardware back and menu buttons map the current screen to the next one.
 * Quitting shows an interstitial and starts a five-second countdown that ends in Application.Quit
 * unless QuitOnInterstitial is cleared first.
 */
using System;
using UnityEngine;

//-----------------------------------------------------------------------------
// Menus
// * This class provides control over the screens access, the movement and 
//   transitioning.
// * It also is in control over opening the collections menu.
//-----------------------------------------------------------------------------
public class Menus : MonoBehaviour
{
	//-------------------------------------------------------------------------
	// Constants
	//-------------------------------------------------------------------------
	private const float POS_X_MAIN         =  0.0f;
	/// <summary>
	/// Screen positions are spaced 5 units apart on x, and set_screen writes them straight into the
	/// menus transform.
	/// </summary>
	private const float POS_X_PUZZLE       = -10.0f;
	private const float POS_X_PRIZE        = -5.0f;
	private const float POS_X_WELCOME      =  5.0f;
	private const float POS_X_SHOP         =  10.0f;
	private const float POS_X_MENU         =  15.0f;
	private const float POS_X_INFO         =  20.0f;
	private const float POS_X_QUIT         =  25.0f;
	private const float POS_X_DOZER_DOLLARS = 30.0f;
	private const float POS_X_MORE_GAMES    = 35.0f;
	
	private const float REMOVE_ADS_BUTTON_OFFSET_X   =  0.06496569f;
	private const float DOZER_DOLLAR_BUTTON_OFFSET_X = -0.07005899f;

	/// <summary>
	/// On WP8, resuming cancels the quit interstitial only if more than this many seconds have
	/// passed since QuitTime.
	/// </summary>
	private const float MIN_TIME_SPAN_IN_SECONDS_TO_CANCEL_QUIT = 20.0f;
	
	private const string PRIZES_BUTTON_NAME = "Prizes";
	private const string FREE_COINS_BUTTON_NAME = "FreeCoins";
	private const string MORE_GAMES_BUTTON_NAME = "MoreGames";
	private const string BONUS_ITEMS_BUTTON_NAME = "BonusItems";
	
	//-------------------------------------------------------------------------
	// Variables
	//-------------------------------------------------------------------------
	public static event Action<ScreenType, ScreenType, bool> on_before_screen_change_event = null;
	public static event Action<ScreenType, ScreenType, bool> on_after_screen_change_event = null;
	/// <summary>
	/// Receives one of the button name constants above each time its button is pressed.
	/// </summary>
	public static event Action<string> on_ui_button_tapped = null;
	
	[SerializeField] private Transform TRANS_MENUS = null;
	[SerializeField] private GameObject OBJ_B_GO_TO_PRIZE_SCREEN = null;
	[SerializeField] private GameObject OBJ_B_PRIZES_SCREEN_BACK = null;
	[SerializeField] private GameObject OBJ_B_GO_TO_PUZZLE_SCREEN = null;
	[SerializeField] private GameObject OBJ_B_PUZZLE_SCREEN_BACK = null;
	[SerializeField] private GameObject m_iap_sale_popup_window = null;
	[SerializeField] private GameObject m_puzzle_screen_locked_popup_window = null;
	[SerializeField] private SocialScreen m_social_screen = null;
	[SerializeField] private BonusItemsPopup m_bonus_items_popup = null;
	[SerializeField] private GameObject m_old_hud_parent = null;
	[SerializeField] private GameObject m_new_hud_parent = null;
	
	/// <summary>
	/// Holds the object under the last Began touch, so that a release on a different object is not
	/// treated as a tap.
	/// </summary>
	private GameObject m_down_button = null;
	private OfferWallManager m_offerwall_manager = null;
	/// <summary>
	/// True while the quit interstitial is up. It blocks button_up and the hardware menu button,
	/// and it keeps back on the Quit screen from returning to Main.
	/// </summary>
	public static bool QuitOnInterstitial {get; private set;}
	/// <summary>
	/// Set when quitting starts and read on WP8 resume to measure the 20-second window.
	/// </summary>
	public static DateTime QuitTime {get; private set;}
	/// <summary>
	/// Stores the screen as an int so it can be bound through EZData; CurrentScreen casts it to and
	/// from ScreenType.
	/// </summary>
	private static readonly EZData.Property<int> _privateCurrentScreenIntProperty = new EZData.Property<int>();
	public static EZData.Property<int> CurrentScreenIntProperty {
		get {return _privateCurrentScreenIntProperty;}
	}
	public static ScreenType CurrentScreen {
		get {return (ScreenType) CurrentScreenIntProperty.GetValue ();}
		private set {CurrentScreenIntProperty.SetValue((int) value);}
	}
	/// <summary>
	/// Stops a second countdown coroutine from running alongside one already in progress.
	/// </summary>
	private bool m_quitting_timer_running = false;
	private readonly EZData.Property<string> _privateExpectedRegenTimeTextProperty =
		new EZData.Property<string>();
	public EZData.Property<string> ExpectedRegenTimeTextProperty {
		get {return _privateExpectedRegenTimeTextProperty;}
	}
	public string ExpectedRegenTimeText {
		get {return ExpectedRegenTimeTextProperty.GetValue ();}
		private set {ExpectedRegenTimeTextProperty.SetValue(value);}
	}

	/// <summary>
	/// Turned on while the quit interstitial is shown and off when the user backs out of it.
	/// </summary>
	private readonly EZData.Property<bool> _privateDarkShadeProperty = new EZData.Property<bool>();
	public EZData.Property<bool> DarkShadeProperty {
		get {return _privateDarkShadeProperty;}
	}
	public bool DarkShade {
		get {return DarkShadeProperty.GetValue ();}
		private set {DarkShadeProperty.SetValue(value);}
	}
	
	//-------------------------------------------------------------------------
	// Functions
	//-------------------------------------------------------------------------
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		// Calls to this method are compiled only into editor builds, because of the Conditional
		// attribute.
		if(TRANS_MENUS == null)
		{
			Debug.LogError("TRANS_MENUS not hooked up.", this);
		}
		
		if(OBJ_B_GO_TO_PRIZE_SCREEN == null)
		{
			Debug.LogError("OBJ_B_GO_TO_PRIZE_SCREEN not hooked up.", this);
		}
		
		if(OBJ_B_PRIZES_SCREEN_BACK == null)
		{
			Debug.LogError("OBJ_B_PRIZES_SCREEN_BACK not hooked up.", this);
		}
		
		if(OBJ_B_GO_TO_PUZZLE_SCREEN == null)
		{
			Debug.LogError("OBJ_B_GO_TO_PUZZLE_SCREEN not hooked up.", this);
		}
		
		if(OBJ_B_PUZZLE_SCREEN_BACK == null)
		{
			Debug.LogError("OBJ_B_PUZZLE_SCREEN_BACK not hooked up.", this);
		}
		
		if(m_iap_sale_popup_window == null)
		{
			Debug.LogError("m_iap_sale_popup_window not hooked up.", this);
		}
		
		if(m_puzzle_screen_locked_popup_window == null)
		{
			Debug.LogError("m_puzzle_screen_locked_popup_window not hooked up.", this);
		}
		
		if(m_social_screen == null)
		{
			Debug.LogError("Social Screen in Menus.cs not hooked up", this);
		}
		
		if(m_bonus_items_popup == null)
		{
			Debug.LogError("m_bonus_items_popup not hooked up.", this);
		}
		
		if(m_old_hud_parent == null)
		{
			Debug.LogError("m_old_hud_parent not hooked up.", this);
		}
		
		if(m_new_hud_parent == null)
		{
			Debug.LogError("m_new_hud_parent not hooked up.", this);
		}
		
		// The offerwall manager is assigned only in init, so this check reports an error if it
		// runs before init.
		if(m_offerwall_manager == null)
		{
			Debug.LogError("m_offerwall_manager not initialized.", this);
		}
	}
	
	//--------------------------------------------------------------------------
	private void Awake()
	{
		// The static set_screen reaches the instance through State.s_menus_script, so this
		// registration must happen before any screen change.
		State.s_menus_script = this;
		InputManager.on_game_object_touched_event += on_touched_event;
		SessionManager.on_application_resume_event += on_application_resume;
	}
	public void init(OfferWallManager offerwall_manager)
	{
		m_offerwall_manager = offerwall_manager;
		
		// A render queue of 9000 draws the two back buttons after materials with lower queue
		// values.
		OBJ_B_PUZZLE_SCREEN_BACK.renderer.material.renderQueue = 9000;
		OBJ_B_PRIZES_SCREEN_BACK.renderer.material.renderQueue = 9000;
	}
	
	//--------------------------------------------------------------------------
	private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
	{
		// Began records the object and Ended fires the tap. Other phases, including Canceled,
		// neither fire a tap nor clear the recorded object.
		if(touch_phase == TouchPhase.Began)
		{
			m_down_button = touched_object;
		}
		else if(touch_phase == TouchPhase.Ended)
		{
			if(touched_object == m_down_button)
			{
				button_up(touched_object);
			}
		}
	}

	//-------------------------------------------------------------------------
	public void hardware_back_button()
	{
		// When a popup is open, back only dismisses popups and leaves the screen and the
		// collections manager untouched.
		if(State.s_popup_window_manager.is_popup_window_showing())
		{
			State.s_popup_window_manager.dismiss_all_popup_windows();
			return;
		}
		
		if(CurrentScreen == ScreenType.Puzzle)
		{
			PuzzleScreen.close_sub_puzzle(false);
			puzzle_back_button();
		}
		else if(CurrentScreen == ScreenType.Prize)
		{
			puzzle_back_button();
		}
		else if(CurrentScreen == ScreenType.Info)
		{
			set_screen(ScreenType.Menu, false);
		}
		else if(CurrentScreen == ScreenType.Main)
		{
			set_screen( ScreenType.Quit, false);
			Full_Regen_Message(false);
		}
		else if(CurrentScreen == ScreenType.Quit)
		{
			// While the quit interstitial is up, back on the Quit screen does nothing.
			if(!QuitOnInterstitial)
			{
				set_screen(ScreenType.Main, false);
			}
		}
		else if(CurrentScreen == ScreenType.MoreGames)
		{
			MoreGamesScreenBehavior.go_back_to_previous_screen();
		}
		else
		{
			// Any other screen, such as a shop, Menu, Social or Welcome, returns to Prize or
			// Puzzle with the forced flag if the shop recorded one of them. Otherwise it goes to
			// Main.
			if( IapShopManager.ScreenToReturnTo == ScreenType.Prize || IapShopManager.ScreenToReturnTo == ScreenType.Puzzle)
			{
				set_screen(IapShopManager.ScreenToReturnTo, true);
			}
			else
			{
				set_screen(ScreenType.Main, false);	
			}
		}
		
		// Runs after every back action except popup dismissal, so the collections manager is off
		// whatever screen results.
		State.s_collections_manager_script.enabled = false;
	}
	
	//-------------------------------------------------------------------------
	private void on_user_avoided_quit_interstitial()
	{
		set_screen(ScreenType.Main, false);
		QuitOnInterstitial = false;
		DarkShade = false;
	}
	//-------------------------------------------------------------------------
	public void user_is_quitting()
	{
		State.resume_default_game_speed();

		QuitTime = DateTime.Now;
		
		if(!QuitOnInterstitial)
		{
			// With no network, the app quits at once instead of showing an interstitial and
			// running the countdown.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				Application.Quit();
			}
			else
			{
				QuitOnInterstitial = true;
				
				DarkShade = true;
				
				State.s_ad_system_script.show_quit_game_interstitial();
				// Starts the five-second countdown; clearing QuitOnInterstitial before it ends
				// cancels the quit.
				quitting_timeout ();	
			}		
		}
	}

	//-------------------------------------------------------------------------
	public void hardware_menu_button()
	{ 
		if(QuitOnInterstitial)
		{
			return;
		}
		
		if(State.s_popup_window_manager.is_popup_window_showing())
		{
			State.s_popup_window_manager.dismiss_all_popup_windows();
			return;
		}		
		
		// Clearing the return target makes a later back from a shop screen go to Main instead of
		// Prize or Puzzle.
		IapShopManager.ScreenToReturnTo = ScreenType.Default;
		
		if(CurrentScreen == ScreenType.Puzzle)
		{
			PuzzleScreen.close_sub_puzzle(false);
			puzzle_back_button();
			set_screen(ScreenType.Menu, false);
		}
		else if(CurrentScreen == ScreenType.Info)
		{
			set_screen(ScreenType.Main, false);
		}
		else
		{
			set_screen(ScreenType.Menu, false);
		}
		
		State.s_collections_manager_script.enabled = false;
	}

	//-------------------------------------------------------------------------
	public void Full_Regen_Message(bool blank_string)
	{
		// Example: limit 100, coins 70, 2.5 minutes per coin gives 75 minutes, which is 1 h 15 m.
		// At 22:50 the minutes sum to 65, which becomes 05 with one hour carried, so the hour is 2
		// + 22 = 24, wraps to 0 and is shown as "12:05 AM".
		int coins_short = State.get_regen_limit()-State.PlayerCoins;
		if (coins_short < 1 || blank_string) {
			ExpectedRegenTimeText = string.Empty;
			return;
		}
		// The cast truncates fractional minutes, so the time shown can be up to a minute early.
		int time_in_minutes = (int)(State.get_bonus_offline_minutes_per_coin() * coins_short);
		int time_hours = time_in_minutes / 60;
		time_in_minutes -= time_hours * 60;
		int cur_hour = DateTime.Now.Hour;
		int cur_minute = DateTime.Now.Minute;
		int combined_minute = time_in_minutes + cur_minute;
		if (combined_minute >= 60) {
			combined_minute -= 60;
			time_hours++;
		}
		int regen_hour = time_hours + cur_hour;
		// Wraps past midnight but carries no day, so a regen more than a day away shows only the
		// time of day.
		if (regen_hour > 23)
			regen_hour %= 24;
		string time_suffix = "AM";
		if (regen_hour > 11) {
			regen_hour -= 12;
			time_suffix = "PM";
		}
		if (regen_hour == 0)
		{
			regen_hour = 12;
		}
		ExpectedRegenTimeText = "You will have " + State.get_regen_limit().ToString() + " Coins at\n"
			+ (regen_hour).ToString() + ":" + combined_minute.ToString("00") +" "+ time_suffix;
	}

	//-------------------------------------------------------------------------
	private void puzzle_back_button()
	{
		// Back first closes an open sub puzzle and stays on the screen. Only a second back leaves
		// for Main.
		if(PuzzleScreen.get_is_sub_puzzle_open())
		{
			PuzzleScreen.close_sub_puzzle(true);
		}
		else
		{
			State.s_puzzle_screen_script.close_puzzle_screen();
			
			State.s_collections_manager_script.close_collections_menu();
			
			set_screen(ScreenType.Main, false);
			
			// The pending back-button interstitial flag is cleared before showing, so it plays at
			// most once per setting.
			if(State.s_ad_system_script.m_show_interstitial_on_back_button_press == true)
			{
				State.s_ad_system_script.m_show_interstitial_on_back_button_press = false;
				State.s_ad_system_script.show_interstitial(null, true);
			}
		}
	}

	//-------------------------------------------------------------------------
	private void open_collections_prizes_screen()
	{
		State.s_collections_manager_script.enabled = true;
		State.s_collections_manager_script.set_collectable_counts_display();
		
		set_screen(ScreenType.Prize, false);
	}

	//-------------------------------------------------------------------------
	private void button_up(GameObject touched_object)
	{
		if(touched_object == null)
		{
			return;
		}
		
		// Taps are ignored while the game is paused or while the quit interstitial is showing.
		if(State.s_paused)
		{
			return;
		}
		
		if(QuitOnInterstitial)
		{
			return;
		}
	
		// Both back buttons share the puzzle back behaviour, so the prize back button also closes
		// any open sub puzzle first.
		if(touched_object == OBJ_B_PRIZES_SCREEN_BACK || touched_object == OBJ_B_PUZZLE_SCREEN_BACK)
		{
			puzzle_back_button();
			return;
		}
		else if(touched_object == OBJ_B_GO_TO_PUZZLE_SCREEN)
		{
			if(State.s_pan_player_script == null || State.s_popup_window_manager == null || State.s_puzzle_manager_script == null)
			{
				return;
			}
			
			// The locked popup appears only when leaving the Prize screen below the unlock level.
			// From any other screen, the tap opens the puzzle screen regardless of level.
			if (!PuzzleManager.s_ignore_requirements && Progression.CurrentLevel < State.s_puzzle_manager_script.get_puzzle_system_unlock_level() && CurrentScreen == ScreenType.Prize)
			{
				State.s_popup_window_manager.show_popup_window(m_puzzle_screen_locked_popup_window);
				
			}
			else
			{
				set_screen(ScreenType.Puzzle, false);
				State.s_collections_manager_script.enabled = false;
				State.s_puzzle_screen_script.opened_puzzle_screen();
			}
		}
		else if(touched_object == OBJ_B_GO_TO_PRIZE_SCREEN)
		{
			// Switching to the prize screen is ignored while a sub puzzle is open.
			if(!PuzzleScreen.get_is_sub_puzzle_open())
			{
				set_screen(ScreenType.Prize, false);
				State.s_collections_manager_script.enabled = true;
				State.s_puzzle_screen_script.close_puzzle_screen();
			}
		}
		else
		{
			// Other objects go first to the popup manager. The puzzle manager sees them only
			// within the puzzle screen's button-up limit or while a sub puzzle is open.
			if(State.s_popup_window_manager && State.s_popup_window_manager.button_up_popup_window_manager(touched_object))
			{
				return;
			}

			if(State.s_puzzle_screen_script && State.s_puzzle_manager_script)
			{
				if(State.s_puzzle_screen_script.is_input_within_button_up_limit() || PuzzleScreen.get_is_sub_puzzle_open())
				{
					if(State.s_puzzle_manager_script.button_up(touched_object))
					{
						return;
					}
				}
			}
		}
	}
	
	private void show_main_screen()
	{
		// Activates one HUD and destroys the other. Unity's overloaded null comparison makes the
		// guards skip a HUD that was already destroyed on an earlier call.
		if(State.s_case_study_manager_script.should_show_new_hud())
		{
			m_new_hud_parent.SetActive(true);

			if(m_old_hud_parent != null)
			{
				Destroy(m_old_hud_parent);
			}
		}
		else
		{
			m_old_hud_parent.SetActive(true);

			if(m_new_hud_parent != null)
			{
				Destroy(m_new_hud_parent);
			}
		}
	}

	//-------------------------------------------------------------------------
	public static void set_screen(ScreenType new_screen,bool screen_was_forced_to_changed = false)
	{
		// Asking for the current screen or for Default does nothing, and no events fire.
		if(CurrentScreen == new_screen || new_screen == ScreenType.Default)
		{
			return;
		}
	
		float new_local_x_pos = 0.0f;

		switch(new_screen)
		{
		case ScreenType.Main:
			State.s_menus_script.show_main_screen();
			new_local_x_pos = POS_X_MAIN;
			break;
		case ScreenType.Puzzle:
			new_local_x_pos = POS_X_PUZZLE;
			break;
		case ScreenType.Prize:
			new_local_x_pos = POS_X_PRIZE;
			break;
		case ScreenType.Welcome:
			new_local_x_pos = POS_X_WELCOME;
			break;
		case ScreenType.CoinShop:
			new_local_x_pos = POS_X_SHOP;
			break;
		case ScreenType.Menu:
		// Social reuses the Menu position, so both show the same area of the menus transform.
		case ScreenType.Social:
			new_local_x_pos = POS_X_MENU;
			break;
		case ScreenType.Info:
			new_local_x_pos = POS_X_INFO;
			break;
		case ScreenType.Quit:
			new_local_x_pos = POS_X_QUIT;
			break;
		case ScreenType.DozerDollarShop:
			new_local_x_pos = POS_X_DOZER_DOLLARS;
			break;
		case ScreenType.MoreGames:
			new_local_x_pos = POS_X_MORE_GAMES;
			break;
		// An unmapped screen is logged and returns before the move, so CurrentScreen stays
		// unchanged and no events fire.
		default:
			Debug.LogError("No screen position setup for " + new_screen);
			return;
		}

		// Only x of the world position changes; y and z are kept.
		Vector3 local_pos = State.s_menus_script.TRANS_MENUS.position;
		local_pos.x = new_local_x_pos;
		State.s_menus_script.TRANS_MENUS.position = local_pos;

		// The old screen is captured before the update so that both events receive the same pair.
		ScreenType old_screen = CurrentScreen;
		
		if(on_before_screen_change_event != null)
		{
			on_before_screen_change_event(old_screen, new_screen, screen_was_forced_to_changed);
		}
		
		CurrentScreen = new_screen;
		
		if(on_after_screen_change_event != null)
		{
			on_after_screen_change_event(old_screen, new_screen, screen_was_forced_to_changed);
		}
	}
	//-------------------------------------------------------------------------
	private void quitting_timeout()
	{
		StartCoroutine(quitting_timeout_coroutine());
	}
	//-------------------------------------------------------------------------
	private System.Collections.IEnumerator quitting_timeout_coroutine()
	{
		// A call made while a countdown is running ends at once, leaving the first countdown in
		// charge.
		if(!m_quitting_timer_running)
		{
			m_quitting_timer_running = true;
			
			int quitting_popup_timer = 0;
			
			// Checks the flag after each of five one-second waits, so the app quits about five
			// seconds after start unless the flag is cleared first.
			while(quitting_popup_timer < 5)
			{
				yield return new WaitForSeconds(1.0f);
				
				if(!QuitOnInterstitial)
				{					
					m_quitting_timer_running = false;
					
					yield break;
				}
				
				quitting_popup_timer += 1;
			}
			
			m_quitting_timer_running = false;
			
			Application.Quit();
		}
	}

	//--------------------------------------------------------------------------
	public bool show_social_screen_on_has_gifts()
	{
		// Switches to Social with the forced flag only when the Facebook session is valid and the
		// gift inbox holds at least one gift.
		if(GCFacebook.is_session_valid() && GiftManager.get_inbox().Count > 0)
		{
			set_screen(ScreenType.Social, true);
			return true;
		}

		return false;
	}

	public void coin_shop_button_pressed()
	{
		set_screen(ScreenType.CoinShop, false);
	}

	public void dozer_dollar_shop_button_pressed()
	{
		set_screen(ScreenType.DozerDollarShop, false);
	}

	public void free_coins_button_pressed()
	{
		if(on_ui_button_tapped != null)
		{
			on_ui_button_tapped(FREE_COINS_BUTTON_NAME);
		}
		
		// On the Android platforms, the offerwall is not opened while an interstitial is active,
		// though the tap event has already fired.
		if(Platforms.platform == Platform.Android_Amazon || Platforms.platform == Platform.Android_Google)
		{
			if(AdSystem.is_interstitial_active())
			{
				return;
			}
		}
		
		if(m_offerwall_manager != null)
		{
			m_offerwall_manager.show_offerwall();
		}
	}

	public void more_games_button_pressed()
	{
		// Here the tap event fires after the more-games call, unlike the free coins and bonus
		// items handlers, which fire it first.
		AdSystem.show_more_games(AdSystem.MoreGamesPlacement.Main);
		
		if(on_ui_button_tapped != null)
		{
			on_ui_button_tapped(MORE_GAMES_BUTTON_NAME);
		}
	}

	public void prizes_button_pressed()
	{
		open_collections_prizes_screen();
		
		if(on_ui_button_tapped != null)
		{
			on_ui_button_tapped(PRIZES_BUTTON_NAME);
		}
	}

	public void bonus_items_button_pressed()
	{
		if(on_ui_button_tapped != null)
		{
			on_ui_button_tapped(BONUS_ITEMS_BUTTON_NAME);
		}

		m_bonus_items_popup.show_popup();
	}

	public void menu_button_pressed()
	{
		Menus.set_screen(ScreenType.Menu, false);
	}

	public void shake_points_button_pressed()
	{
		State.s_spawner_script.attempt_shake(Spawner.ShakePointsTransactionType.ShakeButtonPress);
	}

	private void on_application_resume(bool start_new_session)
	{
		// On WP8, once the user avoids the quit interstitial they cannot try to quit again until
		// the app is reset. This func is called when un-pausing, so it allows forcing a reset (move back to main screen)
		// when the user has re-opened the app
		if(Platforms.platform == Platform.WP8 && QuitOnInterstitial)
		{
			// Cancels the quit state only when the app resumes more than 20 seconds after
			// QuitTime; an earlier resume leaves the interstitial state in place.
			if(DateTime.Now > QuitTime.AddSeconds(MIN_TIME_SPAN_IN_SECONDS_TO_CANCEL_QUIT))
			{
				on_user_avoided_quit_interstitial();
			}
		}
	}
}
