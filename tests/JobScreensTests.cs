// Screens through the start: menus, back and menu keys, quit, options, sound, prompts and tips, metrics, A/B cases, network state, debug menu.
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the game with the A/B cases fixed, logs engine and command output into one list,
/// and checks screens, prompts, settings and reports against that list and State.
/// </summary>
public class JobScreensTests : IDisposable
{
	readonly string m_data = GameProcess.NewDataDir("job-screens");
	readonly List<string> m_log = new List<string>();
	Commands m_commands;

	public void Dispose()
	{
		// Points the engine log back at the console before ending the process, since boot aimed it
		// at this instance's list.
		EngineHost.Log = Console.WriteLine;
		GameProcess.End(m_data);
	}

	/// <summary>
	/// Starts the game on these prefs (the A/B cases fixed: case 1 of each study unless given). An existing player passes
	/// the welcome screen.
	/// </summary>
	void boot(bool existing_player = false, bool debug = false, params object[] prefs)
	{
		// The order matters: debug flag and logger first, then fixed cases, then the returning
		// player's logoff time, then the given prefs. A prefs pair can therefore override a fixed
		// case, as in the IAP screen rows.
		GameProcess.Fresh(m_data);
		EngineHost.SetDebugBuild(debug);
		EngineHost.Log = m_log.Add;
		m_commands = new Commands { Output = m_log.Add };
		foreach (string study in new[] { "HUD", "IAPScreen", "NewPlayerSale", "PhysicsSolverCount", "WelcomeInterstitial" })
			PlayerPrefs.SetInt("CaseStudy::" + study, 1);
		if (existing_player) PlayerPrefs.SetString("logoff_time", GameProcess.LOGOFF_LATER);
		// prefs alternate key and value, such as "volume2", 0.4f.
		GameProcess.SetPrefs(prefs);
		Commands.StartGame();
		GameProcess.PassWelcome(m_commands, existing_player);
	}

	void run(params string[] lines) { foreach (string line in lines) m_commands.Execute(line); }

	/// <summary>
	/// Uses activeInHierarchy, so an object under an inactive parent reads as inactive.
	/// </summary>
	bool active(string path) { return Commands.Resolve(path).activeInHierarchy; }

	/// <summary>
	/// Counts every log line since boot that contains the part.
	/// </summary>
	int logged(string part) { return m_log.Count(l => l.Contains(part)); }

	// ---- 1. Menus

	[Theory]
	[InlineData("HUD_Old/B_Prizes", ScreenType.Prize, -5f)]
	[InlineData("HUD_Old/B_CoinShop", ScreenType.CoinShop, 10f)]
	[InlineData("HUD_Old/B_DozerDollarShop", ScreenType.DozerDollarShop, 30f)]
	[InlineData("HUD_Old/B_Menu", ScreenType.Menu, 15f)]
	[InlineData("HUD_Old/B_Menu OptionsScreen/B_Info", ScreenType.Info, 20f)]
	[InlineData("HUD_Old/B_Menu OptionsScreen/B_Social", ScreenType.Social, 15f)]
	public void a_screen_button_slides_its_screen_into_view(string button, ScreenType screen, float x)
	{
		boot(true);
		// A button string with a space is clicked in turn, the menu first and then the options
		// screen button.
		foreach (string b in button.Split(' ')) run("click " + b);
		Assert.Equal(screen, Menus.CurrentScreen);
		// Each screen has its own x for /Menus, compared exactly.
		Assert.Equal(x, Commands.Resolve("/Menus").transform.position.x);
	}

	[Theory]
	[InlineData(1, false, ScreenType.CoinShop, false)]
	[InlineData(1, true, ScreenType.CoinShop, true)]
	[InlineData(1, false, ScreenType.DozerDollarShop, true)]
	[InlineData(2, true, ScreenType.DozerDollarShop, false)]
	[InlineData(1, true, ScreenType.Welcome, true)]
	[InlineData(1, true, ScreenType.Menu, false)]
	public void the_currency_bar_shows_on_the_shops_of_the_old_iap_screen_and_once_dozer_dollars_are_unlocked(int iap_case, bool dd_unlocked, ScreenType screen, bool shown)
	{
		boot(true, false, "CaseStudy::IAPScreen", iap_case, "dozer_dollars_unlocked", dd_unlocked ? 1 : 0);
		// Sets the screen directly and runs a second before reading the bar, so the bar has a
		// frame to update.
		Menus.set_screen(screen);
		run("run 1");
		Assert.Equal(shown, ResourceBar.Visibility);
		Assert.Equal(shown, Commands.Resolve("ResourceBar").GetComponent<UISprite>().enabled);
	}

