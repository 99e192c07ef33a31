using UnityEngine;

/// <summary>
/// Timer on the same GameObject as a PuzzleBoard that asks the puzzle manager to spawn a puzzle
/// each time it runs out.
/// </summary>
public class PuzzleTimer : TimerWithUpdateLoop
{
	PuzzleBoard my_puzzle_board;
	
	#region ---  init
	// ---------------------------------------------------------------
	public override void init()
	{
		base.init();
		
		// Needs a PuzzleBoard on the same GameObject; without one the timer still runs but spawns
		// nothing.
		my_puzzle_board = this.GetComponent<PuzzleBoard>();
		if (my_puzzle_board == null)
		{
			Debug.LogError(this.gameObject.name + ": Timer has no PuzzleBoard to attach to", this);
		}
	}
	#endregion
	
	#region ---  Timer Callback
	/// <summary>
	/// Called when the timer runs out
	/// Only called if you inherit from TimerWithCoroutineLoop or TimerWithUpdateLoop  
	/// </summary>
	// ---------------------------------------------------------------
	public override void timer_ran_out()
	{
		// The base call resets, stops and saves the timer before the new puzzle is spawned.
		base.timer_ran_out();
		if(State.s_puzzle_manager_script != null && my_puzzle_board != null)
		{
			State.s_puzzle_manager_script.spawn_puzzle(my_puzzle_board);
		}
	}
	#endregion

}
