using UnityEngine;

public class TimerWithUpdateLoop : TimerBase
{
	int m_time_left_last_frame;

	#region ---  monobehavior
	// ---------------------------------------------------------------
	void Update()
	{
		if (m_timer_active == false)	// not active -- eject
		{
			return;
		}
		
		// Dividing by timeScale turns scaled frame time back into real time; a timeScale of 0
		// means the game is paused, so no time passes.
		float curr_time_change = Time.timeScale > 0f ? Time.deltaTime/Time.timeScale : 0f;		// regardless of time scale, you should always have realtime passed
		
		add_time(-curr_time_change);
		
		if (get_time() <= 0f)
		{
			// Calls the overridable timer_ran_out, so subclasses such as PuzzleTimer get their
			// callback here.
			timer_ran_out();
		}
		else
		{
			// update only when time changes by second; much cheaper
			int int_time = (int)get_time();
			// Refreshes the text only when the whole-second value changes instead of every frame.
			if (m_time_left_last_frame != int_time)
			{
				update_timer_text();
				m_time_left_last_frame = int_time;
			}
			
			// update save time
			m_time_until_next_save -= curr_time_change;
			if (m_time_until_next_save <= 0 )
			{
				m_time_until_next_save = m_player_pref_saving_interval;
				save_timer();
			}
		}
	}
	#endregion

}
