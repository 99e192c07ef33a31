// Keeping the game between runs: save and restore, coin regeneration, welcome back, notifications, first run, updates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game through text commands across simulated process starts on one data folder,
/// checking what a pause or quit saves and what the next start restores or pays out. Each test
/// calls start, which resets the engine and statics with GameProcess.Fresh, lets an optional
/// callback change the folder or PlayerPrefs as if time had passed, then starts the game. The
/// helpers read back cloned field objects, the local notification store and private fields by
/// reflection. pass_minutes moves the saved logoff time and every pending notification's fire time
/// back together, so time away is simulated without any real waiting.
/// </summary>
public class JobSessionsTests : IDisposable
{
	/// <summary>
	/// Static and instance, public and non-public, so get can reach private instance fields on
	/// objects and private static fields on types alike.
	/// </summary>
	const BindingFlags ANY = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	readonly string m_data = GameProcess.NewDataDir("sessions");
	/// <summary>
	/// Filled through EngineHost.Log from each start on and never cleared by start itself, so lines
	/// from earlier starts stay unless a test clears the list.
	/// </summary>
	readonly List<string> m_log = new List<string>();
	/// <summary>
	/// Set on every start; calling run before any start dereferences null and throws a
	/// NullReferenceException.
	/// </summary>
	Commands m_commands;

	public void Dispose()
	{
		// Puts logging back on the console before the folder is ended, so nothing later is added
		// to this instance's list.
		EngineHost.Log = Console.WriteLine;
		GameProcess.End(m_data);
	}

	// A start of the program on the data folder, as a new process (GameProcess.Fresh: the engine and the statics as
	// they first were). `before` plays the part of what changed in the folder while the game was not running.
	void start(Action before = null)
	{
		GameProcess.Fresh(m_data);
		EngineHost.Log = m_log.Add;
		m_commands = new Commands { Output = _ => { } };
		// Runs after Fresh but before StartGame, so whatever it changes is what the game reads
		// when it starts.
		if (before != null) before();
		Commands.StartGame();
		Assert.Equal(Scenes.MAIN, Application.loadedLevelName);
		run("run 30");
	}

	/// <summary>
	/// A Type argument reads a static field with a null target; any other object reads an instance
	/// field of its runtime type.
	/// </summary>
	static object get(object o, string field) { return (o as Type ?? o.GetType()).GetField(field, ANY).GetValue(o is Type ? null : o); }
	void run(params string[] lines) { foreach (string l in lines) m_commands.Execute(l); }

	// Drops n coins from the drop area (the limiter lets four go at once, its indicators come back after a while).
	void drop(int n)
	{
		// Waits after every fourth touch (i = 3, 7, …): drop(8) waits twice and drop(2) never
		// waits.
		for (int i = 0; i < n; i++) { run("touch /Machine/DropArea"); if (i % 4 == 3) run("wait 3"); }
	}

	// The copies on the field whose name starts with the prefix ("" with a tag: the objects of that tag), where they lie.
	static List<string> field(string prefix, string tag = null)
	{
		// Only active clones count, so prefab originals and inactive objects stay out; an empty
		// prefix with a tag matches every name and leaves the tag to filter.
		return Commands.AllObjects().Where(g => g.name.StartsWith(prefix) && g.name.Contains("(Clone)") && g.activeInHierarchy && (tag == null || g.tag == tag))
			.Select(g => string.Format("{0} {1:F3} {2:F3} {3:F3} {4:F1}", g.name, g.transform.position.x, g.transform.position.y, g.transform.position.z, g.transform.eulerAngles.z)).OrderBy(s => s).ToList();
	}

	/// <summary>
	/// Parses the store file again on each call, so it always shows what is currently on disk.
	/// </summary>
	JsonObject notifications() { return JsonNode.Parse(File.ReadAllText(Path.Combine(m_data, "local_notifications.json"))).AsObject(); }

	List<DateTime> pending(string event_name)
	{
		// fire_ticks holds DateTime ticks, so the result compares directly with DateTime.Now.
		return notifications()["pending"].AsArray().Where(n => (string)n["user_info"]["event_name"] == event_name)
			.Select(n => new DateTime((long)n["fire_ticks"])).ToList();
	}

	// Time passing while the app is away: the logoff time and every pending notification come `minutes` closer.
	void pass_minutes(double minutes)
	{
		JsonObject store = notifications();
		// 20 minutes subtracts 12,000,000,000 ticks from each entry.
		foreach (JsonNode n in store["pending"].AsArray()) n["fire_ticks"] = (long)n["fire_ticks"] - TimeSpan.FromMinutes(minutes).Ticks;
		File.WriteAllText(Path.Combine(m_data, "local_notifications.json"), store.ToJsonString());
		// With no saved logoff time, now is used, so the result is simply minutes ago.
		TimeUtility.save_date_with_key("logoff_time", TimeUtility.get_date_from_key("logoff_time", DateTime.Now).AddMinutes(-minutes));
	}

