using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Limits queued coin drops: each drop uses an indicator that comes back after the regeneration
/// time.
/// </summary>
public class CoinDropLimiter : MonoBehaviour
{
	private const int DEFAULT_INDICATOR_LIMIT = 4;
	private const int IPAD_OR_OVER_50_COINS_INDICATOR_LIMIT = 5;

	[SerializeField] private PlatformFloat m_indicator_regeneration_time = null;

	private List<float> m_indicator_expire_times = new List<float>();

	private int m_total_indicator_count = DEFAULT_INDICATOR_LIMIT;

	// Use this for initialization
	void Start()
	{
		update_indicator_limit();
	}

	public void update_indicator_limit()
	{
		int desired_limit;
		// iPad or at least 50 coins raises the limit from 4 to 5; the limit is only rechecked when
		// this is called.
		if (Platforms.platform == Platform.ipad || State.PlayerCoins >= 50)
		{
			desired_limit = IPAD_OR_OVER_50_COINS_INDICATOR_LIMIT;
		}
		else
		{
			desired_limit = DEFAULT_INDICATOR_LIMIT;
		}

		// Only bother updating the indicators if we are changing our limit.
		if (desired_limit != m_total_indicator_count)
		{
			m_total_indicator_count = desired_limit;
		}
	}

	public void remove_indicator()
	{
		// With no free indicator the drop is not recorded, so callers should check availability
		// first.
		if (get_num_available_indicators() <= 0) { return; }

		// Add this indicator to the list.
		// Each indicator will regenerate after a given time.
		m_indicator_expire_times.Add(Time.time + m_indicator_regeneration_time.Value);
	}

	public int get_total_indicators()
	{
		return m_total_indicator_count;
	}

	public int get_num_available_indicators()
	{
		// Clamped at zero because lowering the limit can leave more used than allowed, e.g. 5 used
		// against a limit of 4.
		return Mathf.Max(m_total_indicator_count - get_num_used_indicators(), 0);
	}

	public int get_num_used_indicators()
	{
		return (m_indicator_expire_times != null ? m_indicator_expire_times.Count : 0);
	}

	void Update()
	{
		// Remove all expired indicators.
		for (int i = m_indicator_expire_times.Count - 1; i >= 0; --i)
		{
			if (Time.time >= m_indicator_expire_times[i])
			{
				m_indicator_expire_times.RemoveAt(i);
			}
		}
	}
}
