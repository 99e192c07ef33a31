/*
 * An unlock callback that asks its assigned board, if there is one, to refresh its timer status.
 * It ignores is_unlocked.
 */
using UnityEngine;

public class PuzzleUnlockCallbackUpdateTimer : PuzzleUnlockCallback
{
	[SerializeField]
	private PuzzleBoardWithTimer m_puzzle_board_with_timer;

	void Awake() {
		validity_check();
	}

	public void validity_check() {}

	public override void call(bool is_unlocked)
	{
		if(m_puzzle_board_with_timer != null) {
			m_puzzle_board_with_timer.update_timer_status();
		}
	}
}
