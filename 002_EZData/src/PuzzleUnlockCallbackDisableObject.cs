using UnityEngine;

/// <summary>
/// Attach this behavior to a GameObject that needs to be disabled when the puzzle box is unlocked (e.g. locked content).
/// Be sure to also attach an instance of this behavior to the puzzle_board GameObject that calls it.
/// </summary>
public class PuzzleUnlockCallbackDisableObject : PuzzleUnlockCallback
{
    /// <summary>
    /// Active while locked, hidden once unlocked, and shown again if called with false.
    /// </summary>
    public override void call(bool is_unlocked)
    {
        gameObject.SetActive(!is_unlocked);
    }
}
