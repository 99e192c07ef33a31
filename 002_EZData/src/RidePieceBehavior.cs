/*
 * Every second, sets the attached Rigidbody's mass and angular drag from the object's world Z
 * position. Mass is interpolated linearly between the two mass positions, and angular drag steps
 * between two values at a threshold.
 */
using UnityEngine;
using System.Collections;

public class RidePieceBehavior : MonoBehaviour
{
	private const float MASS_START_POSITION = 0.0898982f; // Z position
	private const float MASS_END_POSITION = -2.011883f;
	
	private const float STARTING_MASS = 17f;
	private const float ENDING_MASS = 6f;
	
	private const float DRAG_ENDING_POSITION = -1.798442f; // Z position
	private const float ANGULAR_DRAG_START = 15f;
	private const float ANGULAR_DRAG_END = 5f;
	
	Transform m_transform;
	Rigidbody m_rigid_body;

	void Awake()
	{
		m_transform = transform;
		m_rigid_body = rigidbody;
	}

	void Start()
	{
		StartCoroutine(update_physics_properties_coroutine());
	}
	
	IEnumerator update_physics_properties_coroutine()
	{
		while (true)
		{
			// Waiting first means the Rigidbody keeps its own settings for the first second.
			yield return new WaitForSeconds(1f);

			if (m_rigid_body == null)
			{
				Debug.LogError("Rigidbody is null!", this);
			}
			else
			{
				m_rigid_body.mass = calculate_mass(m_transform.position.z, MASS_START_POSITION, MASS_END_POSITION, STARTING_MASS, ENDING_MASS);
				m_rigid_body.angularDrag = calculate_angular_drag(m_transform.position.z, DRAG_ENDING_POSITION, ANGULAR_DRAG_START, ANGULAR_DRAG_END);
			}
		}
	}

	static float calculate_mass(float current_pos, float starting_pos, float ending_pos, float starting_mass, float ending_mass)
	{
		float diff = ending_pos - starting_pos;
		
		if (MathHelper.is_zero(diff))
		{
			return ending_mass;
		}
		
		// d is 0 at the start Z and 1 at the end Z, so a Z of about -0.961 gives d 0.5 and mass
		// 11.5. Only a floor of 0.1 is applied, so a Z above the start yields more than 17.
		float d = (current_pos - starting_pos) / diff;
		
		return Mathf.Clamp(starting_mass + d * (ending_mass - starting_mass), 0.1f, Mathf.Infinity);
	}

	static float calculate_angular_drag(float current_pos, float ending_pos_for_drag, float starting_angular_drag, float ending_angular_drag)
	{
		return current_pos >= ending_pos_for_drag ? starting_angular_drag : ending_angular_drag;
	}
}
