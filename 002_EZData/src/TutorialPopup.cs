/*
 * Decides whether to show one of three one-time tips from the coin count and drop count passed to
 * check_tutorial. Each tip is shown through a prompt from TutorialPromptManager. A flag for each
 * tip is kept in PlayerPrefs and loaded by awake_tutorial_popup, which must run before
 * check_tutorial for those flags to count.
 */
using UnityEngine;

public class TutorialPopup : MonoBehaviour
{
	/// <summary>
	/// Passed as collected_coin_count to ask about the single-drop tip; the other two tips are
	/// reached with counts 3 and 4.
	/// </summary>
	public const int SINGLE_DROP_TIP = -1;
	const int TRIPLE_COIN_TIP = 3;
	const int COIN_ATTACK_TIP = 4;
	
	int m_num_single_drops = 0;
	int m_num_triple_coins = 0;
	int m_got_single_drop_tip_once = 0;
	int m_got_triple_coin_once= 0;
	int m_got_coin_attack_once = 0;

	float m_num_seconds_delay = 0.25f;
	/// <summary>
	/// Time the last tip was shown; it is static, so every instance shares it, and starting at 0
	/// also blocks tips in the first 0.25 s after startup.
	/// </summary>
	static float m_pause_start = 0;

	private void Awake()
	{
		State.s_tutorial_popup_script = this;
	}
	
	public void awake_tutorial_popup()
	{
		// Get Player Prefs
		m_got_single_drop_tip_once 	= PlayerPrefs.GetInt("got_single-drop_tip_once", 0);
		m_got_triple_coin_once 		= PlayerPrefs.GetInt("got_triple-coin_once", 0);
		m_got_coin_attack_once		= PlayerPrefs.GetInt("got_coin-attack_once", 0);
		
		// Player already knows how to do these on iPad/iPhone
		if (Platforms.platform == Platform.IPAD || Platforms.platform == Platform.IPHONE)
		{
			// These values aren't written to PlayerPrefs; they are set again on each call.
			m_got_triple_coin_once = 1;
			m_got_coin_attack_once = 1;
		}
	}
	
	public bool check_tutorial(int collected_coin_count, int dropped_coin_count)
	{
		// Counts above 4 are clamped, so 4 or more coins lead to the coin-attack tip, 3 to the
		// triple-coin tip, and 0 to 2 to no tip.
		if (collected_coin_count > 4)
			collected_coin_count = 4;
		
		switch (collected_coin_count)
		{
			case SINGLE_DROP_TIP:
				if (m_got_single_drop_tip_once == 0)
				{
					if (dropped_coin_count != 1)
					{
						// User wants to collect more than one; 
						// Permanently stop the pop up
						m_got_single_drop_tip_once = 1;
						PlayerPrefs.SetInt("got_single-drop_tip_once", 1);
						return false;
					}
					
					// The counter isn't reset when a display fails, so every single drop after the
					// fifth retries the tip until it shows.
					if ((++m_num_single_drops) >= 5) // User has tried to make single drops five times
					{
						return display_single_drop_tip();
					}
				}
				break;
			
			case TRIPLE_COIN_TIP:
				if (m_got_triple_coin_once == 0)
				{
					m_num_triple_coins++;
					
					// On iPad and iPhone awake_tutorial_popup sets the flag to 1, so this branch
					// runs there only if that method hasn't been called.
					if(Platforms.platform == Platform.ANDROID)
					{
						if (m_num_triple_coins >= 3 && Progression.CurrentLevel >= 3)
						{
							return display_triple_coin_tip();
						}
					}
					else if( Platforms.platform == Platform.IPAD)
					{
						if (m_num_triple_coins >= 3 )
						{
							return display_triple_coin_tip();
						}
					}
					else if( Platforms.platform == Platform.IPHONE)
					{
						if (m_num_triple_coins >= 3 && Progression.CurrentLevel >= 3)
						{
							return display_triple_coin_tip();
						}
					}
					else 
					{
						Debug.LogWarning("Could not find platform.", this);
					}
				}
				break;
			
			case COIN_ATTACK_TIP:
				if (m_got_coin_attack_once == 0)
				{					
					return display_coin_attack_tutorial();
				}
				break;
		}
		
		return false;
		
	}
	
	private bool display_single_drop_tip()
	{
		// A tip within m_num_seconds_delay of the last shown one is refused; the caller gets false
		// and the flag stays 0, so the tip can show later.
		if( Time.realtimeSinceStartup - m_pause_start <= m_num_seconds_delay )
		{
			return false;
		}
		
		GamePausedPromptBinding a_try_tapping_prompt = TutorialPromptManager.get_instance().get_try_tapping_prompt();
		if( a_try_tapping_prompt == null )
		{
			return false;
		}
		
		m_pause_start = Time.realtimeSinceStartup;
		a_try_tapping_prompt.gameObject.SetActive(true);
		a_try_tapping_prompt.activate( m_pause_start, m_num_seconds_delay );
		// The flag is set and saved only after the prompt is active, so a missing prompt leaves
		// the tip available.
		m_got_single_drop_tip_once = 1;
		PlayerPrefs.SetInt("got_single-drop_tip_once", 1);
		
		return true;
	}
	
	
	private bool display_triple_coin_tip()
	{
		if( Time.realtimeSinceStartup - m_pause_start <= m_num_seconds_delay )
		{
			return false;
		}
		
		GamePausedPromptBinding a_double_triple_prompt = TutorialPromptManager.get_instance().get_double_triple_prompt();
		if( a_double_triple_prompt == null )
		{
			return false;
		}
		
		m_pause_start = Time.realtimeSinceStartup;
		a_double_triple_prompt.gameObject.SetActive(true);
		a_double_triple_prompt.activate( m_pause_start, m_num_seconds_delay );
		m_got_triple_coin_once = 1;
		PlayerPrefs.SetInt("got_triple-coin_once", 1);
		
		return true;
	}
	
	private bool display_coin_attack_tutorial()
	{		
		if (Time.realtimeSinceStartup - m_pause_start <= m_num_seconds_delay)
		{
			return false;
		}
		
		GamePausedPromptBinding a_coin_attack_prompt = TutorialPromptManager.get_instance().get_coin_attack_prompt();
		if (a_coin_attack_prompt == null)
		{
			return false;
		}
		
		m_pause_start = Time.realtimeSinceStartup;
		a_coin_attack_prompt.gameObject.SetActive(true);
		a_coin_attack_prompt.activate(m_pause_start, m_num_seconds_delay);
		m_got_coin_attack_once = 1;
		PlayerPrefs.SetInt("got_coin-attack_once", 1);
		
		return true;
	}
}
