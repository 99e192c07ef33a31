/*
 * Base prerequisite whose methods log an error unless overridden, then report satisfied and show
 * the text "NULL".
 */
using UnityEngine;

public class Prerequisite : MonoBehaviour
{
	public virtual bool are_conditions_satisfied()
	{
		Debug.LogError("GameObject: " + gameObject.name + " This function was ment to be overridden", this);
		return true;
	}
	
	public virtual string get_prereq_display_value()
	{
		Debug.LogError("This function was ment to be overridden", this);
		return "NULL";
	}
}
