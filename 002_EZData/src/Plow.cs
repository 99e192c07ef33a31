/*
 * Moves the object back and forth along world z with Rigidbody.MovePosition on each physics step.
 * It reverses at the z limits and saves the game state each time a back stroke ends. init must run
 * first to cache the components, store State and scale the speed by game speed.
 */
using UnityEngine;

public class Plow : MonoBehaviour
{
	private enum PlowState
	{
		Back,
		Forward
	}
	[SerializeField] private float m_speed = 0.55f;		// speed multiplier
	/// <summary>
	/// The forward stroke goes down to m_min_z (0.43) and the back stroke goes up to m_max_z
	/// (1.48). A const field is not serialized.
	/// </summary>
	[SerializeField]  private const float m_min_z = 0.43f;
	[SerializeField]  private const float m_max_z = 1.48f;
	
	private Transform m_cached_transform;
	private Rigidbody m_cached_rigidbody;
	private Vector3 m_new_position;
	private State m_game_state;
	private PlowState m_current_state;
	
	public void init(State game_state, float game_speed)
	{
		m_game_state = game_state;
		
		m_cached_rigidbody = rigidbody;
		m_cached_transform = transform;
		
		m_cached_rigidbody.useConeFriction = false;
		
		m_new_position = m_cached_transform.localPosition;
		
		if (!MathHelper.is_zero(game_speed))
		{
			// With the default speed of 0.55 and a game speed of 1.1, the plow moves at 0.5 units
			// per second, and a game speed of zero leaves the speed unchanged.
			m_speed /= game_speed;
		}
	}
	
	void FixedUpdate()
	{
		m_new_position.z = m_cached_transform.position.z + Time.deltaTime * m_speed * ((m_current_state == PlowState.Forward) ? -1 : 1);
		m_cached_rigidbody.MovePosition(m_new_position);

		if (m_cached_transform.position.z <= m_min_z && m_current_state == PlowState.Forward)
		{
			m_current_state = PlowState.Back;
		}
		else if (m_cached_transform.position.z >= m_max_z && m_current_state == PlowState.Back)
		{
			m_current_state = PlowState.Forward;
			m_game_state.save_game_state();
		}
	}
	
}
