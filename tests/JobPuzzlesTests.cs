// Puzzles: pieces dropped by the counters and collected or lost, boards completed, the puzzle screen, locked and timer boards.
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots a game process from a list of saved ints and floats, then drives puzzle pieces
/// and boards through commands and direct calls on the puzzle manager.
/// </summary>
public class JobPuzzlesTests : IDisposable
{
	readonly string m_data = GameProcess.NewDataDir("job-puzzles");
	readonly List<string> m_out = new List<string>();
	Commands m_commands;

	// Level 8 (505 XP), 9 dozer dollars, the Machine board done
	static readonly string[] MACHINE_DONE = { "current_xp=505", "total_dozer_dollars=9", "Puzzle_1_0=1", "Puzzle_1_1=1", "Puzzle_1_2=1", "Puzzle_1_3=1", "Puzzle_1_4=1", "Puzzle_1_5=1" };

	/// <summary>A fresh game from a save holding these "key=value" ints, started through the start's builder.</summary>
	void Boot(params string[] save)
	{
		GameProcess.Fresh(m_data);
		PlayerPrefs.SetInt("got_coin-attack_once", 1);
		UnityEngine.Random.seed = 1;
		// A value containing '.' is stored as a float, parsed in the invariant culture so "5.0"
		// reads the same in any locale. Every other value is stored as an int.
		foreach (string kv in save)
			if (kv.Contains(".")) PlayerPrefs.SetFloat(kv.Split('=')[0], float.Parse(kv.Split('=')[1], System.Globalization.CultureInfo.InvariantCulture));
			else PlayerPrefs.SetInt(kv.Split('=')[0], int.Parse(kv.Split('=')[1]));
		Commands.StartGame();
		m_commands = new Commands { Output = m_out.Add };
		// Runs 30 frames of the start. Unlike the prize tests, there is no welcome screen handling
		// and no check for Main.
		Run("run 30");
	}

	public void Dispose() { GameProcess.End(m_data); }

	/// <summary>
	/// This Run doesn't check the output for errors; failures show only through the asserts.
	/// </summary>
	void Run(params string[] lines) { foreach (string l in lines) m_commands.Execute(l); }

	/// <summary>
	/// Six gold coins into the player's pan, then 2 seconds. With Ride_Puzzle_spawn_counter saved
	/// at 19, this streak ends in a ride piece.
	/// </summary>
	void Streak() { for (int i = 0; i < 6; i++) Run("trigger /Machine/Pan_Player Coin_Gold(Clone)#1"); Run("wait 2"); }

	static PuzzleManager Manager { get { return State.s_puzzle_manager_script; } }
	/// <summary>
	/// Reads the non-public m_puzzle_boards array. These tests use index 0 for the ride board, 1
	/// for the machine board and 3 for the stable board.
	/// </summary>
	static PuzzleBoard Board(int id) { return ((PuzzleBoard[])SceneKit.Get(Manager, "m_puzzle_boards"))[id]; }
	static GameObject Find(string name) { return GameObject.Find(name); }
	/// <summary>
	/// Resolves the path and reads the text of its TextMesh.
	/// </summary>
	static string Text(string path) { return Commands.Resolve(path).GetComponent<TextMesh>().text; }

	// ---- The jobs, from the start's commands

