// Coin play through the start: drop, plow, pan payouts and specials, gutter and shake, streaks, XP and level bonuses, coin box and tips.
using System;
using Host;
using UnityEngine;
using Xunit;

[Collection("Game engine")]
public class JobCoinsTests : IDisposable
{
	/// <summary>
	/// Each test gets a new folder path, because xUnit makes a new instance of the class for every
	/// test; the folder is only made once the game writes to it.
	/// </summary>
	readonly string m_data = GameProcess.NewDataDir("job-coins");
	/// <summary>
	/// One command runner is shared by every step of a test, and its printed output is discarded;
	/// these tests check game state rather than logs.
	/// </summary>
	readonly Commands m_commands = new Commands { Output = _ => { } };

	/// <summary>
	/// Runs after every test, even a failed one: it resets the engine and deletes this test's
	/// folder.
	/// </summary>
	public void Dispose() { GameProcess.End(m_data); }

	/// <summary>Boots Main on a saved game made of these prefs; an existing player (a logoff time) passes the welcome screen.</summary>
	void boot(object[] prefs = null, bool existing_player = false, params Coin.Type[] specials)
	{
		// Everything below writes prefs, so it must come after Fresh has reset the engine and
		// pointed it at this test's folder.
		GameProcess.Fresh(m_data);
		// Every boot sets this flag first, so a test can still override it through its own prefs.
		PlayerPrefs.SetInt("got_coin-attack_once", 1);
		if (existing_player) PlayerPrefs.SetString("logoff_time", GameProcess.LOGOFF_LATER);
		// Applied after the defaults above, so a pair here wins; a null value deletes the key.
		if (prefs != null) GameProcess.SetPrefs(prefs);
		// Always written, so a test with no specials saves 0 here even if its prefs set this key.
		PlayerPrefs.SetInt("sp_coins_saved", specials.Length);
		for (int i = 0; i < specials.Length; i++)
		{
			PlayerPrefs.SetInt("s_sp_coin_type" + i, (int)specials[i]);
			// Specials sit in a row 0.2 apart at one height and depth: five specials land at x
			// -0.6, -0.4, -0.2, 0 and 0.2.
			PlayerPrefs.SetFloat("s_sp_coin_x" + i, -0.6f + 0.2f * i);
			PlayerPrefs.SetFloat("s_sp_coin_y" + i, 0.17f);
			PlayerPrefs.SetFloat("s_sp_coin_z" + i, -1.9f);
		}
		Commands.StartGame();
		// A new player only runs 3 frames; an existing one waits 2 s and taps Continue. Either way
		// Main must be the current screen.
		GameProcess.PassWelcome(m_commands, existing_player);
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
	}

	/// <summary>
	/// Runs the commands in order, each one finishing before the next starts.
	/// </summary>
	void run(params string[] lines)
	{
		foreach (string line in lines) m_commands.Execute(line);
	}

	// The saved game's prefs: key, value pairs.
	static object[] Prefs(params object[] kv) { return kv; }

	/// <summary>
	/// Matches by substring, so "Coin_Silver(Clone)" counts every live silver clone.
	/// </summary>
	static int count(string name_part)
	{
		int n = 0;
		foreach (GameObject go in Commands.AllObjects()) if (go.name.Contains(name_part)) n++;
		return n;
	}

	/// <summary>
	/// Fires the player pan's trigger with the coin, as if that coin had fallen in; it uses its own
	/// runner, so it works from static tests too.
	/// </summary>
	static void collect(string coin) { new Commands { Output = _ => { } }.Execute("trigger /Machine/Pan_Player " + coin); }

	// ---- 1. Drop