	// ---- 2. Back and menu keys, quit

	[Theory]
	[InlineData(ScreenType.Main, "back", ScreenType.Quit)]
	[InlineData(ScreenType.Quit, "back", ScreenType.Main)]
	[InlineData(ScreenType.Prize, "back", ScreenType.Main)]
	[InlineData(ScreenType.Info, "back", ScreenType.Menu)]
	[InlineData(ScreenType.CoinShop, "back", ScreenType.Main)]
	[InlineData(ScreenType.Main, "menu", ScreenType.Menu)]
	[InlineData(ScreenType.Info, "menu", ScreenType.Main)]
	public void the_back_and_menu_keys_go_back_or_open_the_quit_screen_and_the_menu(ScreenType from, string key, ScreenType to)
	{
		boot(true);
		Menus.set_screen(from);
		run("key " + key);
		Assert.Equal(to, Menus.CurrentScreen);
	}

	[Fact]
	public void back_closes_an_open_popup_before_it_leaves_the_screen()
	{
		boot(true);
		// Opens the locked puzzle screen popup through the menus' non-public field.
		State.s_popup_window_manager.show_popup_window((GameObject)SceneKit.Get(State.s_menus_script, "m_puzzle_screen_locked_popup_window"));
		run("run 2", "key back", "run 2");
		Assert.False(State.s_popup_window_manager.is_popup_window_showing());
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
	}

	[Fact]
	public void quit_screen_yes_quits_after_its_interstitial_and_more_games_opens_the_more_games_content()
	{
		boot(true);
		run("wait 60", "touch /Machine/DropArea", "wait 35", "key back");
		Assert.Equal(ScreenType.Quit, Menus.CurrentScreen);
		run("click ExitScreen/B_MoreGames");
		// The more-games button requests its content once.
		Assert.Equal(1, logged("ContentRequest(more_games"));
		run("wait 60", "touch /Machine/DropArea", "wait 35", "click ExitScreen/B_Yes");
		// Yes waits on the quit interstitial, and the quit request follows 5 seconds later.
		Assert.True(Menus.QuitOnInterstitial);
		Assert.Equal(1, logged("ContentRequest(quit"));
		run("wait 5");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void a_button_of_a_screen_out_of_view_or_hidden_does_nothing()
	{
		boot(true);
		// Four presses on screens out of view, with "offline" in between, each log "is not on
		// screen" and change nothing.
		run("touch /Menus/PrizeScreen/B_PrizesScreenBack", "click ExitScreen/B_Yes", "offline", "click ExitScreen/B_Yes", "click OptionsScreen/B_Social");
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
		Assert.False(Menus.QuitOnInterstitial);
		Assert.False(EngineHost.QuitRequested);
		Assert.Equal(4, m_log.Count(l => l.Contains("is not on screen")));
	}

	[Fact]
	public void quit_screen_yes_offline_quits_at_once_and_no_returns_to_the_game()
	{
		boot(true);
		run("key back", "click ExitScreen/B_No");
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
		// Offline, Yes quits with no interstitial.
		run("offline", "key back", "click ExitScreen/B_Yes");
		Assert.False(Menus.QuitOnInterstitial);
		Assert.True(EngineHost.QuitRequested);
	}

	// ---- 3. Options, 4. sound

	[Fact]
	public void options_save_the_volume_the_check_boxes_and_open_the_links()
	{
		boot(true);
		run("click HUD_Old/B_Menu", "slide OptionsScreen/VolumeSlider 0.3", "click OptionsScreen/NotificationsCheckbox",
			"click OptionsScreen/GameCenterCheckbox", "click OptionsScreen/B_Privacy", "click OptionsScreen/B_TermsOfService");
		Assert.Equal(0.3f, Sound.Volume, 3);
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("volume2"), 3);
		Assert.Equal(0.3f, Commands.Resolve("/Sound").GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0, PlayerPrefs.GetInt("notifications_enabled"));
		Assert.False(NotificationsManager.NotificationsEnabled);
		Assert.Equal(1, PlayerPrefs.GetInt("gc_on"));
		Assert.Equal(1, logged("OpenURL: http://studio.example/index.php?mid=PrivacyPolicy"));
		Assert.Equal(1, logged("OpenURL: http://studio.example/index.php?mid=TermsOfService"));
		run("offline", "click OptionsScreen/B_TermsOfService");
		// Offline, the terms link isn't opened again, so its count stays 1 and the status message
		// asks for a connection.
		Assert.Equal(1, logged("mid=TermsOfService"));
		Assert.Equal("Internet Connection Required", StatusMessage.Text);
		run("wait 3.5");
		// After 3.5 seconds the message is empty and its object is inactive.
		Assert.Equal(string.Empty, StatusMessage.Text);
		Assert.False(active("/UI Root/StatusMessage"));
	}