	[Fact]
	public void a_streak_ends_in_the_ride_piece_the_counters_pick_and_the_pan_collects_it()
	{
		// MACHINE_DONE is passed element by element, plus ride pieces 0 to 2 collected, so piece 3
		// is the only ride piece left to drop.
		Boot(MACHINE_DONE[0], MACHINE_DONE[1], MACHINE_DONE[2], MACHINE_DONE[3], MACHINE_DONE[4], MACHINE_DONE[5], MACHINE_DONE[6], MACHINE_DONE[7],
			"Ride_Puzzle_spawn_counter=19", "Puzzle_0_0=1", "Puzzle_0_1=1", "Puzzle_0_2=1");
		Streak();
		Assert.NotNull(Find("Ride_Piece3(Clone)"));
		Assert.True(PuzzleManager.RidePuzzlePiecePopupActive);
		Run("trigger /Machine/Pan_Player /Ride_Piece3(Clone)", "run 5");
		Assert.Null(Find("Ride_Piece3(Clone)"));
		Assert.Equal(1, PlayerPrefs.GetInt("Puzzle_0_3"));
		Assert.Equal(10, State.get_dozer_dollars());     // the ride piece's first-time bonus
		Assert.Equal(22, PlayerPrefs.GetInt("Ride_Puzzle_spawn_counter_limit"));
		Assert.True(PuzzleManager.PuzzleCollectedPopupActive);
		Assert.Equal(ScreenType.Puzzle, Menus.CurrentScreen);
		Assert.True(PuzzleScreen.get_is_sub_puzzle_open());
		Assert.Equal("20%", Text("/Menus/PuzzleScreen/Boards/PuzzleBoard_Ride/T_Completion"));
	}

	[Fact]
	public void the_last_piece_completes_its_board_which_pays_once_its_popup_closes_and_a_ride_piece_bursts()
	{
		// The stable board is paid for and holds pieces 0 to 4, so piece 5 completes it.
		Boot("current_xp=505", "PuzzleBoard[3]::unlocked=1", "Puzzle_3_0=1", "Puzzle_3_1=1", "Puzzle_3_2=1", "Puzzle_3_3=1", "Puzzle_3_4=1");
		Assert.NotNull(Find("Stable_Piece5(Clone)"));     // the unlocked board's timer starts at 0: its piece drops at once
		int coins = State.PlayerCoins, dd = State.get_dozer_dollars();
		Run("trigger /Machine/Pan_Player /Stable_Piece5(Clone)", "run 30");
		Assert.True(Board(3).is_puzzle_board_complete());
		Assert.True(PuzzleManager.PuzzleCompletedPopupActive);
		Assert.Equal(coins + 10, State.PlayerCoins);      // the piece's reward only, the board's waits for the popup
		Run("click /PuzzlePopups/PuzzleCompletedPopup/B_Close", "run 5");
		// Closing the popup adds the board's 200 coins and 3 dozer dollars on top of the piece's
		// 10 coins.
		Assert.Equal(coins + 10 + 200, State.PlayerCoins);
		Assert.Equal(dd + 3, State.get_dozer_dollars());
	}

	[Fact]
	public void a_ride_piece_landing_bursts_once_then_the_extra_floor_goes()
	{
		// MACHINE_DONE without its second entry, so the player holds no dozer dollars.
		Boot(MACHINE_DONE[0], MACHINE_DONE[2], MACHINE_DONE[3], MACHINE_DONE[4], MACHINE_DONE[5], MACHINE_DONE[6], MACHINE_DONE[7], "Ride_Puzzle_spawn_counter=19");
		Streak();
		GameObject piece = GameObject.FindWithTag(PuzzleManager.PUZZLE_GAMEOBJECT_TAG);
		Assert.NotNull(Find("MBP_Floor_Explosion"));
		List<string> log = new List<string>();
		// The engine log is wrapped to capture the lines and is restored in the finally block even
		// if a command throws.
		Action<string> old = EngineHost.Log;
		EngineHost.Log = s => { log.Add(s); old(s); };
		// Two collisions with the floor must give only one vibration, and afterwards the floor
		// explosion object and the piece's effect component are gone.
		try { Run("collide /" + piece.name + " /Machine/MBP_Floor", "collide /" + piece.name + " /Machine/MBP_Floor", "wait 1.5"); }
		finally { EngineHost.Log = old; }
		Assert.Single(log.FindAll(l => l.Contains("Vibrate")));
		Assert.Null(Find("MBP_Floor_Explosion"));
		Assert.Null(piece.GetComponent<RidePieceEffect>());
		Assert.Equal(2, piece.layer);
	}

