/*
 * Base unlock condition that, unless overridden, logs an error and reports satisfied.
 */
using UnityEngine;

public class UnlockCondition : MonoBehaviour
{	
	public virtual bool are_conditions_satisfied()
	{
		Debug.LogError("This function was ment to be overridden", this);
		return true;
	}
}