	[Fact]
	public void a_touch_on_the_field_drops_one_coin_there_and_with_no_coins_the_out_of_coins_popup_opens()
	{
		// With 2 coins and four drop indicators, the first drop leaves 1 coin and 3 indicators.
		boot(Prefs("total_coins", 2), true);
		Assert.Equal(2, State.PlayerCoins);
		int coins_on_field = State.s_spawner_script.get_total_coins();
		run("touch /Machine/DropArea 0.4 0.5 1.0");
		Assert.Equal(1, State.PlayerCoins);
		Assert.Equal(coins_on_field + 1, State.s_spawner_script.get_total_coins());
		Assert.Equal(3, sGame.AvailableCoinDrops);
		GameObject dropped = null;
		// The dropped coin is found by its exact landing position, which the touch's coordinates
		// decide.
		foreach (GameObject go in Commands.AllObjects())
			if (go.name.StartsWith("Coin_Gold") && go.transform.position == new Vector3(0.4f, 1f, 1.3f)) dropped = go;
		Assert.NotNull(dropped);

		// Elsewhere: nothing drops
		run("touch /Machine/MBP_Floor");
		Assert.Equal(1, State.PlayerCoins);
		Assert.Equal(coins_on_field + 1, State.s_spawner_script.get_total_coins());

		// The last coin, then (after the grace second) a tap with none left: the popup, no coin
		run("touch /Machine/DropArea 0 0.5 1.0", "wait 1.5", "touch /Machine/DropArea 0 0.5 1.0", "run 2");
		Assert.Equal(0, State.PlayerCoins);
		// Only two coins were added: the tap with no coins left opened the popup and dropped
		// nothing.
		Assert.Equal(coins_on_field + 2, State.s_spawner_script.get_total_coins());
		Assert.Equal(1, count("Popup_OutOfCoins"));
	}

	[Fact]
	public void drops_are_limited_by_the_indicators_which_come_back_and_grow_to_five_from_fifty_coins()
	{
		boot(Prefs("total_coins", 10));
		// Four drops use all four indicators: 10 coins become 6.
		run("touch /Machine/DropArea", "touch /Machine/DropArea", "touch /Machine/DropArea", "touch /Machine/DropArea");
		Assert.Equal(0, sGame.AvailableCoinDrops);
		// A fifth touch with no indicator left drops nothing, so coins stay at 6, and starts the
		// out-of-drops effect.
		run("touch /Machine/DropArea");
		Assert.Equal(6, State.PlayerCoins);
		Assert.True(sGame.OutOfDropsEffectActive);
		run("wait 1.2");
		Assert.Equal(4, sGame.AvailableCoinDrops);

		// A second boot in the same test: Fresh resets the statics first. After one drop, 51 coins
		// become 50, enough for a fifth indicator.
		boot(Prefs("total_coins", 51));
		run("touch /Machine/DropArea");
		Assert.Equal(5, sGame.MaxCoinDrops);
	}

	// ---- 2. Plow

	[Fact]
	public void the_plow_goes_back_and_forth_and_saves_the_field_at_its_back_turn()
	{
		boot(null, true, Coin.Type.Blue, Coin.Type.Red);
		Transform plow = GameObject.Find("/Machine/Plow").transform;
		// The blue special leaves the field, but the saved count stays 2 until the plow saves the
		// field again.
		collect("/Coin_Blue(Clone)");
		Assert.Equal(2, PlayerPrefs.GetInt("sp_coins_saved"));
		// Forward (z falls to 0.43), back (z rises to 1.48), forward again: the turn at the back saves the field.
		float last = plow.position.z, max_z = float.MinValue;
		bool went_back = false, turned_at_back = false;
		// Each pass runs one frame and stops once the plow, after moving back (z rising), moves
		// forward again; 300 frames is the limit.
		for (int i = 0; i < 300 && !turned_at_back; i++)
		{
			run("run 1");
			if (plow.position.z > last) went_back = true;
			else if (went_back && plow.position.z < last) turned_at_back = true;
			max_z = Math.Max(max_z, plow.position.z);
			last = plow.position.z;
		}
		Assert.True(turned_at_back);
		Assert.True(max_z >= 1.48f);
		// A few more frames let the save finish. Afterwards only Red is saved, at index 0.
		run("run 3");
		Assert.Equal(1, PlayerPrefs.GetInt("sp_coins_saved"));
		Assert.Equal((int)Coin.Type.Red, PlayerPrefs.GetInt("s_sp_coin_type0"));
	}

	// ---- 3. Payout by coin type (State's tables), XP, specials