	[Fact]
	public void a_coin_in_the_pan_plays_its_sound_at_the_saved_volume()
	{
		boot(true, false, "volume2", 0.4f);
		run("trigger /Machine/Pan_Player Coin_Gold(Clone)#1");
		// The sound line shows the saved 0.4 formatted as 0.40.
		Assert.Single(m_log, l => l.StartsWith("sound: SFX_COIN_DROP_") && l.EndsWith(" at volume 0.40"));
	}

	[Theory]
	[InlineData(null, null, 0.7f)]
	[InlineData(0, null, 0f)]
	[InlineData(null, 5, 0.5f)]
	[InlineData(0, 5, 0.5f)]
	public void the_old_sound_settings_become_the_volume_once(object sound_onoff, object volume, float expected)
	{
		boot(true, false, "sound_onoff", sound_onoff, "volume", volume);
		Assert.Equal(expected, Sound.Volume, 3);
		Assert.False(PlayerPrefs.HasKey("sound_onoff") || PlayerPrefs.HasKey("volume"));
	}

	// ---- 5. Prompts and tips

	[Fact]
	public void a_new_player_sees_the_coin_count_prompt_and_the_level_up_prompt()
	{
		boot(false, true);
		// A new player's start shows 45 coins.
		Assert.Equal("You have\n45 coins.", Commands.Resolve("CoinCountPrompt/Label").GetComponent<UILabel>().text);
		run("click HUD_Old/CoinCountPrompt");
		Assert.False(active("HUD_Old/CoinCountPrompt"));
		// After the debug level-up, the prompt shows between 4.5 and 5.5 seconds later and is gone
		// 4.5 seconds after that.
		run("select DebugMenu [RESOURCES]", "select DebugMenu +1 Level", "wait 4.5");
		Assert.False(Commands.Resolve("HUD_Old/LevelingUpPrompt").GetComponent<UISprite>().enabled);
		run("wait 1");
		Assert.True(Commands.Resolve("HUD_Old/LevelingUpPrompt").GetComponent<UISprite>().enabled);
		run("wait 4.5");
		Assert.False(active("HUD_Old/LevelingUpPrompt"));
	}

	[Fact]
	public void the_shake_tutorial_chain_shows_once_per_install()
	{
		boot(true, false, "shake_points", 700);
		run("click HUD_Old/B_Shake", "wait 4.5");
		Assert.False(active("HUD_Old/ShakePrompt"));
		run("wait 1");
		Assert.True(active("HUD_Old/ShakePrompt"));
		run("click HUD_Old/ShakePrompt");
		Assert.True(active("HUD_Old/ShakePromptBig"));
		// The second shake after the big prompt shows no prompt, and the tutorial is saved as
		// done.
		run("click HUD_Old/ShakePromptBig", "click HUD_Old/B_Shake", "wait 6");
		Assert.False(active("HUD_Old/ShakePrompt"));
		Assert.Equal(1, PlayerPrefs.GetInt("shake_tutorial"));
	}

