/*
 * Satisfied once the player's current level reaches or passes the configured level, which is also
 * the display text.
 */
using UnityEngine;

public class PrerequisiteLevel : Prerequisite
{
	[SerializeField] private int m_level_requirement;

	public override bool are_conditions_satisfied()
	{
		return Progression.CurrentLevel >= m_level_requirement;
	}
	
	public override string get_prereq_display_value()
	{
		return m_level_requirement.ToString();
	}
}
