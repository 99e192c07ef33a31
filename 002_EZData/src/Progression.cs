using UnityEngine;
using System.Collections;
using EZData;

/// <summary>
/// Tracks XP and level, saves XP to player prefs and shows level-up and regen popups in order.
/// </summary>
public class Progression : MonoBehaviour
{ 
    #region Constants

    // Values to use when the value was not loaded from player prefs
    private const int DEFAULT_UNLOADED_INT_VALUE = -1;

    // Saved player prefs key for the existing xp
    private const string CURRENT_XP_PLAYER_PREF_KEY = "current_xp";

    private const int XP_REDUCTION_LEVEL_MAX = 3;

    #endregion 

	#region Public Variables

	//XP for items
	public static int basic_coin_xp                      = 1;
	public static int silver_coin_xp                     = 2;
	public static int special_non_silver_coin_xp         = 2;
	public static int prize_coin_xp                      = 5;
	
	// Caps for coins
	// Level caps will be used to determine which XP values are too high (ie too much power over a short time frame)
	// These level caps indicate the levels that pertain to these coin XP values
	
	// Coin fountain caps off at level 7
	public static int min_level_gc_coin      = 7;
	
	// Minigames
	public static int min_level_15_xp_coin   = 5;
	public static int min_level_30_xp_coin   = 12;
	public static int min_level_50_xp_coin   = 18;
	public static int min_level_75_xp_coin   = 50;
	public static int min_level_100_xp_coin  = 75;

	/// <summary>
	/// With these defaults, level 2 needs 40 XP, level 3 needs 100, level 4 needs 160 and level 5
	/// needs 220; later steps are ceil(previous * 1.02 + 80), so level 6 needs 305.
	/// </summary>
	public static int s_starting_level_req = 40;				// Level 2 xp requirement
	public static int s_level_req_early_addition = 60;		// amount added to the xp requirement during early game
	public static int highest_early_level = 3;	// the highest level xp requirement gets increased by simple addition
	
	public static float level_req_increase_coefficient = 80;			// the level req = (1.02)levelreq + 80
	public static float level_req_increase_multiplier = 1.02f;		// Same as above, 1.02 * previous level + 80
	
	private bool m_should_show_plus_one_regen_popup = false;
	
	#endregion
	
	#region Private Variables

    /// <summary>
    /// Used to ensure the progression is only loaded once
    /// </summary>
    private static bool s_loaded_progression = false;

    private int m_previous_level_req;
    private bool m_waiting_for_level_up_popup;
    private bool m_waiting_for_plus_one_regen_popup;
    private LevelBonusManager m_level_bonus_manager;
    private OfferWallManager m_offerwall_manager;

    /// <summary>
    /// Starts at -1, so CurrentXP and CurrentLevel read -1 until the progression has been loaded.
    /// </summary>
    private static readonly EZData.Property<int> _privateCurrentXPProperty = new EZData.Property<int>(DEFAULT_UNLOADED_INT_VALUE);
    public static EZData.Property<int> CurrentXPProperty { get { return _privateCurrentXPProperty; } }
    public static int CurrentXP { get { return CurrentXPProperty.GetValue(); } private set { CurrentXPProperty.SetValue(value); } }

    private static readonly EZData.Property<int> _privateCurrentLevelProperty = new EZData.Property<int>(DEFAULT_UNLOADED_INT_VALUE);
    public static EZData.Property<int> CurrentLevelProperty { get { return _privateCurrentLevelProperty; } }
    public static int CurrentLevel { get { return CurrentLevelProperty.GetValue(); } private set { CurrentLevelProperty.SetValue(value); } }

    private static readonly EZData.Property<int> _privateNextLevelXPRequirementProperty = new EZData.Property<int>(40);
    public static EZData.Property<int> NextLevelXPRequirementProperty { get { return _privateNextLevelXPRequirementProperty; } }
    public static int NextLevelXPRequirement { get { return NextLevelXPRequirementProperty.GetValue(); } private set { NextLevelXPRequirementProperty.SetValue(value); } }

    private static readonly EZData.Property<float> _privateLevelProgressProperty = new EZData.Property<float>();
    public static EZData.Property<float> LevelProgressProperty { get { return _privateLevelProgressProperty; } }
    public static float LevelProgress { get { return LevelProgressProperty.GetValue(); } private set { LevelProgressProperty.SetValue(value); } }

    private static readonly EZData.Property<int> _privateLevelProgressPercentageProperty = new EZData.Property<int>();
    public static EZData.Property<int> LevelProgressPercentageProperty { get { return _privateLevelProgressPercentageProperty; } }
    public static int LevelProgressPercentage { get { return LevelProgressPercentageProperty.GetValue(); } private set { LevelProgressPercentageProperty.SetValue(value); } }