	[Fact]
	public void the_puzzle_screen_opens_scrolls_and_shows_a_board_and_its_pieces()
	{
		Boot(MACHINE_DONE);
		Run("click B_Prizes", "run 10", "touch /Menus/PrizeScreen/B_GoToPuzzleScreen", "run 10");
		Assert.Equal(ScreenType.Puzzle, Menus.CurrentScreen);
		Transform boards = Find("/Menus/PuzzleScreen/Boards").transform;
		// The boards start at a local y of 0.5.
		Assert.Equal(0.5f, boards.localPosition.y, 3);
		Run("drag /Menus/PuzzleScreen/Boards/PuzzleBoard_Pegs/OpenButton/B_Open 0 -300", "wait 1");
		Assert.Equal(-3.9f, boards.localPosition.y, 3);      // the base limit and the Pond board's border (it is unlocked)
		Run("touch /Menus/PuzzleScreen/Boards/PuzzleBoard_Machine/OpenButton/B_Open", "run 15");
		Assert.True(PuzzleScreen.get_is_sub_puzzle_open());
		// The machine sub-puzzle opens at local (0, 0, 0.7).
		Assert.Equal(new Vector3(0f, 0f, 0.7f), Find("/Menus/PuzzleScreen/SubPuzzles/SubPuzzle_Machine").transform.localPosition);
		Run("touch /Menus/PuzzleScreen/SubPuzzles/SubPuzzle_Machine/MachinePiece0/B_Piece");
		Assert.Equal("Machine Puzzle is\n100% Complete!", Text("Popup_PieceCollected(Clone)/Text"));
		Run("touch Popup_PieceCollected(Clone)/Ok", "touch /Menus/PuzzleScreen/SubPuzzles/SubPuzzle_Machine/B_Close");
		Assert.False(PuzzleScreen.get_is_sub_puzzle_open());
		Run("touch /Menus/PuzzleScreen/Boards/PuzzleBoard_Pond/OpenButton/B_Open", "run 15",
			"touch /Menus/PuzzleScreen/SubPuzzles/SubPuzzle_Pond/PondPiece2/B_Piece");
		// The piece at index 2 is named Piece 3 in the text.
		Assert.Equal("You must collect the\nPond Piece 3 Prize", Text("Popup_PieceUncollected(Clone)/Text"));
	}

	[Fact]
	public void a_board_locked_by_dozer_dollars_is_paid_for_in_its_popup_then_its_timer_drops_pieces()
	{
		Boot(MACHINE_DONE);
		// The cast requires board 3 to be a timer board.
		PuzzleBoardWithTimer stable = (PuzzleBoardWithTimer)Board(3);
		Run("click B_Prizes", "run 10", "touch /Menus/PrizeScreen/B_GoToPuzzleScreen", "run 10",
			"touch /Menus/PuzzleScreen/Boards/PuzzleBoard_Stable/B_OpenPuzzleCallback/B_Area", "touch Popup_TimerPuzzleLocked(Clone)/Yes");
		// The price is 10 and only 9 are held, so the payment is refused and the balance stays 9.
		Assert.Equal("x 10", Text("Popup_PayToUnlockPuzzle(Clone)/Cost"));
		Run("touch Popup_PayToUnlockPuzzle(Clone)/Yes");
		Assert.NotNull(Find("Popup_NotEnoughDozerDollars(Clone)"));
		Assert.Equal(9, State.get_dozer_dollars());
		Assert.False(stable.are_conditions_satisfied());
		Run("touch Popup_NotEnoughDozerDollars(Clone)/No", "wait 1");

		// One more dozer dollar makes exactly 10, so paying leaves 0.
		State.add_dozer_dollars(1, State.DozerDollarEarnType.PuzzleBoardReward, "test");
		Run("touch /Menus/PuzzleScreen/Boards/PuzzleBoard_Stable/B_OpenPuzzleCallback/B_Area", "touch Popup_TimerPuzzleLocked(Clone)/Yes",
			"touch Popup_PayToUnlockPuzzle(Clone)/Yes", "run 5");
		Assert.Equal(0, State.get_dozer_dollars());
		Assert.True(stable.are_conditions_satisfied());
		Assert.Equal(1, PlayerPrefs.GetInt("PuzzleBoard[3]::unlocked"));
		Assert.NotNull(Find("Stable_Piece0(Clone)"));
		// Unlocking drops piece 0 at once and restarts the timer at 1800 seconds.
		Assert.Equal(1800f, stable.TimerComponent.get_time(), 0);

		// Off the side: gone, not counted, and the countdown runs until it drops the same piece again
		Run("trigger /Machine/Pan_Left /Stable_Piece0(Clone)", "run 5");
		Assert.Null(Find("Stable_Piece0(Clone)"));
		Assert.Equal(0, PlayerPrefs.GetInt("Puzzle_3_0"));
		Run("wait 60");
		// After 60 seconds the timer reads 1740, which falls inside 1700 to 1745.
		Assert.InRange(stable.TimerComponent.get_time(), 1700f, 1745f);   // it counts real time
		// A further 1745 seconds runs the countdown past zero, which drops piece 0 again and
		// restarts the timer at 1800.
		Run("wait 1745");
		Assert.NotNull(Find("Stable_Piece0(Clone)"));
		Assert.Equal(1800f, stable.TimerComponent.get_time(), 0);
	}

