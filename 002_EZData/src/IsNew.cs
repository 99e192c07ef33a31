/*
 * Removes this component, not its GameObject, five seconds after it wakes.
 */
using UnityEngine;

public class IsNew : MonoBehaviour
{
	private float time_object_is_new_for = 5.0f;
		
	void Awake () 
	{
		Destroy(this, time_object_is_new_for);
	}
}
