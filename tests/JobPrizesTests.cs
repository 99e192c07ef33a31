// Prizes and collections through the start: won and collected, tiers and their bonuses, the prize screen, selling, the tier upgrade.
using System;
using System.Collections.Generic;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test here starts its own game process on this instance's data folder. Its outcome is read
/// back from PlayerPrefs, from State's statics and from the collections manager, so any save a test
/// needs has to be written before the start reads it.
/// </summary>
public class JobPrizesTests : IDisposable
{
	const BindingFlags ANY = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// This is the data folder that Start and Dispose pass to GameProcess. xUnit builds a new
	/// instance for each test, so each test gets its own folder.
	/// </summary>
	readonly string m_data = GameProcess.NewDataDir("job-prizes");
	/// <summary>
	/// Holds the output lines of the last command only, because Run clears it before each command.
	/// </summary>
	readonly List<string> m_out = new List<string>();
	/// <summary>
	/// Stays null until Start has run, so Run can only be called after Start.
	/// </summary>
	Commands m_commands;

	/// <summary>
	/// xUnit calls Dispose after each test, and it ends the process on this test's data folder.
	/// </summary>
	public void Dispose() { GameProcess.End(m_data); }

	// A new app process on a fresh data folder, the saved game (a returning player's, when given), the start up to Main.
	void Start(Action save = null, int seed = 7)
	{
		// The prefs below are written after Fresh and before StartGame, so the start loads them as
		// the saved game.
		GameProcess.Fresh(m_data);
		PlayerPrefs.SetInt("got_coin-attack_once", 1);
		// A fixed seed makes the random picks repeat from run to run. Checks on which prize drops,
		// such as the car below, depend on it.
		UnityEngine.Random.seed = seed;
		if (save != null)
		{
			// A set logoff_time makes the start treat the player as returning, which is why the
			// welcome screen's Continue is touched further down.
			PlayerPrefs.SetString("logoff_time", GameProcess.LOGOFF_LATER);
			save();
		}
		Commands.StartGame();
		// The command runner is made after StartGame, and its output goes into m_out for the error
		// check in Run.
		m_commands = new Commands { Output = m_out.Add };
		Run("wait 2");
		// Only a returning player lands on the welcome screen, so both kinds of start have to end
		// on Main for the assert that follows.
		if (save != null) Run("touch /Menus/WelcomeScreen/B_Continue");
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
	}

