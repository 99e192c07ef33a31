/*
 * A prerequisite that is never met, displayed as "Never".
 */
using UnityEngine;

public class PrerequisiteNever : Prerequisite
{
	public override bool are_conditions_satisfied()
	{
		return false;
	}
	
	public override string get_prereq_display_value()
	{
		return "Never";
	}
}