    private static readonly EZData.Property<string> _privateLevelBonusSpriteNameProperty = new EZData.Property<string>();
    public static EZData.Property<string> LevelBonusSpriteNameProperty { get { return _privateLevelBonusSpriteNameProperty; } }
    public static string LevelBonusSpriteName { get { return LevelBonusSpriteNameProperty.GetValue(); } private set { LevelBonusSpriteNameProperty.SetValue(value); } }

    private static readonly EZData.Property<bool> _privateLevelUpPopupActiveProperty = new EZData.Property<bool>();
    public static EZData.Property<bool> LevelUpPopupActiveProperty { get { return _privateLevelUpPopupActiveProperty; } }
    public static bool LevelUpPopupActive { get { return LevelUpPopupActiveProperty.GetValue(); } private set { LevelUpPopupActiveProperty.SetValue(value); } }

    private static readonly EZData.Property<bool> _privatePlusOneRegenPopupActiveProperty = new EZData.Property<bool>();
    public static EZData.Property<bool> PlusOneRegenPopupActiveProperty { get { return _privatePlusOneRegenPopupActiveProperty; } }
    public static bool PlusOneRegenPopupActive { get { return PlusOneRegenPopupActiveProperty.GetValue(); } private set { PlusOneRegenPopupActiveProperty.SetValue(value); } }
	
	#endregion

	#region Class Events

	public static event System.Action<int, int> on_level_change_event = null;
	
	#endregion

    #region Properties

    public static string CurrentLevelString { get { return CurrentLevel.ToString("D3"); } }

    #endregion

	#region Initialization

	/// <summary>
	/// Platform values must be set before load_progression, because the level is rebuilt from them;
	/// an unknown platform keeps the field defaults.
	/// </summary>
	public void init( LevelBonusManager level_bonus_manager, OfferWallManager offerwall_manager )
	{
        SessionManager.on_application_pause_event += on_application_pause;
        SessionManager.on_application_quit_event += on_application_quit;

		// Initialize caps here
		// These caps are for the various levels of the coin (C = silver coin, G = gold coin, etc
		
		// Non-HD (iPhone/Android) xp caps are as follows:
		if ( Platforms.platform == Platform.IOS )
		{
			min_level_15_xp_coin  = 5;
			min_level_30_xp_coin   = 12;
			min_level_50_xp_coin   = 18;
			min_level_75_xp_coin  = 50;
			min_level_100_xp_coin = 75;
			min_level_gc_coin   = 7;
			NextLevelXPRequirement = 40;                 // Level 2 xp requirement
			s_starting_level_req = 40;              // Level 2 xp requirement
			highest_early_level = 3;
			s_level_req_early_addition = 60;        // amount added to the xp requirement during early game
			level_req_increase_coefficient = 80;    // the level req = (1.02)levelreq + 80
			level_req_increase_multiplier = 1.02f;  // Same as above, 1.02 * previous level + 80
		}
		else if( Platforms.platform == Platform.AMAZON )
		{
			min_level_15_xp_coin  = 5;
			min_level_30_xp_coin   = 12;
			min_level_50_xp_coin   = 18;
			min_level_75_xp_coin  = 50;
			min_level_100_xp_coin = 75;
			min_level_gc_coin   = 7;
			NextLevelXPRequirement = 50;                 // Level 2 xp requirement
			highest_early_level = 3;
			s_starting_level_req = 50;              // Level 2 xp requirement
			s_level_req_early_addition = 60;        // amount added to the xp requirement during early game
			level_req_increase_coefficient = 110;    // the level req = (1.025)levelreq + 110
			level_req_increase_multiplier = 1.025f; // Same as above, 1.025 * previous level + 110
		}
		else if ( Platforms.platform == Platform.ANDROID ) // Androids
		{
			min_level_15_xp_coin  = 5;
			min_level_30_xp_coin   = 12;
			min_level_50_xp_coin   = 18;
			min_level_75_xp_coin  = 50;
			min_level_100_xp_coin = 75;
			min_level_gc_coin   = 7;
			NextLevelXPRequirement = 40;                 // Level 2 xp requirement
			s_starting_level_req = 40;              // Level 2 xp requirement
			highest_early_level = 3;
			s_level_req_early_addition = 60;        // amount added to the xp requirement during early game
			level_req_increase_coefficient = 80;    // the level req = (1.02)levelreq + 80
			level_req_increase_multiplier = 1.02f;  // Same as above, 1.02 * previous level + 80
		}
		else
		{
			Debug.LogWarning( "Could not find platform.", this );
		}
		
		load_progression();

		m_level_bonus_manager = level_bonus_manager;
		// The level bonus manager is used after this point, so it must be passed in non-null.
		m_level_bonus_manager.update_level_bonus( CurrentLevel, false );
		
		m_offerwall_manager = offerwall_manager;

		LevelBonusSpriteName = m_level_bonus_manager.get_current_bonus_sprite_name();
		recalculate_current_level_progress();
	}

