/*
 * Tilts each prize transform with the device accelerometer while the Prize screen is showing.
 * Start records the initial Euler angles and creates a 16-slot ring buffer. Each Update stores one
 * reading, averages the buffer into a unit direction and turns its offset from a base reading into
 * angles added to the initial ones. reset_accelerometer restores the initial rotations and rebases
 * on the current reading, so it relies on Start having run.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

public class RotatingPrizes : MonoBehaviour {
	private const float MAXIMUM_ROTATION = 60;
	[SerializeField] private Transform[] m_rotating_prizes;

	/// <summary>
	/// Reference reading that the smoothed direction is subtracted from; it starts as straight down
	/// and is replaced by reset_accelerometer.
	/// </summary>
	private Vector3 m_accelerometer_base_state = Vector3.down;
	private readonly Vector3 ACCELERATION_SCALE = new Vector3(180, 180, 0);

	private List<Vector3> m_initial_rotations = new List<Vector3>();
	private List<Vector3> m_accelerometer_dir_buffer;
	private int m_cur_accelerometer_buffer_index = 0;

	// avoid creating always the same object
	private static Vector3 m_current_acceleration = Vector3.zero;
	
	/// <summary>
	/// The Conditional attribute drops calls to this method from builds without UNITY_EDITOR.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_rotating_prizes == null)
		{
			Debug.LogError("Rotating prizes not hooked up!", this);
			return;
		}

		if(m_rotating_prizes.Length == 0)
			Debug.LogError("Rotating prizes is empty!", this);

		for(int i = 0; i < m_rotating_prizes.Length; i++)
		{
			if (m_rotating_prizes[i] == null)
				Debug.LogError("Rotating prize #" + i + " not hooked up!", this);
		}
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void Awake() {
	}
	
	private void Start() {
		// The buffer is zero-filled, so zero slots add nothing to the summed direction until it
		// has filled; once full it covers the last 16 frames.
		m_accelerometer_dir_buffer = Enumerable.Repeat(Vector3.zero, 16).ToList();
		
		foreach( Transform t in m_rotating_prizes ) {
			this.m_initial_rotations.Add( t.rotation.eulerAngles );
		}
	}
	
	public void reset_accelerometer() {
		for( var j = 0; j < m_rotating_prizes.Length; j++ ) {
			this.m_rotating_prizes[j].rotation = Quaternion.Euler( this.m_initial_rotations[j] );
		}
		
		for( var j = 0; j < this.m_accelerometer_dir_buffer.Count; j++ ) {
			this.m_accelerometer_dir_buffer[j] = Vector3.zero;
		}
		
		this.m_accelerometer_base_state = get_acceleration();
	}
	
	private void Update() {
		if (Menus.CurrentScreen != ScreenType.Prize)
			return;

		update_acceleration_buffer();

		process_new_acceleration_data(m_accelerometer_base_state - get_acceleration_from_buffer());
	}

	private void update_acceleration_buffer()
	{
		m_accelerometer_dir_buffer[m_cur_accelerometer_buffer_index++] = get_acceleration();
		if (m_cur_accelerometer_buffer_index >= m_accelerometer_dir_buffer.Count)
			m_cur_accelerometer_buffer_index = 0;
	}
	private Vector3 get_acceleration() {
		// Swaps the device axes into (-y, x, z); the shared static is a struct, so callers receive
		// a copy.
		m_current_acceleration.Set(-Input.acceleration.y, Input.acceleration.x, Input.acceleration.z);
		return m_current_acceleration;
	}
	
	private Vector3 get_acceleration_from_buffer() {
		Vector3 acceleration = Vector3.zero;
		
		foreach (Vector3 acc in this.m_accelerometer_dir_buffer) {
			acceleration += acc;
		}
		return acceleration.normalized;
	}
	
	private void process_new_acceleration_data( Vector3 acceleration_values ) {
		acceleration_values.Scale( ACCELERATION_SCALE );
		
		clamp_acceleration_value(ref acceleration_values.x);
		clamp_acceleration_value(ref acceleration_values.y);
		
		for( var j = 0; j < this.m_rotating_prizes.Length; j++ ) {
			this.m_rotating_prizes[j].rotation = Quaternion.Euler( this.m_initial_rotations[j] + acceleration_values );
		}
	}	
	
	private void clamp_acceleration_value(ref float acceleration_value)
	{
		// Limits each angle to ±60 degrees and keeps its sign. After scaling by 180, an offset of
		// 0.5 becomes 90 and is clamped to 60, while -0.2 becomes -36 and passes through; z is
		// zeroed by the scale.
		acceleration_value = Mathf.Sign(acceleration_value) * Mathf.Min(Mathf.Abs(acceleration_value), MAXIMUM_ROTATION);
}	
}