	[Theory]
	[InlineData(Coin.Type.Gold, 0, 1, 1)]
	[InlineData(Coin.Type.Silver, 0, 2, 1)]
	[InlineData(Coin.Type.GameCenter, 0, 3, 1)]
	[InlineData(Coin.Type.XP15, 0, 2, 17)]
	[InlineData(Coin.Type.Giant, 0, 5, 1)]
	[InlineData(Coin.Type.Blue, 3, 3, 1)]
	[InlineData(Coin.Type.Silver, 5, 4, 1)]
	[InlineData(Coin.Type.Giant, 3, 8, 1)]
	[InlineData(Coin.Type.Orange, 9, 5, 1)]
	public void a_collected_coin_pays_by_its_type_and_the_special_value_bonus(Coin.Type type, int gems_index, int coins, int xp)
	{
		// For Gold, a Silver special is placed but a plain gold coin from the field is the one
		// collected. Other types collect the placed special. Silver pays 2 at bonus index 0 and 4
		// at index 5; Giant pays 5 at index 0 and 8 at index 3.
		boot(Prefs("total_coins", 10, "gems_cbonus", gems_index, "fish_cbonus", 0), true, type == Coin.Type.Gold ? Coin.Type.Silver : type);
		int xp_before = Progression.CurrentXP;
		collect(type == Coin.Type.Gold ? "Coin_Gold(Clone)#1" : "/Coin_" + type + "(Clone)");
		Assert.Equal(10 + coins, State.PlayerCoins);
		Assert.Equal(10 + coins, PlayerPrefs.GetInt("total_coins"));
		Assert.Equal(xp_before + xp, Progression.CurrentXP);
	}

	[Fact]
	public void specials_run_their_effects_shower_giant_coin_wall_gift_and_game_center()
	{
		boot(null, true, Coin.Type.Blue, Coin.Type.Red, Coin.Type.Teal, Coin.Type.Orange, Coin.Type.GameCenter);
		int specials = State.s_spawner_script.get_special_coins_in_game().Count;
		collect("/Coin_Blue(Clone)");
		run("wait 1.5");
		// After the blue coin's 1.5 s effect, eight sparkling gold box coins are on the field.
		Assert.Equal(8, count("Coin_Gold_Box_Sparkling(Clone)"));
		Assert.True(Pan_Player.BlueCoinPopupActive);

		collect("/Coin_Red(Clone)");
		run("wait 1.5");
		Assert.Equal(1, count("Coin_Giant(Clone)"));
		// The giant coin's first landing shakes the field
		Rigidbody near = null;
		// Picks a plain gold coin near the front (z above -1.7) and watches its velocity for the
		// shake.
		foreach (GameObject go in Commands.AllObjects()) if (go.name == "Coin_Gold(Clone)" && go.transform.position.z > -1.7f) near = go.rigidbody;
		run("trigger /Machine/CoinLandingTrigger Coin_Giant(Clone)", "wait 1");
		Assert.True(near.velocity.y > 1f);

		GameObject wall = Commands.Resolve("/Machine/Coin_Walls/Wall_Left");
		Assert.False(wall.activeSelf);
		collect("/Coin_Teal(Clone)");
		Assert.True(wall.activeSelf);

		collect("/Coin_Orange(Clone)");
		// The four collected specials are gone, and the effects add one special and then four
		// more.
		Assert.Equal(specials - 4 + 1 + 4, State.s_spawner_script.get_special_coins_in_game().Count);

		collect("/Coin_GameCenter(Clone)");
		run("run 1");
		Assert.True(GameObject.Find("/Machine/Pan_Player/GC_Objects_Back").activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("gc_obj_collected"));
	}

	// ---- 4. Gutter and shake

	[Fact]
	public void a_coin_off_the_side_gives_shake_points_and_a_full_meter_lets_the_player_shake_by_tilting()
	{
		boot(Prefs("shake_points", 640));
		// A coin off the left side adds 10 points (640 becomes 650), which puts the meter at level
		// 2.
		run("trigger /Machine/Pan_Left Coin_Gold(Clone)#1", "wait 2");
		Assert.Equal(650, PlayerPrefs.GetInt("shake_points"));
		Assert.Equal(2, Spawner.ShakeLevel);
		Rigidbody coin = GameObject.Find("Coin_Gold(Clone)").rigidbody;
		// The tilt shakes at level 2 for 645 points: 650 becomes 5.
		run("tilt 0 0 -3", "tilt 0 0 -1", "run 3");
		Assert.Equal(5, PlayerPrefs.GetInt("shake_points"));
		Assert.NotEqual(Vector3.zero, coin.velocity);
	}