	[Fact]
	public void pause_saves_coins_dozer_dollars_xp_and_the_field_and_the_next_start_restores_each_where_it_was()
	{
		start();
		drop(2);
		run("trigger /Machine/Pan_Player Coin_Red(Clone)", "run 30");
		Assert.True(UnityEngine.Object.FindObjectOfType<CoinBoxBonusItem>().activate()); // the debug menu's "Coin Box Bonus Item"
		run("run 30");
		int dozer_dollars = State.PlayerDozerDollars;
		int coins = State.PlayerCoins, xp = Progression.CurrentXP;
		List<string> gold = field("Coin_Gold"), specials = field("Coin_").Except(gold).ToList(), extras = field("CoinBox"), prizes = field("", "Trinket");
		Assert.True(gold.Count > 45 && specials.Count > 0 && extras.Count == 1 && prizes.Count == 1 && xp > 0 && dozer_dollars == 3);
		run("pause");

		start();
		Assert.Equal(coins, State.PlayerCoins);
		Assert.Equal(dozer_dollars, State.PlayerDozerDollars);
		Assert.Equal(xp, Progression.CurrentXP);
		Assert.Equal(gold, field("Coin_Gold"));
		Assert.Equal(specials, field("Coin_").Except(field("Coin_Gold")).ToList());
		Assert.Equal(extras, field("CoinBox"));
		Assert.Equal(prizes, field("", "Trinket"));
	}

	[Fact]
	public void below_the_limit_a_coin_comes_back_every_30_game_seconds_with_the_countdown_and_regen_stops_at_the_limit()
	{
		start();
		string countdown = null;
		sGame.regen_timer_update_event += text => countdown = text;
		drop(8);
		// The first run starts with 45 coins; eight drops leave 37.
		Assert.Equal(37, State.PlayerCoins);
		// Runs until 29.5 game seconds have passed, so half a second of the first regen period
		// remains and the countdown reads "01".
		EngineHost.RunSeconds(29.5f - Time.time);
		Assert.Equal(37, State.PlayerCoins);
		Assert.Equal("01", countdown);
		run("wait 1");
		Assert.Equal(38, State.PlayerCoins);
		run("wait 29");
		Assert.Equal(38, State.PlayerCoins);
		run("wait 1");
		Assert.Equal(39, State.PlayerCoins);
		// From 39 only one more coin comes, because regeneration stops at 40.
		run("wait 120");
		Assert.Equal(40, State.PlayerCoins);
		Assert.Equal(0, sGame.CoinRegenSecondsRemaining);
		Assert.Equal("", countdown);
	}

	[Fact]
	public void in_the_background_no_frame_runs_so_no_coin_regenerates_and_no_touch_drops_one_until_resume()
	{
		start();
		drop(8);
		run("pause", "wait 120", "run 30", "touch /Machine/DropArea");
		// While paused no frames run, so neither the wait nor the touch changes the 37.
		Assert.Equal(37, State.PlayerCoins);
		run("resume", "wait 120");
		Assert.Equal(40, State.PlayerCoins);
	}

	[Fact]
	public void coming_back_after_time_away_pays_the_offline_coins_and_the_welcome_screen_shows_them_with_working_buttons()
	{
		start();
		drop(8);
		run("quit");
		start(() => pass_minutes(20));
		// 37 plus floor(20 / 9) = 2 offline coins gives 39.
		Assert.Equal(39, State.PlayerCoins);
		Assert.Equal(ScreenType.Welcome, Menus.CurrentScreen);
		Assert.Equal("While you were offline\nyou gained 2 Coins.", State.s_welcome_screen_script.TEXT_COINS_GAINED.text);
		Assert.Equal("9 Minutes", State.s_welcome_screen_script.TEXT_OFFLINE_RATE.text);
		run("wait 2", "touch B_Why");
		Assert.True(TutorialPromptManager.get_instance().get_why_coin_limit_prompt().gameObject.activeSelf);
		run("touch B_Continue");
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
	}