	// ---- The rules under the jobs

	[Theory]
	[InlineData(0, 0, 4)]   // a piece on the call after 3 + 2 per collected piece + the drop frequency bonus
	[InlineData(3, 0, 10)]
	[InlineData(0, 2, 6)]
	public void the_counter_drops_the_next_boards_first_missing_piece_after_its_threshold(int collected, int drop_bonus, int expected_call)
	{
		// Rows traced: none collected and no bonus fires on call 3 + 1 = 4. With 3 collected, 3 +
		// 6 = 9, so call 10. With a bonus of 2, 3 + 2 = 5, so call 6.
		List<string> save = new List<string> { "current_xp=244", "hearts_cbonus=" + drop_bonus };
		for (int i = 0; i < collected; i++) save.Add("Puzzle_1_" + i + "=1");
		Boot(save.ToArray());
		int call = 1;
		while (!Manager.increment_puzzle_counter()) Assert.True(++call <= 20);
		Assert.Equal(expected_call, call);
		Run("run 2");
		// Pieces 0 to collected-1 are saved, so the first missing piece's index equals the number
		// collected.
		Assert.NotNull(Find("Machine_Piece" + collected + "(Clone)"));
		Assert.False(Manager.increment_puzzle_counter());      // one piece at a time: nothing counted meanwhile
		// The counter is back at 0 after the drop.
		Assert.Equal(0, PlayerPrefs.GetInt("puzzle_spawn_counter"));
	}

	[Fact]
	public void a_ride_board_picks_among_its_least_collected_pieces_and_a_board_skips_pieces_on_the_field()
	{
		// Ride pieces are held 2, 1, 1, 2, so pieces 1 and 2 are the least collected. Board 2 has
		// piece 0 only.
		Boot(MACHINE_DONE[0], "Puzzle_0_0=2", "Puzzle_0_1=1", "Puzzle_0_2=1", "Puzzle_0_3=2", "Puzzle_2_0=1");
		HashSet<int> picked = new HashSet<int>();
		// 40 draws gather every id the ride board picks, and they must be exactly 1 and 2.
		for (int i = 0; i < 40; i++) picked.Add(Board(0).get_next_puzzle_piece().get_puzzle_id());
		Assert.Equal(new HashSet<int> { 1, 2 }, picked);
		Assert.Equal(1, Board(2).get_next_puzzle_piece().get_puzzle_id());
		Manager.spawn_puzzle(Board(2));
		Run("run 2");
		// Once piece 1 is on the field, board 2 skips it and offers piece 2.
		Assert.Equal(2, Board(2).get_next_puzzle_piece().get_puzzle_id());
	}

