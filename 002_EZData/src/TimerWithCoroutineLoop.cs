/*
 * Counts the inherited timer down by one second of real time per step, in a coroutine that init
 * starts and that never ends.
 */
using System.Collections;
using UnityEngine;

public class TimerWithCoroutineLoop : TimerBase
{
	#region ---  init
	// ---------------------------------------------------------------
	public override void init()
	{
		base.init();
		StartCoroutine(timer_coroutine());
	}
	#endregion
	
	bool m_timer_coroutine_active = false;
	
	#region ---  Timer Coroutine
	// ---------------------------------------------------------------
	IEnumerator timer_coroutine()
	{
		// The flag makes any extra start of this coroutine end at once, so the timer isn't ticked
		// twice per second.
		if (m_timer_coroutine_active == true)
		{
			Debug.LogError("timer_coroutine is already active", this);
            yield break;
		}
		
		m_timer_coroutine_active = true;
		
		// The wait counts realtimeSinceStartup, so each step lasts one real second whatever the
		// timeScale is or becomes.
		float real_second = 1.0f;
		
		while (true)
		{
			float next_step = Time.realtimeSinceStartup + real_second;
			while (Time.realtimeSinceStartup < next_step)
			{
				yield return null;		// a real second
			}
			
			if (m_timer_active)
			{
				add_time(-1.0f);
				if (get_time() < 1f)
				{
					timer_ran_out();
				}
				// The old value is compared before the decrement, so with an interval of 60 the
				// save comes on the 61st active second.
				if ((m_time_until_next_save--) <= 0 )
				{
					m_time_until_next_save = m_player_pref_saving_interval;
					save_timer();
				}
			}
		}
	}
	#endregion
}
