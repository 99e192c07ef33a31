/*
 * Moves a pair of coin walls along local z through a four-state cycle. Start parks them at the
 * inactive z and hides them. activate shows them and starts Rising, and Update moves them to the
 * active z, times the Active phase, then lowers and hides them. The frame timestamp and pause flag
 * are static, so pausing affects every wall.
 */
using UnityEngine;
using System.Collections;

public class CoinWall : MonoBehaviour {
	public static string COIN_WALL_ID = "/Machine/Coin_Walls";
	[SerializeField] GameObject m_coin_wall_left;
	[SerializeField] GameObject m_coin_wall_right;
	[SerializeField] PlatformFloat m_active_position_z;
	[SerializeField] PlatformFloat m_inactive_position_z;
	float WALL_MOVE_SPEED = 1f;
	float ACTIVATION_SOUND_DELAY = 0.5f;
	
	static float s_last_frame_time = 0;
	static bool  s_paused_timer = false;
	float        m_delta_accumulator = 0;
	
	public enum WallState {
		Rising,
		Lowering,
		Active,
		Inactive
	}
	
	WallState m_state = WallState.Inactive;
	
	void Start() {
		Vector3 clone = transform.localPosition;
		clone.z = m_inactive_position_z.Value;
		transform.localPosition = clone;
		
		m_coin_wall_left.SetActive(false);
		m_coin_wall_right.SetActive(false);
	}
	
	public void activate() {
		StartCoroutine(activate_coroutine());
	}
	
	IEnumerator activate_coroutine() {
		m_state = WallState.Rising;
		
		m_coin_wall_left.SetActive(true);
		m_coin_wall_right.SetActive(true);
		
		s_last_frame_time = Time.time;
		m_delta_accumulator = 0f;
		
		// The barrier sound plays half a second into the rise.
		yield return new WaitForSeconds( ACTIVATION_SOUND_DELAY );
			
		State.s_sound_script.play_sfx( Sound.SoundFX.Barriers );
	}
	
	public void deactivate() {
		m_state = WallState.Lowering;
		
		State.s_sound_script.play_sfx( Sound.SoundFX.Barriers );
	}
	
	void Update() {
		if (m_state == WallState.Inactive || s_paused_timer) {
			return;
		}
		
		// Counts seconds since activate, rise time included; the static timestamp is reset at the
		// end of each Update.
		m_delta_accumulator += Time.time - s_last_frame_time;
			
		Vector3 clone = transform.localPosition;
			
		switch(m_state) {
		case WallState.Rising:
			// Rising decreases z; at speed 1 and deltaTime 0.02 the wall moves 0.02 per frame and
			// snaps to the active z instead of passing it.
			float z_step = (Time.deltaTime * WALL_MOVE_SPEED);
			float position = transform.localPosition.z - z_step;
				
			if (position <= m_active_position_z.Value) {
				clone.z = m_active_position_z.Value;
				transform.localPosition = clone;
				m_state = WallState.Active;
			}
			else {
				clone.z = position;
				transform.localPosition = clone;
			}
			
			break;
		
		case WallState.Lowering:
			z_step = (Time.deltaTime * WALL_MOVE_SPEED);
			position = transform.localPosition.z + z_step;
				
			if (position >= m_inactive_position_z.Value) {
				clone.z = m_inactive_position_z.Value;
				transform.localPosition = clone;
				m_state = WallState.Inactive;
				
				m_coin_wall_left.SetActive(false);
				m_coin_wall_right.SetActive(false);
			}
			else {
				clone.z = position;
				transform.localPosition = clone;
			}
			
			break;
			
		case WallState.Active:
			// A table value of 10 lowers the walls on the first frame the accumulator exceeds 10
			// seconds.
			if (m_delta_accumulator > State.BONUS_BARRIER_DURATION[State.s_coin_walls_bonus_index]) {
				deactivate();
			}
	
		break;
		}
		
		s_last_frame_time = Time.time;
	}
	
	/// <summary>
	/// Resetting the timestamp on resume keeps paused time out of every wall's accumulator.
	/// </summary>
	public static void pause_timer(bool on_off) {
		s_paused_timer = on_off;
		if (!s_paused_timer) {
			s_last_frame_time = Time.time;
		}
	}
}