    private void load_progression()
    {
        // The flag is static, so a second Progression instance reuses the already loaded values
        // instead of reading prefs again.
        if (s_loaded_progression == true)
        {
            loading_determine_level_and_level_reqs(CurrentXP);
            return;
        }

        CurrentXP = PlayerPrefs.GetInt(CURRENT_XP_PLAYER_PREF_KEY, 0);
        loading_determine_level_and_level_reqs(CurrentXP);

        s_loaded_progression = true;
    }
    
	#endregion
	
	#region Public functions
	
	public void enqueue_regen_limit_popup()
	{
		m_should_show_plus_one_regen_popup = true;
	}
	
	#endregion
	
	#region Private functions

	private void recalculate_current_level_progress() 
	{
		// This is the fraction of the way from the previous threshold to the next one. For
		// example, 70 XP between 40 and 100 gives 0.5 and 50 percent.
		LevelProgress = (float)(CurrentXP - m_previous_level_req) / (float)(NextLevelXPRequirement - m_previous_level_req);
		LevelProgressPercentage = Mathf.FloorToInt(LevelProgress * 100);
	}
	
	#endregion
	
	/// <summary>
	/// At level 3 and below, any positive gain becomes 1 XP. Below level 15 it is clamped to 1 to
	/// 4. Zero or negative input always gives 0.
	/// </summary>
	public int apply_xp_cap( int xp )
	{
		if ( xp < 1 )
		{
			return 0;
		}
		
		// Apply caps here
		if ( CurrentLevel <= XP_REDUCTION_LEVEL_MAX )
		{
			return 1;
		}
		else if ( CurrentLevel < 15 )
		{
			// cap to 4 xp max for level < 15
			return Mathf.Clamp(xp, 1, 4);
		}
		
		// Return levels unaffected by caps
		return xp; 
	}
	
	public void Add_XP(int xp, bool use_xp_cap)
	{
            if (use_xp_cap)
            {
                xp = apply_xp_cap(xp);
            }

            // The level is kept before adding XP, so the change event can report both the new and
            // the old level.
            int current_level = CurrentLevel;

            CurrentXP = CurrentXP + xp; //Add XP.  use the function to check for an increase in level

            int level_up_count = 0;

            float current_experience = CurrentXP; //convert to float, because this number can be gigantic
            // One large gain can cross several thresholds. Only the first level-up plays effects
            // and the rest are applied silently. Each pass saves XP.
            while (current_experience >= NextLevelXPRequirement)
            {
                if (level_up_count == 0)
                {
                    level_up();
                }
                else
                {
                    level_up_without_effects();
                }
                save_xp();
                ++level_up_count;
            }

		if( CurrentLevel != current_level && on_level_change_event != null )
		{
			on_level_change_event(CurrentLevel, current_level);
		}

		recalculate_current_level_progress();
	}
	
	/// <summary>
	/// Rebuilds the level from total XP using the same thresholds as levelling up, so a saved XP
	/// value alone is enough to restore the level.
	/// </summary>
	private void loading_determine_level_and_level_reqs(int experience)
	{
		m_previous_level_req = 0;
		NextLevelXPRequirement = s_starting_level_req;

		int level = 1;
		for(; level <= highest_early_level; ++level)
		{
			if( experience < NextLevelXPRequirement )
			{
				CurrentLevel = level;
				return;
			}
			m_previous_level_req = NextLevelXPRequirement;
			NextLevelXPRequirement += s_level_req_early_addition;
		}

		while( experience >= NextLevelXPRequirement )
		{
			m_previous_level_req = NextLevelXPRequirement;
			// Each threshold is rounded up after growth. For example, 220 gives ceil(220 * 1.02 +
			// 80) = 305.
			NextLevelXPRequirement = (int)Mathf.Ceil( ((NextLevelXPRequirement * level_req_increase_multiplier) + level_req_increase_coefficient) );
			++level;
		}
		CurrentLevel = level;
	}

	private void set_level_req_when_leveling_up()
	{
		// The level has already been incremented here, so the + 1 makes the early additive steps
		// match the loading loop.
		if( CurrentLevel <= highest_early_level + 1 )
		{
			m_previous_level_req = NextLevelXPRequirement;
			NextLevelXPRequirement += s_level_req_early_addition;
		}
		else
		{
			m_previous_level_req = NextLevelXPRequirement;
			NextLevelXPRequirement = (int)Mathf.Ceil(NextLevelXPRequirement * level_req_increase_multiplier + level_req_increase_coefficient);
		}
	}

