using System;
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;

/// <summary>
/// Chooses list A or list B once, then cycles through it by level number.
/// </summary>
public class LevelBonusManager : MonoBehaviour
{
	// This PlayerPref system was designed to change the original max regen limit purely based on level.
	// We no longer want to reward this system, so when off is set at key 'Abtest::MaxRegen' the system reports the old level bonus 
	// array. While the new system sets the key to 1, which in update_level_bonus() will report the new LEVEL_BONUSES_B array 
	private const string LEGACY_REGEN_LIMIT_SYSTEM_PLAYER_PREF_KEY = "ABTest::MaxRegen";
	private const int LEGACY_REGEN_LIMIT_SYSTEM_PLAYER_PREF_VALUE = 0;
	private const int CURRENT_REGEN_SYSTEM_SYSTEM_PLAYER_PREF_VALUE = 1;

	/// <summary>
	/// Points at either LEVEL_BONUSES_A or LEVEL_BONUSES_B. It is null until init runs, so every
	/// other method depends on init having been called.
	/// </summary>
	LevelBonus[] m_level_bonuses_ordered;
	[SerializeField] LevelBonus[] LEVEL_BONUSES_A;

    [SerializeField] LevelBonus[] LEVEL_BONUSES_B;

	/// <summary>
	/// Holds each distinct LevelBonus instance once, even if the ordered list repeats it, so totals
	/// are not written twice.
	/// </summary>
	private List<LevelBonus> m_all_level_bonuses = new List<LevelBonus>();
	int m_level_bonus_counter;
	bool m_initialized_level_bonus_manager;	
	/// <summary>
	/// Cached on first read. A later change to the PlayerPrefs key takes effect only after a
	/// restart.
	/// </summary>
	private static bool? s_legacy_regen_limit_system_enabled;

	public static event Action<LevelBonus.Type> on_level_bonus_rewarded_event;
	
	public void init(Progression progression)
	{
		if (m_initialized_level_bonus_manager)
		{
			return;
		}

        m_level_bonuses_ordered = is_legacy_regen_limit_system_enabled() ? LEVEL_BONUSES_A : LEVEL_BONUSES_B;

        for (int i = 0; i < m_level_bonuses_ordered.Length; i++)
		{
            m_level_bonuses_ordered[i].init(progression);
			if (!m_all_level_bonuses.Contains(m_level_bonuses_ordered [i]))
			{
				m_all_level_bonuses.Add(m_level_bonuses_ordered [i]);
			}
		}
		
		m_initialized_level_bonus_manager = true;
	}

	public int get_regen_limit_bonus()
	{
		if (!m_initialized_level_bonus_manager)
		{
			Debug.LogError("get_regen_limit_bonus() called before init_level_bonus_manager()", this);
			return 0;
		}
		
		return get_level_bonuses_rewarded_of_type(LevelBonus.Type.RegenLimit);
	}

	public void update_level_bonus(int current_level, bool is_initializing = false)
	{
		// The old index is read before it is overwritten, so the event reports the bonus of the
		// level just beaten.
		LevelBonus.Type old_bonus = m_level_bonuses_ordered[m_level_bonus_counter].get_bonus_type();
				
		// Levels start at 1. With a list of length 4, level 1 maps to index 0 and level 6 maps to
		// index 1. A level of 0 or less gives a negative index.
		m_level_bonus_counter = (current_level - 1) % m_level_bonuses_ordered.Length;
		update_all_total_bonus_rewarded(current_level);

		if (!is_initializing && on_level_bonus_rewarded_event != null)
		{
			on_level_bonus_rewarded_event(old_bonus);
		}
	}
	
	// called when the player just beats the current level
	public void give_level_bonus()
	{
		m_level_bonuses_ordered[m_level_bonus_counter].give_bonus();
	}

	public string get_current_bonus_sprite_name()
	{
		return m_level_bonuses_ordered[m_level_bonus_counter].get_sprite_name();
	}

	/// <summary>
	/// Returns the count from the first instance with a matching type. A type missing from both
	/// lists logs an error and returns 0.
	/// </summary>
	private int get_level_bonuses_rewarded_of_type(LevelBonus.Type level_bonus_type)
	{
		for (int i = 0; i < m_all_level_bonuses.Count; i++)
		{
			if (m_all_level_bonuses[i].get_bonus_type() == level_bonus_type)
			{
				return m_all_level_bonuses[i].get_total_bonuses_rewarded();
			}
		}
		
		Debug.LogError("get_level_bonuses_rewarded_of_type() search failed", this);
		return 0;
	}
	
	private void update_all_total_bonus_rewarded(int current_level)
	{
		for (int i = 0; i < m_all_level_bonuses.Count; i++)
		{
			m_all_level_bonuses[i].set_total_bonuses_rewarded(get_total_bonus_rewarded(current_level, m_all_level_bonuses[i]));
		}
	}
	
	/// <summary>
	/// Counts the levels below current_level whose index holds this bonus type. Example: length 4,
	/// bonus at index 1, current_level 10 counts levels 2 and 6, so the result is 2.
	/// </summary>
	private int get_total_bonus_rewarded(int current_level, LevelBonus level_bonus)
	{
		int total_rewards = 0;
		
		// idea is to get the difference between each reward and the total LEVEL_BONUSES_ORDERED arr length
		for (int i = 0; i < m_level_bonuses_ordered.Length; i++)
		{
			if (m_level_bonuses_ordered[i].get_bonus_type() == level_bonus.get_bonus_type())
			{
				int adjusted_level = i + 1;
				
				for (int j = adjusted_level; j < current_level; j += m_level_bonuses_ordered.Length)
				{	
					total_rewards++;
				}
			}
		}
		
		return total_rewards;
	}

	public static bool is_legacy_regen_limit_system_enabled()
	{
		if (!s_legacy_regen_limit_system_enabled.HasValue)
		{
			// A missing key counts as the current system, so only an explicit 0 turns on list A.
			int system_id = PlayerPrefs.GetInt (LEGACY_REGEN_LIMIT_SYSTEM_PLAYER_PREF_KEY, CURRENT_REGEN_SYSTEM_SYSTEM_PLAYER_PREF_VALUE);
			s_legacy_regen_limit_system_enabled = system_id == LEGACY_REGEN_LIMIT_SYSTEM_PLAYER_PREF_VALUE;
		}

		return s_legacy_regen_limit_system_enabled.Value;
	}
}
