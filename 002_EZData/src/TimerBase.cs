/*
 * Holds a countdown in seconds that is loaded from and saved to PlayerPrefs as a whole number
 * under m_player_pref_key. Each text refresh raises on_timer_text_update_event with an MM:SS
 * string. init must run first because it loads the stored value, and save_timer refuses to run
 * before that load. Subclasses do the ticking and call timer_ran_out, which resets, stops and
 * saves the timer.
 */
using System;
using UnityEngine;

// ---------------------------------------------------------------
public class TimerBase : MonoBehaviour
{
	public event Action<string> on_timer_text_update_event;
	
	[SerializeField]
	float m_default_time = 1800.0f;
	
	[SerializeField]
	string m_player_pref_key = string.Empty;
	
	[SerializeField]
	protected int m_player_pref_saving_interval = 60;
	
	/// <summary>
	/// Seconds left; starts from the stored value, which is 0 when nothing was saved, not
	/// m_default_time.
	/// </summary>
	float m_time = 0.0f;
	/// <summary>
	/// Seconds until the next periodic save; the loop subclasses count it down and refill it from
	/// m_player_pref_saving_interval.
	/// </summary>
	protected float m_time_until_next_save;
	
	protected bool m_timer_active = false;
	
	bool m_loaded_data = false;
	
	#region ---  init
	// ---------------------------------------------------------------
	public virtual void init()
	{
		m_time_until_next_save = m_player_pref_saving_interval;
		load_timer();
	}
	
	public void load_timer()
	{
		if (m_loaded_data == true)
		{
			Debug.LogError(gameObject.name + ": Trying to load timer more than once", this);
			return;
		}
		
		m_loaded_data = true;
		
		m_time = PlayerPrefs.GetInt(m_player_pref_key, 0);
		update_timer_text();
	}
	
	public void save_timer()
	{
		if (m_loaded_data == false)
		{
			Debug.LogError(gameObject.name + ": Trying to save before load", this);
			return;
		}
		
		// The fraction is dropped, so 59.9 seconds left is saved as 59.
		int curr_time = (int)get_time();
		PlayerPrefs.SetInt(m_player_pref_key, curr_time);
	}
	#endregion
	
	
	#region ---  Timer Callback
	// ---------------------------------------------------------------
	/// <summary>
	/// Called when the timer runs out
	/// Only called if you inherit from TimerWithCoroutineLoop or TimerWithUpdateLoop  
	/// override as needed 
	/// </summary>
	public virtual void timer_ran_out()
	{
		// The default is saved after the reset, so the next load_timer starts from m_default_time.
		reset_timer();
		set_timer_active(false);
		save_timer();
	}
	#endregion

	#region ---  Getters and Setters
	// ---------------------------------------------------------------
	public float get_time()
	{
		return m_time;
	}

	public void set_timer_active(bool active)
	{
		m_timer_active = active;
	}
	
	/// <summary>
	/// Reset the Timer to its default
	/// </summary>
	// ---------------------------------------------------------------
	public void reset_timer()
	{
		m_time = m_default_time;
		update_timer_text();
	}
	
	/// <summary>
	/// Zero the timer
	/// </summary>
	// ---------------------------------------------------------------
	public void skip_timer()
	{
		// Activating with 0 left makes a loop subclass call timer_ran_out on its next tick; the
		// text isn't refreshed here.
		m_time = 0.0f;
		set_timer_active(true);	// activate timer
	}
	
	/// <summary>
	/// Includes negative times
	/// </summary>
	// ---------------------------------------------------------------
	public void add_time(float time_to_add)
	{
		// Zero is skipped so no text event fires when nothing changed.
		if (time_to_add == 0f)
			return;
		
		m_time += time_to_add;
		update_timer_text();
	}
	#endregion

	#region ---  Update Timer Text
	// ---------------------------------------------------------------
	public void update_timer_text()
	{
		if (on_timer_text_update_event != null)
		{
			string display_string = format_seconds_to_4_digit_timer(get_time());
			on_timer_text_update_event(display_string);
		}
	}
	
	// ---------------------------------------------------------------
	public static string format_seconds_to_4_digit_timer(float seconds_float)
	{
		// Fractions are dropped first; e.g. 125.7 becomes 125, which is 2 minutes and 5 seconds,
		// shown as 02:05. Minutes aren't capped, so 6000 gives 100:00.
		int seconds_int = (int)seconds_float;
		int min = seconds_int/60;
		int sec = seconds_int%60;
		return (min.ToString().PadLeft(2, "0"[0]) + ":" + sec.ToString().PadLeft(2, "0"[0]));
	}
	#endregion
}