	// The HUD's triple-coin popup hands its showing to the pan's tip check (the start's data context).
	[Fact]
	public void the_third_three_coin_streak_shows_the_triple_coin_tip_and_pauses_until_it_is_tapped()
	{
		boot(true, false, "current_xp", 2000);
		Assert.True(Progression.CurrentLevel >= 3);
		for (int streak = 0; streak < 3; streak++)
		{
			Assert.False(active("HUD_Old/DoubleTriplePrompt"));
			run("wait 1.5");
			// Each streak is three gold coins after 1.5 seconds, and the prompt must stay hidden
			// until the third streak.
			for (int i = 0; i < 3; i++) run("trigger /Machine/Pan_Player Coin_Gold(Clone)#1");
		}
		Assert.True(active("HUD_Old/DoubleTriplePrompt"));
		// The tip freezes time; the first tap doesn't close it, but a tap after 10 frames does and
		// time runs again.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1, PlayerPrefs.GetInt("got_triple-coin_once"));
		run("click HUD_Old/DoubleTriplePrompt");
		Assert.True(active("HUD_Old/DoubleTriplePrompt"));
		run("run 10", "click HUD_Old/DoubleTriplePrompt");
		Assert.False(active("HUD_Old/DoubleTriplePrompt"));
		Assert.True(Time.timeScale > 0f);
	}

	[Fact]
	public void the_welcome_screens_why_shows_the_coin_limit_prompt_for_four_seconds_on_the_hud()
	{
		boot(false, false, "logoff_time", GameProcess.LOGOFF_LATER);
		run("wait 2", "touch /Menus/WelcomeScreen/B_Why");
		Assert.True(Commands.Resolve("HUD_Old/WhyCoinLimitPrompt").activeSelf);
		run("touch /Menus/WelcomeScreen/B_Continue", "wait 3.8");
		// The prompt is still up 3.8 seconds after Continue and gone by 4.2.
		Assert.True(active("HUD_Old/WhyCoinLimitPrompt"));
		run("wait 0.4");
		Assert.False(active("HUD_Old/WhyCoinLimitPrompt"));
	}

	// ---- 6. Metrics, 7. A/B cases

	[Fact]
	public void new_cases_roll_once_are_reported_with_the_ab_data_and_are_kept_on_the_next_start()
	{
		// No boot here, so no case is fixed and each study rolls its own case.
		GameProcess.Fresh(m_data);
		EngineHost.Log = m_log.Add;
		m_commands = new Commands { Output = m_log.Add };
		Commands.StartGame();
		run("click HUD_Old/B_Prizes", "click HUD_New/B_Prizes", "wait 4");
		Dictionary<string, int> cases = new[] { "HUD", "IAPScreen", "NewPlayerSale", "PhysicsSolverCount", "WelcomeInterstitial" }
			.ToDictionary(s => s, s => PlayerPrefs.GetInt("CaseStudy::" + s));
		Assert.All(cases.Values, c => Assert.InRange(c, 1, 2));
		// One report per study, five in all, and the prizes press carries the A/B data.
		Assert.Equal(5, logged("st1=ABTest"));
		Assert.Single(m_log, l => l.Contains("customEvent(Prizes_Pressed, {st1=UI, st2=ButtonPress, l=001, data={\"HUD\":"));
		Assert.True(active(cases["HUD"] == 2 ? "/UI Root/HUD_New" : "/UI Root/HUD_Old"));
		Assert.Equal(cases["PhysicsSolverCount"] == 2 ? 6 : 4, Physics.solverIterationCount);
		run("quit");
		m_log.Clear();
		// Restarting on the same data keeps every case and sends no new report.
		GameProcess.Fresh(m_data);
		EngineHost.Log = m_log.Add;
		Commands.StartGame();
		run("wait 4");
		foreach (KeyValuePair<string, int> c in cases) Assert.Equal(c.Value, PlayerPrefs.GetInt("CaseStudy::" + c.Key));
		Assert.Equal(0, logged("st1=ABTest"));
		Assert.Equal(cases["IAPScreen"] == 2, Commands.AllObjects().Any(g => g.name == "IapShop_New"));
	}