	[Theory]
	[InlineData("current_xp=160", false, false, false, false)]   // level 4: nothing yet
	[InlineData("current_xp=244", true, false, false, false)]    // level 5: the first board only
	[InlineData("current_xp=505", true, false, false, false)]    // level 8: the ride and the second board wait for the first
	public void boards_unlock_by_level_and_by_other_boards_and_dozer_dollar_boards_only_when_paid(string xp, bool first, bool second, bool ride, bool stable)
	{
		Boot(xp);
		Assert.Equal(first, Board(1).are_conditions_satisfied());
		Assert.Equal(second, Board(2).are_conditions_satisfied());
		Assert.Equal(ride, Board(0).are_conditions_satisfied());
		Assert.Equal(stable, Board(3).are_conditions_satisfied());
		// Saving the paid-unlock flag for board 3 alone is enough to satisfy it.
		PlayerPrefs.SetInt("PuzzleBoard[3]::unlocked", 1);
		Assert.True(Board(3).are_conditions_satisfied());        // paying overrides its prerequisites
	}

	[Fact]
	public void the_first_board_done_unlocks_the_ride_and_second_boards_at_their_levels()
	{
		Boot(MACHINE_DONE);
		// With the machine board done at 505 XP, boards 0 and 2 open, while board 6 stays locked.
		Assert.True(Board(0).are_conditions_satisfied());
		Assert.True(Board(2).are_conditions_satisfied());
		Assert.False(Board(6).are_conditions_satisfied());
	}

	[Fact]
	public void a_board_unlocking_hides_its_lock_overlay_and_opens_the_board_waiting_for_it()
	{
		List<string> save = new List<string>(MACHINE_DONE) { "current_xp=900", "total_dozer_dollars=10" };   // level 12
		// Four ride pieces at five copies each complete the ride board.
		for (int i = 0; i < 4; i++) save.Add("Puzzle_0_" + i + "=5");     // the Ride board done
		Boot(save.ToArray());
		GameObject pegs_lock = Commands.Resolve("PuzzleBoard_Pegs/LockOverlay"), north_lock = Commands.Resolve("PuzzleBoard_North/LockOverlay");
		Assert.True(pegs_lock.activeSelf && north_lock.activeSelf);
		Assert.False(Board(6).are_conditions_satisfied());     // North waits for the Pegs board's unlock
		Run("click B_Prizes", "run 10", "touch /Menus/PrizeScreen/B_GoToPuzzleScreen", "run 10",
			"touch /Menus/PuzzleScreen/Boards/PuzzleBoard_Pegs/B_OpenPuzzleCallback/B_Area", "touch Popup_TimerPuzzleLocked(Clone)/Yes",
			"touch Popup_PayToUnlockPuzzle(Clone)/Yes", "run 5");
		// Paying hides the Pegs lock at once and satisfies North, but North's overlay waits for
		// the next piece to be scored.
		Assert.False(pegs_lock.activeSelf);
		Assert.True(Board(6).are_conditions_satisfied());
		Run("trigger /Machine/Pan_Player /Pegs_Piece0(Clone)", "run 5");     // a piece scored: the boards read their locks again
		Assert.False(north_lock.activeSelf);
	}

	[Theory]
	[InlineData(false, 23, 10)]
	[InlineData(true, 23, 10)]
	[InlineData(true, 7, 5)]
	[InlineData(true, 3, 1)]
	public void the_stable_price_drops_to_a_multiple_of_five_under_the_dollars_held_once_the_first_boards_are_solved(bool solved, int dd, int cost)
	{
		List<string> save = new List<string>(MACHINE_DONE) { "total_dozer_dollars=" + dd };
		// With 23 held the price stays 10, solved or not. Solved with 7 held it is 5, and with 3
		// held it is 1.
		if (solved) for (int i = 0; i < 6; i++) save.Add("Puzzle_2_" + i + "=1");
		Boot(save.ToArray());
		// Calls button_up directly with no event; this runs the cost adjustment without touching
		// the button.
		Find("/Menus/PuzzleScreen/Boards/PuzzleBoard_Stable/B_OpenPuzzleCallback").GetComponent<ButtonAdjustCostOnPuzzlesSolved>().button_up(null);
		Assert.Equal(cost, Board(3).get_unlock_cost());
	}