	private void level_up_without_effects()
	{
		++CurrentLevel;
		recalculate_current_level_progress();
		set_level_req_when_leveling_up();

		m_level_bonus_manager.update_level_bonus( CurrentLevel, false );
	}

	private void level_up()
	{
		StartCoroutine( level_up_coroutine() );
	}

	/// <summary>
	/// Level, threshold and bonus update before the first yield, so the Add_XP loop sees the new
	/// threshold straight away; only the sprite name waits.
	/// </summary>
	private IEnumerator level_up_coroutine()
	{
		// Lvl 1 -> 2 is a special case that must complete a task in the tutorial
		if ( CurrentLevel == 1 )
		{
			GameObject level_up_script = TutorialPromptManager.get_instance().get_leveling_up_prompt();
			if( level_up_script != null )
			{
				level_up_script.SetActive(true);
			}
		}

		// Draw level up message
		draw_level_up_message(); // This happens on EVERY level up

        ++CurrentLevel;

		recalculate_current_level_progress();
		set_level_req_when_leveling_up();
		
		if( CurrentLevel == 4 && Application.internetReachability != NetworkReachability.NotReachable ) // tapjoy event
		{
			m_offerwall_manager.action_complete(AppIDs.TapJoyActionID);
		}

		// Give level bonuses and draw them
		m_level_bonus_manager.give_level_bonus();
		
		// Update level bonus
		m_level_bonus_manager.update_level_bonus( CurrentLevel, false );
        
		// Wait while score sequence is playing
		yield return new WaitForSeconds(1.25f);

		LevelBonusSpriteName = m_level_bonus_manager.get_current_bonus_sprite_name();
	}

	private void Update()
	{
        // The regen popup and interstitial are held back until the level-up popup has closed, so
        // the two popups never overlap.
        if (m_waiting_for_level_up_popup == true && LevelUpPopupActive == false)
        {
            if( m_should_show_plus_one_regen_popup )
            {
                m_should_show_plus_one_regen_popup = false;
                draw_plus_one_regen_message();

                if( AdSystem.is_valnero_supported() )
                {
                    State.s_ad_system_script.show_valnero_interstitial( AppIDs.ValneRoPlusOneRegen, false );
                }
            }

            m_waiting_for_level_up_popup = false;
        }
        
        // The rate-us dialog is shown only after the regen popup closes.
        if (m_waiting_for_plus_one_regen_popup == true && PlusOneRegenPopupActive == false)
        {
            if(State.s_ad_system_script)
            {
                State.s_ad_system_script.show_rate_us_dialog();
            }

            m_waiting_for_plus_one_regen_popup = false;
        }
	}

    private void draw_level_up_message()
    {
		State.s_sound_script.play_sfx(Sound.SoundFX.LevelUp);
        LevelUpPopupActive = true;
        m_waiting_for_level_up_popup = true;
    }
	
	public void draw_plus_one_regen_message()
	{
		State.s_sound_script.play_sfx(Sound.SoundFX.PrizeReceived);
		PlusOneRegenPopupActive = true;
		m_waiting_for_plus_one_regen_popup = true;
	}
	
	#region Respond to Platform Messages

    private void on_application_pause(bool session_ending)
    {
        save_xp();
    }

    private void on_application_quit()
    {
        save_xp();
    }

	#endregion

	#region Save XP
	
	/// <summary>
	/// Save the calculated XP to player prefs 
	/// </summary>
	private void save_xp()
	{
        if (CurrentXP < 0)
        {
            Debug.LogError("Player XP is less than 0", this);
            CurrentXP = 0;
        }

        // Saving never lowers the stored XP, and negative values are clamped to 0 first.
        int current_xp_pref_value = PlayerPrefs.GetInt(CURRENT_XP_PLAYER_PREF_KEY, 0);
        if (current_xp_pref_value < 0)
        {
            Debug.LogError("PlayerPref current_xp is less than 0", this);
            current_xp_pref_value = 0;
        }

        if (CurrentXP < current_xp_pref_value)
        {
            Debug.LogError("Tried to save XP lower then the PlayerPref", this);
            return;
        }

		PlayerPrefs.SetInt(CURRENT_XP_PLAYER_PREF_KEY, CurrentXP);
	}
	
	#endregion

	#region  Levelup Cheat

	public void INCREASE_LEVEL_CHEAT( int levels )
	{
		for ( int i = 0; i < levels; ++i )
		{
			increase_level_cheat();
		}
	}
	
	private void increase_level_cheat()
	{
		// This adds exactly the XP still missing to reach the next level, so each call raises the
		// level by one, with the normal level-up effects.
		int difference = Mathf.CeilToInt( NextLevelXPRequirement ) - CurrentXP; // How much experience is needed to get to the next level, take this away from current xp
		Add_XP( difference, false); // will automagically increase the level for us
	}

	#endregion
}
