/*
 * Static range and near-equality checks for floats and ints.
 */
using UnityEngine;

public class MathHelper : MonoBehaviour
{
	
	// http://floating-point-gui.de/errors/comparison/
	private static float EPSILON = 0.00000001f;
	
    public static float ZERO;
    
	public static bool is_zero(float val)
	{
		// True for values within ±1e-8, inclusive at both ends.
		return within_inclusive(val,-EPSILON,EPSILON);
	}
	
	public static bool approximate(int index, int target_value, int epsilon)
	{
		if ( epsilon < 0 ) 
		{
			epsilon = Mathf.Abs(epsilon);
		}
		// Tests the half-open range [target - epsilon, target + epsilon); for example, (5, 3, 2)
		// checks 1 <= 5 < 5 and is false. A negative epsilon is made positive first.
		return ( ( index >= (( target_value - epsilon ))) && ( index < ( target_value + epsilon )) );
	}

	public static bool approximate(float index, float target_value, float epsilon)
	{
		if ( epsilon < 0.0f ) 
		{
			epsilon = Mathf.Abs(epsilon);
		}
		return ( ( index >= (( target_value - epsilon ))) && ( index < ( target_value + epsilon )) );
	}
	
	public static bool approximate(float index, float target_value)
	{
		// float.Epsilon is the smallest positive float, so for most targets adding it changes
		// nothing and this acts as an exact equality test.
		return ( ( index >= (( target_value - float.Epsilon ))) && ( index <= ( target_value + float.Epsilon )) );
	}
	
	public static bool within(int index, int min_var, int max_var)
	{
		return ( index >= min_var && index < max_var );
	}
	
	public static bool within(float index, float min_var, float max_var)
	{
		return ( index >= min_var && index < max_var );
	}
	
	public static bool within_inclusive(int index, int min_var, int max_var)
	{
		return ( (index >= min_var) && (!(index > max_var)) );
	}
	
	public static bool within_inclusive(float index, float min_var, float max_var)
	{
		return ( (index >= min_var) && (index <= max_var));
	}
	
	/// <summary>
	/// Returns a fraction, not a percent: (25, 100) gives 0.25, and a max of zero or less gives 0.
	/// </summary>
	public static float compute_percent(float current_value, float current_max)
	{
		if ( current_max > 0.0f )
		{
			return current_value/current_max;
		}
		return 0.0f;
	}
}
