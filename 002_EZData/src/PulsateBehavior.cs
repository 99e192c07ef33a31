using UnityEngine;

/// <summary>
/// Moves the y position between m_max_amplitude and m_min_amplitude in a triangle wave. It is at
/// max at the start and end of each interval and at min halfway.
/// </summary>
public class PulsateBehavior : MonoBehaviour {
	
	// seconds between a pulse (so total time is 2x this!)
	[SerializeField] private float m_pulse_interval = 1.75f;
	[SerializeField] private float m_max_amplitude = 0.5f;
	[SerializeField] private float m_min_amplitude;

	private Transform m_transform;
	
	
	// Use this for initialization
	private void Awake () {
		m_transform = transform;
		
		// A zero interval makes the modulo and division below yield NaN; here it is only logged.
		if (MathHelper.is_zero(m_pulse_interval))
		{
			Debug.LogError("m_pulse_interval is zero!", this);
		}
	}
	
	// Update is called once per frame
	private void Update () {
		// 1. seconds elapsed into an interval
		float interval_elapsed = Time.time % m_pulse_interval;
		
		// 2. fraction of the interval elapsed, E[0,1]
		float pulsate_calc = interval_elapsed / m_pulse_interval;
		
		pulsate_calc -= 0.5f; // convert E[0,1] to E[-0.5,0.5]
		pulsate_calc *= 2; // make it E[-1,1]
		// Example: interval 1.75, fraction 0.25 gives -0.25, then -0.5, then 0.5, i.e. halfway
		// between min and max.
		pulsate_calc = Mathf.Abs(pulsate_calc); // make it E[0,1]
		
		// 3. do the thing
		TransformUtil.set_y_pos(m_transform,
			m_min_amplitude + (m_max_amplitude - m_min_amplitude) * pulsate_calc);
	}
}