	/// <summary>
	/// Costs follow from the cases. Level 1 costs 325, so 324 is too few and 325 goes to 0. Level 2
	/// costs 645 (700 leaves 55). Level 3 costs 955 (960 leaves 5).
	/// </summary>
	[Theory]
	[InlineData(324, 324)]
	[InlineData(325, 0)]
	[InlineData(700, 55)]
	[InlineData(960, 5)]
	public void the_shake_button_costs_by_the_meter_level(int points, int left)
	{
		boot(Prefs("shake_points", points), true);
		run("click B_Shake", "run 2");
		Assert.Equal(left, Spawner.CurrentShakePoints);
	}

	// ---- 5. Streaks

	[Fact]
	public void a_streak_of_five_coins_ends_in_a_silver_coin_and_the_first_bonus_a_prize()
	{
		boot(null, true);
		for (int i = 0; i < 5; i++) collect("Coin_Gold(Clone)#1");
		int silver = count("Coin_Silver(Clone)");
		// Both baselines are taken right after the streak; the silver coin and the prize appear
		// only after the 1.5 s wait.
		int prizes = State.s_collections_manager_script.a_obj_trinkets_in_play_area.Count;
		Assert.True(Pan_Player.CoinAttackPopupActive);
		run("wait 1.5");
		Assert.Equal(silver + 1, count("Coin_Silver(Clone)"));
		Assert.Equal(prizes + 1, State.s_collections_manager_script.a_obj_trinkets_in_play_area.Count);
		// The bonus resets this counter to 0. The streak test below expects the key never to be
		// written at all.
		Assert.Equal(0, PlayerPrefs.GetInt("special_drop_counter"));
	}

	[Fact]
	public void a_streak_below_the_requirement_gives_no_bonus()
	{
		boot(null, true);
		int prizes = State.s_collections_manager_script.a_obj_trinkets_in_play_area.Count;
		int silver = count("Coin_Silver(Clone)");
		// Three coins give 36 streak points, below the first requirement of 40 (four would give 50)
		for (int i = 0; i < 3; i++) collect("Coin_Gold(Clone)#1");
		run("wait 1.5");
		Assert.Equal(prizes, State.s_collections_manager_script.a_obj_trinkets_in_play_area.Count);
		Assert.Equal(silver, count("Coin_Silver(Clone)"));
		Assert.False(PlayerPrefs.HasKey("special_drop_counter"));
	}

	// ---- 6. XP and level bonuses

	[Fact]
	public void xp_to_the_next_level_levels_up_gives_the_bonus_and_shows_the_level_up_then_the_regen_popup()
	{
		// 150 XP is level 3. The XP15 coin gives 17 XP, making 167, which passes level 4's 160.
		boot(Prefs("current_xp", 150), true, Coin.Type.XP15);
		Assert.Equal(3, Progression.CurrentLevel);
		Assert.Equal(40, State.get_regen_limit());
		collect("/Coin_XP15(Clone)");
		Assert.Equal(4, Progression.CurrentLevel);
		Assert.Equal(167, PlayerPrefs.GetInt("current_xp"));
		Assert.Equal(41, State.get_regen_limit());
		Assert.True(Progression.LevelUpPopupActive);
		Assert.False(Progression.PlusOneRegenPopupActive);
		// The regen popup opens only once the level-up popup is dismissed.
		run("click LevelUpPopup/B_Ok", "run 1");
		Assert.True(Progression.PlusOneRegenPopupActive);
	}

	[Theory]
	[InlineData(39, 1, 40)]
	[InlineData(40, 2, 100)]
	[InlineData(160, 4, 220)]
	[InlineData(220, 5, 305)]
	public void the_level_curve(int xp, int level, int next)
	{
		// Each case is a boundary. 39 XP is level 1 (next at 40), 40 is level 2 (next at 100), and
		// 160 is level 4 (next at 220).
		boot(Prefs("current_xp", xp));
		Assert.Equal(level, Progression.CurrentLevel);
		Assert.Equal(next, Progression.NextLevelXPRequirement);
	}

