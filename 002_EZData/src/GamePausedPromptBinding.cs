/*
 * Resumes a paused game when this prompt is tapped, but only after a minimum delay has passed
 * since the pause began.
 */
using UnityEngine;

public class GamePausedPromptBinding : MonoBehaviour
{	

	private float m_pause_start;
	
	// Enforce a delay to avoid improper double tap resume
	private float m_num_seconds_delay = 0.25f;
  public void activate(float pause_start, float num_seconds_delay)
  {
		m_pause_start = pause_start;
		m_num_seconds_delay = num_seconds_delay;
  }
	
	private void OnClick()
  {
		// Real time is used because scaled time stands still at time scale zero; paused at 10.0
		// with a 0.25 delay, a tap at 10.1 is ignored.
		if (MathHelper.is_zero(Time.timeScale) &&
			Time.realtimeSinceStartup - m_pause_start >= m_num_seconds_delay)
		{
			State.resume_default_game_speed();
			gameObject.SetActive(false);
			State.s_paused = false;
		}
  }
}
