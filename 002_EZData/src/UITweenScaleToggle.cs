using UnityEngine;

/// <summary>
/// Tweens this object's scale to m_scale times its starting scale (direction true) or back to the
/// starting scale (direction false) over m_duration seconds.
/// </summary>
public class UITweenScaleToggle : MonoBehaviour
{
	[SerializeField] private Vector3 m_scale = new Vector3(1.1f, 1.1f, 1.1f);
	[SerializeField] private float m_duration = 0.15f;

	private Vector3 m_start_scale;
	private Vector3 m_from;
	private Vector3 m_to;
	private float m_factor = 1f;

	void Awake()
	{
		m_start_scale = transform.localScale;
	}

	public void set_direction(bool forward)
	{
		m_from = transform.localScale;
		m_to = forward ? new Vector3(m_start_scale.x * m_scale.x, m_start_scale.y * m_scale.y, m_start_scale.z * m_scale.z) : m_start_scale;
		m_factor = 0f;
	}

	void Update()
	{
		if (m_factor >= 1f)
		{
			return;
		}
		m_factor = m_duration > 0f ? Mathf.Min(1f, m_factor + Time.deltaTime / m_duration) : 1f;
		transform.localScale = m_from + (m_to - m_from) * m_factor;
	}
}