	[Theory]
	[InlineData(0, 1, "level_bonus_giantcoin", 46)]
	[InlineData(1, 2, "level_bonus_regenlimit", 40)]
	public void the_level_bonus_list_a_or_b(int legacy_pref, int giant_coins, string level_3_sprite, int regen_limit)
	{
		// 99 XP plus the gold coin's 1 makes 100, which is level 3. The pref picks the bonus list:
		// with 0 the regen limit is 46 and no giant coin appears; with 1 the limit stays 40 and
		// one giant coin appears.
		boot(Prefs("current_xp", 99, "ABTest::MaxRegen", legacy_pref));
		collect("Coin_Gold(Clone)#1");
		Assert.Equal(3, Progression.CurrentLevel);
		run("wait 1.5");
		Assert.Equal(regen_limit, State.get_regen_limit());
		Assert.Equal(level_3_sprite, Progression.LevelBonusSpriteName);
		Assert.Equal(giant_coins - 1, count("Coin_Giant(Clone)"));
	}

	// ---- 7. Coin box, one-time tips

	[Fact]
	public void a_collected_coin_box_pays_its_coins()
	{
		// The saved box record is taken as the game stores it. Collecting the box takes 3 coins to
		// 13, so it pays 10.
		boot(Prefs("total_coins", 3, "num_extras_saved", 1, "extra0", "CoinBox|0|0.2|-2.1|0|0|0"), true);
		run("trigger /Machine/Pan_Player /CoinBox(Clone)", "run 2");
		Assert.Equal(13, State.PlayerCoins);
		Assert.Equal(0, count("CoinBox(Clone)"));
	}

	[Fact]
	public void the_single_drop_tip_shows_once_after_five_single_drops()
	{
		boot(Prefs("total_coins", 10), true);
		// The 1.2 s wait after each drop lets all drop indicators come back, as in the drop test,
		// so every drop is a single one.
		for (int i = 0; i < 5; i++) run("touch /Machine/DropArea", "wait 1.2");
		GameObject prompt = Commands.Resolve("TryTappingPrompt");
		Assert.True(prompt.activeSelf);
		// The game is frozen (time scale 0) while the tip shows.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1, PlayerPrefs.GetInt("got_single-drop_tip_once"));
		run("run 10", "click TryTappingPrompt");
		Assert.False(prompt.activeSelf);
		Assert.True(Time.timeScale > 0f);
		// The flag is now set, so five more single drops don't show the tip again.
		for (int i = 0; i < 5; i++) run("touch /Machine/DropArea", "wait 1.2");
		Assert.False(prompt.activeSelf);
	}

	// ---- Slips

	[Fact]
	public void a_coin_to_make_special_picked_on_the_edge_is_replaced_by_a_plain_coin_off_the_edge()
	{
		// Two plain coins: index 0 on the side edge, index 1 in the middle; no coins with a box collider.
		boot(Prefs("s_nb_coins_saved", 2, "s_nbCoinx0", 1.0f, "s_nbCoinz0", -1f, "s_nbCoinx1", 0f, "s_nbCoinz1", -1f), true);
		// Both plain coins come from the saved prefs, so the field holds only these two.
		Assert.Equal(2, State.s_spawner_script.get_total_coins());
		int seed = 0;
		// Finds the first seed whose first Range(0, 2) draw is 0, then sets it again. The test
		// relies on the conversion's first draw picking index 0, the coin on the edge.
		while (true) { UnityEngine.Random.seed = seed; if (UnityEngine.Random.Range(0, 2) == 0) break; seed++; }
		UnityEngine.Random.seed = seed;
		State.s_spawner_script.convert_random_coin_to_specific_special(Coin.Type.Silver, false);
		Assert.Single(State.s_spawner_script.get_special_coins_in_game());
		// The special is placed at x 0, where the middle coin was, not at the edge coin's x of 1.
		Assert.Equal(0f, State.s_spawner_script.get_special_coins_in_game()[0].transform.position.x);
	}
}