	[Fact]
	public void an_existing_player_gets_no_new_player_case_but_the_all_players_case_on_an_update()
	{
		GameProcess.Fresh(m_data);
		PlayerPrefs.SetString("logoff_time", GameProcess.LOGOFF_LATER);
		// A saved Version and logoff time mark an existing player being updated.
		PlayerPrefs.SetFloat("Version", 5.0f);
		Commands.StartGame();
		Assert.False(PlayerPrefs.HasKey("CaseStudy::HUD"));
		Assert.False(PlayerPrefs.HasKey("CaseStudy::NewPlayerSale"));
		Assert.True(PlayerPrefs.HasKey("CaseStudy::PhysicsSolverCount"));
		Assert.False(State.s_case_study_manager_script.should_show_new_hud());
		Assert.Equal(CaseStudyManager.NEW_PLAYER_SALE_A, State.s_case_study_manager_script.get_new_player_sale_case_selected());
	}

	[Fact]
	public void a_session_ends_in_the_background_with_the_coin_count_and_a_new_one_starts_on_return()
	{
		boot();
		run("pause", "resume", "wait 2");
		Assert.Equal(1, logged("Kontagent.stopSession()"));
		Assert.Single(m_log, l => l.Contains("customEvent(EndingCoins, {st1=Stats, st2=CoinStats, l=") && l.Contains("v=" + State.PlayerCoins));
		// Pausing and resuming ends one session with the coin count and starts a second one.
		Assert.Equal(2, logged("Kontagent.startSession("));
		Assert.Equal(2, logged("Flurry.onStartSession("));
	}

	// ---- 8. Network state

	[Fact]
	public void the_ping_reports_the_network_and_the_game_acts_on_the_change()
	{
		boot(true);
		Assert.True(NetworkStateManager.is_connected());
		bool? answer = null;
		int hidden = logged("AdMobAndroid.hideBanner(True)");
		run("offline");
		NetworkStateManager.get_instance().ping(ok => answer = ok);
		// The ping answers at once while offline and marks the network disconnected.
		Assert.False(answer);
		Assert.False(NetworkStateManager.is_connected());
		Assert.Equal(hidden + 1, logged("AdMobAndroid.hideBanner(True)"));
		// Going online and resuming reconnects.
		run("online", "pause", "resume", "run 3");
		Assert.True(NetworkStateManager.is_connected());
	}

	[Fact]
	public void without_an_instance_a_static_ping_answers_disconnected()
	{
		// Fresh without StartGame leaves no manager instance, so the static ping answers false.
		GameProcess.Fresh(m_data);
		bool? answer = null;
		NetworkStateManager.ping_static(ok => answer = ok);
		Assert.False(answer);
	}

	// ---- 9. Debug menu

	[Fact]
	public void the_debug_menu_and_fps_counter_exist_in_a_debug_build_only_and_its_cheats_work()
	{
		boot(true);
		// A normal build has neither debug object active.
		Assert.False(active("/DebugMenu"));
		Assert.False(active("/DebugSystem"));
		// Boots again on the same data folder, this time as a debug build.
		boot(true, true);
		int coins = State.PlayerCoins;
		run("select DebugMenu [RESOURCES]", "select DebugMenu +100 Coin", "select DebugMenu [BACK]", "select DebugMenu [SETTINGS]",
			"select DebugMenu Toggle FPS Counter", "wait 1");
		Assert.Equal(coins + 100, State.PlayerCoins);
		DebugSystem fps = Commands.Resolve("/DebugSystem").GetComponent<DebugSystem>();
		Assert.True(fps.FPSCounterVisible);
		Assert.Equal(30, fps.FPSCount);
		Assert.Equal(Color.green, fps.FPSCounterColor);
	}

	// ---- Status message

	[Fact]
	public void the_connecting_message_animates_its_dots()
	{
		boot(true);
		StatusMessage.show_connecting_message();
		run("run 10");
		// Ten frames are enough for the message to show four dots.
		Assert.StartsWith("Connecting....", StatusMessage.Text);
	}
}