	[Fact]
	public void paying_to_spawn_now_charges_the_skip_cost_and_drops_a_piece()
	{
		Boot(MACHINE_DONE[0], "total_dozer_dollars=5", "PuzzleBoard[3]::unlocked=1", "PuzzleTimer[3]=900");
		Run("click B_Prizes", "run 10", "touch /Menus/PrizeScreen/B_GoToPuzzleScreen", "run 10",
			"touch /Menus/PuzzleScreen/Boards/PuzzleBoard_Stable/OpenButton/B_Open", "touch Popup_TimerPuzzleUnlocked(Clone)/Yes");
		// The skip costs 2, so 5 - 2 = 3 remain after the piece drops.
		Assert.Equal("x 2", Text("Popup_PayToSpawnPuzzlePiece(Clone)/Cost"));
		Run("touch Popup_PayToSpawnPuzzlePiece(Clone)/Yes", "run 3");
		Assert.Equal(3, State.get_dozer_dollars());
		Assert.NotNull(Find("Stable_Piece0(Clone)"));
	}

	[Fact]
	public void a_ride_piece_off_the_side_brings_the_next_ride_piece_at_half_the_ride_limit()
	{
		Boot(MACHINE_DONE[0], MACHINE_DONE[2], MACHINE_DONE[3], MACHINE_DONE[4], MACHINE_DONE[5], MACHINE_DONE[6], MACHINE_DONE[7],
			"Ride_Puzzle_spawn_counter=19", "Ride_Puzzle_spawn_counter_limit=26");
		Streak();
		GameObject piece = GameObject.FindWithTag(PuzzleManager.PUZZLE_GAMEOBJECT_TAG);
		Run("trigger /Machine/Pan_Right /" + piece.name, "run 2");
		Assert.False(Manager.is_puzzle_piece_spawned());
		// The non-public ride counter reads 13, half of the saved limit of 26.
		Assert.Equal(13, (int)SceneKit.Get(Manager, "m_ride_puzzle_counter"));
		Assert.Equal(0, Board(0).get_number_of_puzzles_collected());
	}

	// ---- The slips mended

	[Fact]
	public void above_its_top_the_puzzle_screen_eases_back_instead_of_snapping()
	{
		Boot(MACHINE_DONE);
		Run("click B_Prizes", "run 10", "touch /Menus/PrizeScreen/B_GoToPuzzleScreen", "run 10");
		Transform boards = Find("/Menus/PuzzleScreen/Boards").transform;
		// Places the boards at 1.0, above their top of 0.5.
		boards.localPosition = new Vector3(boards.localPosition.x, 1.0f, boards.localPosition.z);
		Run("run 1");
		// One frame later they lie between 0.6 and 0.99, eased rather than snapped, and after a
		// second they are back at 0.5.
		Assert.InRange(boards.localPosition.y, 0.6f, 0.99f);
		Run("wait 1");
		Assert.Equal(0.5f, boards.localPosition.y, 3);
	}

	[Fact]
	public void the_overscroll_limit_adds_only_the_borders_it_has_values_for()
	{
		Boot(MACHINE_DONE[0]);
		PuzzleScreen screen = State.s_puzzle_screen_script;
		// Both arrays hold a single entry, so one border of 0.3 is enabled, and the limit must
		// read 0.9.
		SceneKit.Set(screen, "m_scrolling_min_overscroll_adjust", new[] { 0.3f });
		SceneKit.Set(screen, "m_scrolling_borders_enabled", new[] { true });
		Assert.Equal(0.9f, screen.get_overscroll_min(), 3);
	}

	[Fact]
	public void a_piece_counted_twice_does_not_stand_in_for_a_missing_one()
	{
		Boot(MACHINE_DONE[0], "Puzzle_1_0=2", "Puzzle_1_1=1", "Puzzle_1_2=1", "Puzzle_1_3=1", "Puzzle_1_4=1");
		// Five of six distinct pieces are held; 5/6 is 83.3, read as 83. The second copy of piece
		// 0 doesn't complete the board.
		Assert.Equal(83, Board(1).get_percent_complete());
		Assert.False(Board(1).is_puzzle_board_complete());
	}

