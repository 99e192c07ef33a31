using UnityEngine;

/// <summary>
/// Deriving classes should implement puzzle unlock behavior in the call() method.
/// </summary>
public class PuzzleUnlockCallback : MonoBehaviour
{
	/// <summary>
	/// Called when the unlock banner is displayed.
	/// </summary>
	public virtual void call(bool is_unlocked)
	{
		
	}
}