	/// <summary>
	/// 9 minutes gives 37 + 1; 8 minutes gives nothing; 600 minutes would give 66 but is capped at
	/// 40; with no drops the balance of 45 is already above 40 and stays.
	/// </summary>
	[Theory]
	[InlineData(8, 9, 38, "While you were offline\nyou gained 1 Coin.")]
	[InlineData(8, 8, 37, "While you were offline\nyou gained 0 Coins.")]
	[InlineData(8, 600, 40, "While you were offline\nyou gained 3 Coins.")]
	[InlineData(0, 600, 45, "You already have\nmore coins than the Coin\nRegeneration Limit.")]
	public void offline_coins_are_one_per_9_minutes_away_and_never_lift_the_balance_past_the_regen_limit(int dropped, int minutes, int coins, string text)
	{
		start();
		drop(dropped);
		run("quit");
		start(() => pass_minutes(minutes));
		Assert.Equal(coins, State.PlayerCoins);
		Assert.Equal(text, State.s_welcome_screen_script.TEXT_COINS_GAINED.text);
	}

	[Fact]
	public void pause_schedules_the_regen_and_timed_notifications_a_fired_one_pays_its_dozer_dollar_and_options_turn_them_off()
	{
		start();
		drop(8);
		run("pause");
		// From 37, three coins at 9 minutes each fill up to 40 in about 27 minutes.
		DateTime full = pending("MaxRegenNotification").Single();
		Assert.InRange((full - DateTime.Now).TotalMinutes, 26.5, 27.1);
		Assert.Single(pending("DailyNotification"));
		// 40 minutes away is past the regen notification's time, so it has fired by the time the
		// game resumes.
		pass_minutes(40);
		run("resume", "run 5");
		// Five starting dozer dollars plus one for the fired notification.
		Assert.Equal(6, State.PlayerDozerDollars);
		Assert.Empty(notifications()["pending"].AsArray());

		run("key menu", "click NotificationsCheckbox", "pause");
		Assert.False(NotificationsManager.NotificationsEnabled);
		Assert.Empty(notifications()["pending"].AsArray());
	}

	/// <summary>
	/// The regen notification is due 27 minutes out: 59 minutes past it still pays, 61 minutes past
	/// does not, and 5 minutes before it nothing has fired.
	/// </summary>
	[Theory]
	[InlineData(27 + 59, 6)]
	[InlineData(27 + 61, 5)]
	[InlineData(27 - 5, 5)]
	public void a_fired_notification_pays_one_dozer_dollar_on_the_next_start_only_within_an_hour_of_its_time(int minutes_away, int dozer_dollars)
	{
		start();
		drop(8);
		run("quit");
		start(() => pass_minutes(minutes_away));
		Assert.Equal(dozer_dollars, State.PlayerDozerDollars);
		Assert.DoesNotContain(m_log, l => l.Contains("before load"));
	}

	[Fact]
	public void the_first_run_lays_out_the_first_field_gives_the_starting_dozer_dollars_and_rolls_the_ab_cases_once()
	{
		start();
		Assert.True(State.IsNewPlayer && State.IsFirstAppSession);
		Assert.Equal(45, State.PlayerCoins);
		Assert.Equal(5, State.PlayerDozerDollars);
		Assert.Equal(45, field("Coin_Gold").Count);
		Assert.Equal(new[] { "Coin_Blue(Clone) 0.413 0.168 -0.455 0.0", "Coin_Red(Clone) -0.383 0.168 -1.062 0.0", "Coin_Silver(Clone) -0.173 0.168 -1.739 0.0" },
			field("Coin_").Except(field("Coin_Gold")));
		Assert.Single(field("", "Trinket"));
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
		string[] studies = { "WelcomeInterstitial", "NewPlayerSale", "HUD", "PhysicsSolverCount", "IAPScreen" };
		// Each study is stored under CaseStudy::name; the default 0 means no case was ever rolled,
		// so every value must be 1 or 2.
		int[] cases = studies.Select(n => PlayerPrefs.GetInt("CaseStudy::" + n, 0)).ToArray();
		Assert.All(cases, c => Assert.InRange(c, 1, 2));
		Assert.Contains(m_log, l => l.Contains("st1=ABTest"));
		run("quit");

		m_log.Clear();
		start();
		Assert.False(State.IsNewPlayer);
		// A second start keeps the same cases and logs no st1=ABTest line, so the roll happens
		// only on the first run.
		Assert.Equal(cases, studies.Select(n => PlayerPrefs.GetInt("CaseStudy::" + n, 0)).ToArray());
		Assert.DoesNotContain(m_log, l => l.Contains("st1=ABTest"));
	}

