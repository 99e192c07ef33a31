/*
 * Extends the dozer-dollar-locked board with a PuzzleTimer taken from the same GameObject. Awake
 * sets the wake target first, then fetches and initialises the timer. After progression init,
 * update_timer_status runs the timer only while the board is unlocked, incomplete and has no
 * spawned piece. Waking after payment spawns a puzzle and resets the timer, and paying to spawn
 * skips the timer.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PuzzleBoardWithTimer : PuzzleBoardLockedByDozerDollars
{
	public int m_timer_skip_DD_cost = 0;
    
	private PuzzleTimer m_timer = null;
	public PuzzleTimer TimerComponent { get { return m_timer; } }

	public override void Awake()
	{
		base.Awake();
		init_timer();
	}

	/// <summary>
	/// Because of Conditional, calls to this method are removed from builds where UNITY_EDITOR is
	/// undefined.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_timer == null)
			Debug.LogError("m_timer is null", this);
		if (m_timer_skip_DD_cost < 1)
			Debug.LogError(this.gameObject.name + ": m_timer_skip_DD_cost < 1", this);
	}

	public override void init(Progression progression)
	{
		base.init(progression);
		update_timer_status();
	}

	private void init_timer()
	{
		m_timer = GetComponent<PuzzleTimer>();
		if (m_timer == null)
			Debug.LogError(this.gameObject.name + ": PuzzleBoard has no Timer to attach to", this);
		else
			m_timer.init();
	}

	public void save_timer()
	{
		if (m_timer != null)
			m_timer.save_timer();
		else
			Debug.LogError("m_timer is null", this);
	}

	public void paid_to_spawn_puzzle()
	{
		if (m_timer != null)
			m_timer.skip_timer();
		else
			Debug.LogError("m_timer is null", this);
	}

	private void reset_timer()
	{
		m_timer.reset_timer();
	}

	protected override void on_wake_up()
	{
		// The puzzle is spawned before the timer is reset.
		State.s_puzzle_manager_script.spawn_puzzle(this);
		reset_timer();
	}

	public void update_timer_status()
	{
		if (m_timer == null)
		{
			Debug.LogError("m_timer is null", this);
			return;
		}

		// While the board is still locked, the timer is left in whatever state it already had.
		if (!are_conditions_satisfied())
		{
			return;
		}

		if (is_puzzle_board_complete())
		{
			m_timer.set_timer_active(false);
		}
		else if (State.s_puzzle_manager_script != null && State.s_puzzle_manager_script.is_puzzle_piece_spawned())
		{
			m_timer.set_timer_active(false);
		}
		else
		{
			m_timer.set_timer_active(true);
		}
	}
}