	void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			// Clearing the output first means the error check sees only this command's lines.
			m_out.Clear();
			m_commands.Execute(line);
			// Any output line that starts with "error" fails the test at the command that printed
			// it.
			Assert.DoesNotContain(m_out, l => l.StartsWith("error"));
		}
	}

	/// <summary>
	/// Reads the static on State on every use, so it always gives the current process's manager.
	/// </summary>
	static CollectionsManager Manager { get { return State.s_collections_manager_script; } }
	/// <summary>
	/// Reads the non-public array A_COLLECTION_SCRIPTS by name through SceneKit.Get and indexes it
	/// by the line's enum value.
	/// </summary>
	static Collection Line(CollectionsManager.PrizeLineIndex line) { return ((Collection[])SceneKit.Get(Manager, "A_COLLECTION_SCRIPTS"))[(int)line]; }
	/// <summary>
	/// The key is plain concatenation, so Count(10, 2) reads "collectable102". A key that was never
	/// set reads as 0.
	/// </summary>
	static int Count(int line, int member) { return PlayerPrefs.GetInt("collectable" + line + member, 0); }

	static void Owned(int line, params int[] counts)
	{
		// Writes members 0 to n-1 of the line. Owned(4, 1, 1, 1, 0) gives members 0 to 2 one copy
		// each and member 3 none.
		for (int i = 0; i < counts.Length; i++) PlayerPrefs.SetInt("collectable" + line + i, counts[i]);
	}

	// A saved prize lying on the field (set, member) at x.
	static void OnField(int index, int set, int member, float x)
	{
		// trinks_saved is set to index + 1, so the last call fixes the total. OnField calls
		// therefore go in rising index order (0, 1, 2); otherwise the later prizes would fall
		// outside the count.
		PlayerPrefs.SetInt("trinks_saved", index + 1);
		PlayerPrefs.SetInt("s_trink_set" + index, set);
		PlayerPrefs.SetInt("s_trink_member" + index, member);
		PlayerPrefs.SetFloat("s_trink_pos_x" + index, x);
		PlayerPrefs.SetFloat("s_trink_pos_y" + index, 0.2f);
		PlayerPrefs.SetFloat("s_trink_pos_z" + index, -1.2f);
		// All three angles are saved as 0, so the restored prize lies flat.
		foreach (string a in new[] { "x", "y", "z" }) PlayerPrefs.SetFloat("s_trink_angle_" + a + index, 0f);
	}

	// ---- Job 1: a prize is put on the field and collected, or falls off the sides

	[Fact]
	public void a_coin_streak_and_a_prize_box_put_prizes_on_the_field_the_pan_counts_them_and_the_sides_take_them_for_shake_points()
	{
		Start();
		// A new player's start already has exactly one prize on the field, and it is kept for the
		// side-pan check at the end.
		Assert.Single(Manager.a_obj_trinkets_in_play_area);
		GameObject first_prize = Manager.a_obj_trinkets_in_play_area[0];

		// Four coins in a row: the streak's points reach the first drop's need, and the first drop is a prize (a car, once)
		for (int i = 0; i < 4; i++) Run("trigger /Machine/Pan_Player /Coin_Gold(Clone)");
		Run("wait 1.5");
		Assert.Equal(2, Manager.a_obj_trinkets_in_play_area.Count);
		GameObject car = Manager.a_obj_trinkets_in_play_area[1];
		Assert.EndsWith("Car(Clone)", car.name);

		// Dropping the car into the player's pan and running 2 seconds lets the collection finish.
		// Unity's bool check on a destroyed object then gives false.
		Run("trigger /Machine/Pan_Player " + Commands.PathOf(car), "run 2");
		Assert.False(car);
		int cars = 0;
		for (int i = 0; i < 4; i++) cars += Count(10, i);
		Assert.Equal(1, cars);
		Assert.True(Pan_Player.PrizePopupActive);

		// A prize box for the starting 5 dozer dollars
		Run("click B_BonusItems", "click BonusItemsPopup/B_PrizeBox", "wait 4");
		// The box costs all of the 5 starting dozer dollars. The field goes from 1 prize (after
		// the car) to 2.
		Assert.Equal(0, State.PlayerDozerDollars);
		Assert.Equal(2, Manager.a_obj_trinkets_in_play_area.Count);

		// Off the sides without the whistles' bonus: lost, 90 shake points
		int shake_points = Spawner.CurrentShakePoints;
		Run("trigger /Machine/Pan_Left " + Commands.PathOf(first_prize), "run 2");
		Assert.False(first_prize);
		Assert.Equal(0, Count(0, 1));
		Assert.Equal(shake_points + 90, Spawner.CurrentShakePoints);
		Assert.True(Pan_Carnie.GutterPrizePopupActive);
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(9, true)]
	public void a_giant_coin_puts_a_prize_on_the_field_only_with_the_fish_bonus(int fish_tier, bool prizes)
	{
		Start(() =>
		{
			PlayerPrefs.SetInt("fish_cbonus", fish_tier);
			// Four giant coins are saved, at x = -0.6, -0.2, 0.2 and 0.6.
			PlayerPrefs.SetInt("sp_coins_saved", 4);
			for (int i = 0; i < 4; i++)
			{
				PlayerPrefs.SetInt("s_sp_coin_type" + i, Coin.type_to_index(Coin.Type.Giant));
				PlayerPrefs.SetFloat("s_sp_coin_x" + i, -0.6f + 0.4f * i);
				PlayerPrefs.SetFloat("s_sp_coin_y" + i, 0.2f);
				PlayerPrefs.SetFloat("s_sp_coin_z" + i, 0.3f);
			}
		});
		List<CollectionsManager.PrizeSpawnType> spawned = new List<CollectionsManager.PrizeSpawnType>();
		// Records only the spawns of type GiantCoinPrizeLineBonus, so prizes from other sources
		// don't count.
		CollectionsManager.on_prize_spawned_event += (name, type) => { if (type == CollectionsManager.PrizeSpawnType.GiantCoinPrizeLineBonus) spawned.Add(type); };
		for (int i = 0; i < 4; i++) Run("trigger /Machine/Pan_Player /Coin_Giant(Clone)");
		// Checks only whether any such prize spawned, not how many.
		Assert.Equal(prizes, spawned.Count > 0);
	}

	// ---- Job 2: a completed tier applies its line's bonus; the top tier unlocks dozer dollars

	[Fact]
	public void completing_a_tier_applies_the_lines_bonus_and_the_top_tier_unlocks_dozer_dollars()
	{
		Start(() =>
		{
			Owned(4, 1, 1, 1, 0);
			Owned(2, 7, 7, 7, 6);
			PlayerPrefs.SetInt("gems_cbonus", 5);
			OnField(0, 4, 3, 0f);
			OnField(1, 1, 0, -0.5f);
			OnField(2, 2, 3, 0.5f);
		});
		// Before the whistle, the save-from-sides bonus is at 0 and dozer dollars are still
		// locked.
		Assert.Equal(0, State.s_save_from_sides_bonus_index);
		Assert.True(State.DozerDollarsFeatureLocked);

		// The gold whistle completes the first set of whistles: tier 1, the save-from-sides bonus
		Run("trigger /Machine/Pan_Player /GoldWhistle(Clone)", "wait 3");
		Assert.Equal(1, PlayerPrefs.GetInt("whistles_cbonus"));
		Assert.Equal(1, State.s_save_from_sides_bonus_index);
		Assert.Equal("Tier 1 of 6 unlocked!", CollectionsManager.RewardUnlockedPopupText);
		Assert.Equal(ScreenType.Prize, Menus.CurrentScreen);

		// Now a prize off the sides is saved: counted for its line, and still 90 shake points
		int shake_points = Spawner.CurrentShakePoints;
		Run("trigger /Machine/Pan_Left /RedDie(Clone)", "run 2");
		Assert.Equal(1, Count(1, 0));
		Assert.Equal(shake_points + 90, Spawner.CurrentShakePoints);

		// The diamond makes 7 full sets of gems: held at tier 6, the top one, which unlocks dozer dollars
		Run("trigger /Machine/Pan_Player /Diamond(Clone)", "wait 3");
		Assert.Equal(6, PlayerPrefs.GetInt("gems_cbonus"));
		Assert.Equal(6, State.s_special_coin_value_bonus_index);
		Assert.False(State.DozerDollarsFeatureLocked);
		Assert.Equal(1, PlayerPrefs.GetInt("dozer_dollars_unlocked"));
		Assert.True(Manager.dozer_dollar_tier_reached());
	}

	[Theory]
	[InlineData(false, new[] { 3, 5, 0, 2 }, 0)]
	[InlineData(false, new[] { 3, 5, 2, 4 }, 2)]
	[InlineData(false, new[] { 8, 9, 8, 8 }, 6)]
	[InlineData(true, new[] { 8, 9, 8, 8 }, 8)]
	[InlineData(true, new[] { 12, 10, 11, 15 }, 9)]
	public void the_tier_is_the_fewest_owned_of_the_line_held_at_6_until_upgraded_and_at_9_after(bool upgraded, int[] counts, int tier)
	{
		Start(() =>
		{
			Owned(0, counts);
			if (upgraded) PlayerPrefs.SetInt("Set0::TierUnlock", 1);
		});
		// Calls update_tier_status directly, then checks both the saved tier and the bonus index
		// on State.
		Line(CollectionsManager.PrizeLineIndex.Bears).update_tier_status();
		Assert.Equal(tier, PlayerPrefs.GetInt("bears_cbonus"));
		Assert.Equal(tier, State.s_coin_regen_bonus_index);
	}

	// ---- Job 3: the prize screen, scrolling, a prize previewed and sold

	[Fact]
	public void the_prize_screen_scrolls_previews_a_prize_and_sells_it_for_coins()
	{
		Start(() =>
		{
			Owned(0, 2, 1, 1, 1);
			PlayerPrefs.SetInt("bears_cbonus", 1);
			PlayerPrefs.SetInt("total_coins", 100);
		});
		Run("click B_Prizes", "wait 1");
		Assert.Equal(ScreenType.Prize, Menus.CurrentScreen);
		// The manager's own transform is the list that scrolls, so its local y measures the
		// scroll.
		Transform list = Manager.transform;
		float y = list.localPosition.y;
		// Dragging up by 200 must raise the list by more than 0.1 and keep it within -0.8 to 3.5.
		Run("drag Collection_Dice/Prize0 0 200", "wait 2");
		Assert.True(list.localPosition.y > y + 0.1f);
		Assert.InRange(list.localPosition.y, -0.8f, 3.5f);

		Run("touch Collection_Bears/Prize0");
		GameObject preview = (GameObject)SceneKit.Get(Manager, "m_object_being_displayed");
		Assert.Equal("BrownBear(Clone)", preview.name);
		// The preview is untagged and has no Rigidbody, so it is a display copy that physics
		// doesn't move.
		Assert.Equal("Untagged", preview.tag);
		Assert.Null(preview.GetComponent<Rigidbody>());
		Assert.Equal("Sell 1 Bear for 10 Coins.", Manager.TEXT_LINE_3_TRADE_MESSAGE.text);
		// Member 0 has two copies, so selling one leaves the set whole and no lock warning shows.
		Assert.False(Manager.OBJ_T_SELLING_WILL_LOCK.activeSelf);

		Run("touch PrizeInfoArea/B_Sell", "run 30");
		// 100 + 10 = 110 coins. Member 0 goes from 2 to 1 and its label reads x1. The tier stays 1
		// because every member still has at least one copy.
		Assert.Equal(110, State.PlayerCoins);
		Assert.Equal(1, Count(0, 0));
		Assert.Equal("x1", Line(CollectionsManager.PrizeLineIndex.Bears).A_COLLECTABLES_TEXT[0].text);
		Assert.Equal(1, PlayerPrefs.GetInt(Collection.PLAYER_PREF_PRIZE_SOLD_COUNTER));
		Assert.Equal(1, State.s_coin_regen_bonus_index);
	}

	[Fact]
	public void selling_the_last_copy_of_a_set_warns_and_drops_the_tier_and_with_none_left_nothing_is_sold()
	{
		Start(() =>
		{
			Owned(0, 1, 1, 1, 1);
			PlayerPrefs.SetInt("bears_cbonus", 1);
			PlayerPrefs.SetInt("total_coins", 100);
		});
		// Prize2 (member 2) has a single copy, so selling it would empty the set and the warning
		// shows.
		Run("click B_Prizes", "wait 1", "touch Collection_Bears/Prize2");
		Assert.True(Manager.OBJ_T_SELLING_WILL_LOCK.activeSelf);
		Run("touch PrizeInfoArea/B_Sell", "run 30");
		Assert.Equal(110, State.PlayerCoins);
		Assert.Equal(0, Count(0, 2));
		// With member 2 at 0 the fewest owned is 0, so the tier and the bonus index fall to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("bears_cbonus"));
		Assert.Equal(0, State.s_coin_regen_bonus_index);

		// A second sale with no copy left changes nothing: the coins stay 110 and the sold counter
		// stays 1.
		Run("touch PrizeInfoArea/B_Sell", "run 30");
		Assert.Equal(110, State.PlayerCoins);
		Assert.Equal(0, Count(0, 2));
		Assert.Equal(1, PlayerPrefs.GetInt(Collection.PLAYER_PREF_PRIZE_SOLD_COUNTER));
	}

	// ---- Job 4: the tier upgrade for dozer dollars, refused when they are too few

	[Fact]
	public void the_tier_upgrade_costs_10_dozer_dollars_raises_the_tier_at_once_and_is_refused_with_too_few()
	{
		Start(() =>
		{
			Owned(2, 7, 7, 7, 7);
			PlayerPrefs.SetInt("gems_cbonus", 6);
			PlayerPrefs.SetInt("dozer_dollars_unlocked", 1);
			PlayerPrefs.SetInt("total_dozer_dollars", 14);
		});
		Run("click B_Prizes", "wait 1", "touch Collection_Gems/Lock");
		Assert.True(Manager.OBJ_B_UPGRADE.activeSelf);
		Run("touch PrizeInfoArea/B_Upgrade", "run 30", "touch Popup_PrizeTierUpgrade(Clone)/Yes", "wait 2");
		// 14 - 10 = 4 dozer dollars. The limit becomes 9, and the tier rises at once to 7, the
		// fewest owned.
		Assert.Equal(4, State.PlayerDozerDollars);
		Assert.Equal(1, PlayerPrefs.GetInt("Set2::TierUnlock"));
		Assert.Equal(9, Line(CollectionsManager.PrizeLineIndex.Gems).get_tier_limit());
		Assert.Equal(7, PlayerPrefs.GetInt("gems_cbonus"));
		Assert.Equal(7, State.s_special_coin_value_bonus_index);

		// With 4 dozer dollars left, the hearts upgrade is refused: no key is written, the limit
		// stays 6, and the not-enough popup opens.
		Run("touch Collection_Hearts/Lock", "touch PrizeInfoArea/B_Upgrade", "run 30", "touch Popup_PrizeTierUpgrade(Clone)/Yes", "wait 2");
		Assert.Equal(4, State.PlayerDozerDollars);
		Assert.False(PlayerPrefs.HasKey("Set3::TierUnlock"));
		Assert.Equal(6, Line(CollectionsManager.PrizeLineIndex.Hearts).get_tier_limit());
		Assert.True(GameObject.Find("Popup_NotEnoughDozerDollars(Clone)"));
	}

	// ---- Mended slips

	[Fact]
	public void the_puppy_preview_is_raised_as_its_offset_says()
	{
		Start(() => Owned(9, 1, 1, 1, 1));
		Run("click B_Prizes", "wait 1", "touch Collection_Puppies/Prize0");
		GameObject preview = (GameObject)SceneKit.Get(Manager, "m_object_being_displayed");
		// The puppy preview sits 0.05 above the selected spawn point, compared to 3 decimal
		// places.
		Assert.Equal(Manager.TRANS_SELECTED_SPAWN_POINT.position.y + 0.05f, preview.transform.position.y, 3);
	}

	[Fact]
	public void a_saved_prize_that_fits_no_line_stops_the_load_without_pairing_later_prizes_with_it()
	{
		// Set 99 matches no line, so the saved prize can't be restored.
		Start(() => { OnField(0, 99, 0, 0f); });
		GameObject prize = Manager.spawn_random_prize_from_box();
		Run("trigger /Machine/Pan_Player " + Commands.PathOf(prize), "run 2");
		int owned = 0;
		// Sums all 11 lines times 4 members. Only the new prize may be counted, and 292 checks
		// that nothing was stored under set 99.
		for (int line = 0; line < 11; line++)
			for (int i = 0; i < 4; i++) owned += Count(line, i);
		Assert.Equal(1, owned);
		Assert.False(PlayerPrefs.HasKey("collectable990"));
	}

	[Fact]
	public void a_load_stopped_by_a_bad_saved_prize_still_reads_the_highest_tier_reached()
	{
		Start(() =>
		{
			OnField(0, 99, 0, 0f);
			// max_unlocked_tier is saved as 6 next to the bad saved prize, so the check shows it
			// is still read.
			PlayerPrefs.SetInt("max_unlocked_tier", 6);
		});
		Assert.True(Manager.dozer_dollar_tier_reached());
	}
}