	[Fact]
	public void a_newer_version_than_the_saved_one_is_detected_and_its_save_patch_runs_once()
	{
		start();
		run("quit");
		// A saved version of 4.5 with Set0 unlocked is what the patch for 5.1 reads; it is
		// expected to unlock Set10.
		start(() => { PlayerPrefs.SetFloat("Version", 4.5f); PlayerPrefs.SetInt("Set0::TierUnlock", 1); });
		Assert.True(sGame.is_new_version());
		Assert.Contains("[log] Version Update (4.5--->5.1)", m_log);
		Assert.Equal(1, PlayerPrefs.GetInt("Set10::TierUnlock", 0));
		Assert.Equal(5.1f, PlayerPrefs.GetFloat("Version", 0f));
		run("quit");

		// With the version already 5.1, a reset Set10 stays at 0, which shows the patch does not
		// run again.
		start(() => PlayerPrefs.SetInt("Set10::TierUnlock", 0));
		Assert.False(sGame.is_new_version());
		Assert.Equal(0, PlayerPrefs.GetInt("Set10::TierUnlock", 0));
	}

	// Slip Spawner:2099-2103, 2259-2313: a destroyed coin left in a list was skipped in the count but not in the keys.
	[Fact]
	public void a_destroyed_coin_left_in_the_list_neither_loses_a_coin_nor_brings_back_a_stale_one()
	{
		start();
		run("pause", "resume");
		foreach (string list in new[] { "m_gold_coins_in_game", "m_special_coins_in_game" })
			UnityEngine.Object.Destroy(((List<GameObject>)get(State.s_spawner_script, list))[0]);
		run("run 1");
		List<string> gold = field("Coin_Gold"), specials = field("Coin_").Except(gold).ToList();
		run("pause");
		start();
		Assert.Equal(gold, field("Coin_Gold"));
		Assert.Equal(specials, field("Coin_").Except(field("Coin_Gold")));
	}

	// Slip NotificationsManager:314,322: each scheduling wrote its offset back into the configured entry.
	[Fact]
	public void the_regen_full_notification_is_due_when_the_coins_are_full_however_often_the_game_pauses()
	{
		start();
		drop(8);
		run("pause", "resume", "pause");
		// Pausing three times still puts the regen notification about 27 minutes out, not further.
		Assert.InRange((pending("MaxRegenNotification").Single() - DateTime.Now).TotalMinutes, 26.5, 27.1);
		Assert.Equal("Your coins are back to 40! Come and drop them.", (string)notifications()["pending"].AsArray()
			.Single(n => (string)n["user_info"]["event_name"] == "MaxRegenNotification")["body"]);
	}

	// Slip NotificationsManager:124,361: a startup day saved a year ago on the same date counted as today.
	[Fact]
	public void a_startup_day_saved_on_the_same_date_a_year_ago_starts_a_new_day_and_the_daily_notification_is_ahead()
	{
		DateTime now = DateTime.Now;
		start(() =>
		{
			// Same month and day as today but a year earlier, so a check on month and day alone
			// would take it for today.
			PlayerPrefs.SetInt("startup_year", now.Year - 1); PlayerPrefs.SetInt("startup_month", now.Month); PlayerPrefs.SetInt("startup_day", now.Day);
			PlayerPrefs.SetInt("startup_hour", 0); PlayerPrefs.SetInt("startup_minute", 0);
		});
		run("pause");
		Assert.True(pending("DailyNotification").Single() > now);
		// The new startup day is saved with this year.
		Assert.Equal(now.Year, PlayerPrefs.GetInt("startup_year", 0));
	}

	// Slip NotificationsManager:105,111: the weekend defaults were reported under the weekday names.
	[Fact]
	public void unset_weekend_notification_times_are_reported_under_their_own_names()
	{
		GameProcess.Fresh(m_data);
		EngineHost.Log = m_log.Add;
		// Only the manager is created here, without starting the game, and the test expects the
		// unset weekend warnings in the log.
		new GameObject("NotificationsManager").AddComponent<NotificationsManager>();
		Assert.Contains("[warn] m_minimum_notification_time_weekend not set, defaulting to 00:00:00", m_log);
		Assert.Contains("[warn] m_maximum_notification_time_weekend not set, defaulting to 23:59:59", m_log);
	}

	class CountingTimer : TimerWithCoroutineLoop
	{
		/// <summary>
		/// Counts how often the override runs.
		/// </summary>
		public int ran_out;
		public override void timer_ran_out() { ran_out++; base.timer_ran_out(); }
	}

	// Slip TimerWithCoroutineLoop:44: running out called the base method, past any override.
	[Fact]
	public void a_coroutine_timer_running_out_calls_the_subclass_override()
	{
		GameProcess.Fresh(m_data);
		CountingTimer timer = new GameObject("Timer").AddComponent<CountingTimer>();
		timer.init();
		timer.add_time(2f);
		timer.set_timer_active(true);
		// 3.5 seconds is enough for the 2-second timer to run out, and the count must be exactly
		// one.
		EngineHost.RunSeconds(3.5f);
		Assert.Equal(1, timer.ran_out);
	}
}