	[Fact]
	public void a_board_timer_stands_still_while_the_game_is_frozen_and_counts_on_after()
	{
		Boot(MACHINE_DONE[0], "PuzzleBoard[3]::unlocked=1", "PuzzleTimer[3]=900");
		PuzzleBoardWithTimer stable = (PuzzleBoardWithTimer)Board(3);
		float before = stable.TimerComponent.get_time();
		Time.timeScale = 0f;     // as a tutorial tip freezes the game
		Run("run 30");
		// With time frozen, 30 frames leave the timer unchanged to 0 decimal places.
		Assert.Equal(before, stable.TimerComponent.get_time(), 0);
		Time.timeScale = 1f;
		Run("wait 10");
		// After 10 seconds at normal speed the timer has dropped by 10, give or take a second.
		Assert.InRange(stable.TimerComponent.get_time(), before - 11f, before - 9f);
	}

	[Fact]
	public void declining_dozer_dollars_after_a_trip_to_the_shop_brings_back_the_unlock_popup()
	{
		Boot(MACHINE_DONE);
		Run("click B_Prizes", "run 10", "touch /Menus/PrizeScreen/B_GoToPuzzleScreen", "run 10",
			"touch /Menus/PuzzleScreen/Boards/PuzzleBoard_Stable/B_OpenPuzzleCallback/B_Area", "touch Popup_TimerPuzzleLocked(Clone)/Yes",
			"touch Popup_PayToUnlockPuzzle(Clone)/Yes", "touch Popup_NotEnoughDozerDollars(Clone)/Yes", "run 10");
		// Saying yes in the not-enough popup opens the dozer dollar shop.
		Assert.Equal(ScreenType.DozerDollarShop, Menus.CurrentScreen);
		Run("key back", "run 10");
		// Going back from the shop shows the not-enough popup again, and declining it leaves the
		// pay-to-unlock popup on screen.
		Assert.True(Commands.Resolve("Popup_NotEnoughDozerDollars(Clone)").activeInHierarchy);
		Run("touch Popup_NotEnoughDozerDollars(Clone)/No", "wait 1");
		Assert.Null(Find("Popup_NotEnoughDozerDollars(Clone)"));
		Assert.True(Commands.Resolve("Popup_PayToUnlockPuzzle(Clone)").activeInHierarchy);
	}

	[Fact]
	public void a_piece_without_its_trinket_is_dropped_from_the_field_so_pieces_spawn_again()
	{
		Boot("current_xp=244");
		GameObject stray = new GameObject("Stray");
		// A bare GameObject has no trinket component, and scoring it must still clear it so the
		// field counts as free.
		Manager.get_all_spawned_puzzle_pieces().Add(stray);
		Manager.score_puzzle_piece(stray);
		Run("run 1");
		Assert.False(Manager.is_puzzle_piece_spawned());
	}

	[Fact]
	public void saving_the_field_drops_every_destroyed_piece()
	{
		Boot("current_xp=244");
		List<GameObject> field = Manager.get_all_spawned_puzzle_pieces();
		field.Add(new GameObject("Gone1"));
		field.Add(new GameObject("Gone2"));
		// Destroy takes effect at the end of the frame, which is why one frame runs before the
		// save.
		UnityEngine.Object.Destroy(field[0]);
		UnityEngine.Object.Destroy(field[1]);
		Run("run 1");
		Manager.save_puzzles_on_field();
		Assert.Equal(0, PlayerPrefs.GetInt("puzzles_saved"));
		Assert.Empty(field);
	}

	// Not a mend: a restored piece outside the machine is dropped from the field by the next save (each plow turn).
	[Fact]
	public void a_saved_piece_outside_the_machine_is_not_restored_and_blocks_nothing()
	{
		// The position values contain '.', so Boot stores them as floats. x = 5.0 puts the piece
		// outside the machine.
		Boot("current_xp=244", "puzzles_saved=1", "s_puzzle_board=1", "s_puzzle_piece=0", "s_puzzle_pos_x=5.0", "s_puzzle_pos_y=0.5",
			"s_puzzle_pos_z=0.5", "s_puzzle_angle_x=0.0", "s_puzzle_angle_y=0.0", "s_puzzle_angle_z=0.0");
		Assert.Null(Find("Machine_Piece0(Clone)"));
		Assert.False(Manager.is_puzzle_piece_spawned());
	}
}
