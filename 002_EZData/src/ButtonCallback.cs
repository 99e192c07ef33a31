using UnityEngine;

/// <summary>
/// A button on a puzzle board; PuzzleBoard calls button_up when the button or a direct child is
/// touched.
/// </summary>
public class ButtonCallback : MonoBehaviour
{
	public virtual void button_up(GameObject touched_object)
	{
	}
}
