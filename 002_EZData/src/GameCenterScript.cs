/*
 * Keeps an on/off switch for Game Center in PlayerPrefs and mirrors it into a static EZData
 * Property that views can observe. Awake registers the instance in State, subscribes to the
 * session pause event, reads the saved flag and starts authentication when it is on. Toggling
 * flips the flag and saves it, and achievement work in Update_Game_Center_Stuff runs only once
 * m_player_authenticated is true.
 */
using UnityEngine;

using EZData;

public class GameCenterScript : MonoBehaviour
{
    /*****************
	 * 	CONSTANTS
	*******************/
    private const string GAME_CENTER_ENABLED_PLAYER_PREF_KEY = "gc_on";

    /*****************
	 * 	INSTANCE DATA
	*******************/
    private bool m_player_authenticated = false;

    /// <summary>
    /// Static, so every instance and every bound view share one enabled flag.
    /// </summary>
    private static readonly Property<bool> _privateGameCenterEnabledProperty = new Property<bool>();
    public static Property<bool> GameCenterEnabledProperty { get { return _privateGameCenterEnabledProperty; } }
    public static bool GameCenterEnabled
    {
        get
        {
            return GameCenterEnabledProperty.GetValue();
        }
        private set
        {
            GameCenterEnabledProperty.SetValue(value);
        }
    }
	
	private void Awake()
	{
		State.s_game_center_script = this;
		SessionManager.on_application_pause_event += on_application_pause;
        // GetInt returns 0 for a missing key, so a first run starts with Game Center off.
        GameCenterEnabled = PlayerPrefs.GetInt(GAME_CENTER_ENABLED_PLAYER_PREF_KEY) == 1;
        if (GameCenterEnabled)
        {
            authenticatePlayer();
        }

	}
	
	public void toggle_game_center_enabled_state()
	{
		// Without network the toggle is refused, and both the flag and the saved preference stay
		// unchanged.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f, false, false);
			return;
		}
        GameCenterEnabled = !GameCenterEnabled;
        PlayerPrefs.SetInt(GAME_CENTER_ENABLED_PLAYER_PREF_KEY, GameCenterEnabled ? 1 : 0);
        if (GameCenterEnabled)
        {
            if (!m_player_authenticated) authenticatePlayer();

        }
        else
        {
            // Turning the switch off only saves the flag and shows this message, because nothing
            // is torn down here.
            StatusMessage.show_message("Restart for this setting to take effect.", 3.0f, false, false);
        }
    }
	
	public void Update_Game_Center_Stuff()
	{
		if (!m_player_authenticated)
		{
			return;
		}
		
		initAchievements();

    }
	
	public void initAchievements()
	{
	}
	
	public void authenticatePlayer()
	{
	}
	
	public void ResetAchievements()
	{
	}
	
	public void updateCoinAchievements(int gc_objs_collected, bool initial_update)
	{
	}
	
	/*****************
	 * 	EXTERNAL USE FUNCTIONS
	*******************/
	
	public void updatePrizeAchievements(bool initial_update)		// must call this whenever a new prize is collected
	{
	}
	
	public void setIds()
	{
	}
	
	public void postScores()
	{
	}

	private void on_application_pause(bool session_ending)
    {
    }

}
