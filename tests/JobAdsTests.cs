// Ads, interstitials, rate us, offer walls, More Games and the ad SDK's rewards, through the start's Main scene and commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class JobAdsTests : IDisposable
{
	// A returning player (a logoff time is saved): 1 coin, XP 150 (level 3, whose bonus is +1 regen), an XP coin on the field.
	const string RETURNING_PLAYER = "{\"ints\":{\"total_coins\":1,\"current_xp\":150,\"sp_coins_saved\":1,\"s_sp_coin_type0\":7}," +
		"\"floats\":{\"s_sp_coin_x0\":-0.3,\"s_sp_coin_y0\":0.17,\"s_sp_coin_z0\":-1.9,\"s_sp_coin_ax0\":90.0}," +
		"\"strings\":{\"logoff_time\":\"662380416000000000\"}}";

	readonly string m_data = GameProcess.NewDataDir("job-ads");
	readonly List<string> m_log = new List<string>();
	Commands m_commands;

	void boot(string prefs = null)
	{
		GameProcess.Fresh(m_data);
		Environment.SetEnvironmentVariable("GAME_OFFERWALL_POINTS", null);
		Directory.CreateDirectory(m_data);
		if (prefs != null) File.WriteAllText(Path.Combine(m_data, "playerprefs.json"), prefs);
		UnityEngine.Random.seed = 1;
		EngineHost.Log = line => m_log.Add(line);
		Commands.StartGame();
		m_commands = new Commands { Output = line => m_log.Add(line) };
		run("run 10");
	}

	public void Dispose()
	{
		GameProcess.Fresh(m_data);
		Environment.SetEnvironmentVariable("GAME_OFFERWALL_POINTS", null);
		EngineHost.Log = Console.WriteLine;
		UnityEngine.Random.seed = Environment.TickCount;
		try { Directory.Delete(m_data, true); } catch (IOException) { }
	}

	// Runs the commands; returns the lines printed meanwhile.
	List<string> run(params string[] lines)
	{
		int from = m_log.Count;
		foreach (string line in lines) m_commands.Execute(line);
		return m_log.GetRange(from, m_log.Count - from);
	}

	static int count(List<string> lines, string text) { return lines.Count(l => l.Contains(text)); }

	// An interstitial of either network was shown.
	static int interstitials(List<string> lines) { return count(lines, ": shown, then dismissed"); }

	// Past the minimum gap since the last interstitial, with a touch so the idle one stays back.
	const string PAST_GAP = "wait 60;touch /Machine/MBP_Floor;wait 35";
	List<string> run_past_gap() { return run(PAST_GAP.Split(';')); }

	void buy(Action purchase)
	{
		IABAndroid.test_make_next_purchase_succeed();
		purchase();
		run("run 10");
	}

	[Fact]
	public void banner_network_one_online_house_ones_offline_rotate_and_a_tap_opens_the_store()
	{
		boot();
		GameObject banners = Commands.Resolve("/UI Root/Banners");
		Assert.Contains(m_log, l => l.Contains("AdMobAndroid.createBanner") && l.Contains("ad received"));
		Assert.EndsWith("AdMobAndroid.hideBanner(False)", m_log.Last(l => l.Contains("AdMobAndroid.hideBanner")));
		Assert.False(banners.activeSelf);

		run("offline", "pause", "resume", "run 10");
		Assert.True(banners.activeSelf);
		Assert.EndsWith("AdMobAndroid.hideBanner(True)", m_log.Last(l => l.Contains("AdMobAndroid.hideBanner")));
		int index = State.s_ad_system_script.BannerIndexProperty.GetValue();
		run("wait 20.5");
		int next = State.s_ad_system_script.BannerIndexProperty.GetValue();
		Assert.Equal((index + 1) % 7, next);

		// Only the banner shown takes taps (its collider); a tap opens its game's store page.
		AdBanner[] all = banners.GetComponentsInChildren<AdBanner>();
		AdBanner shown = all.Single(b => b.GetComponent<Collider>().enabled);
		AdSystem.InternalAdType type = shown.get_internal_ad_type();
		Assert.Equal(next, (int)type - 1);
		List<string> printed = run("online", "click Banners/" + shown.name);
		Assert.Contains("OpenURL: " + URLData.get_app_url(type), printed);
		Assert.NotEqual(string.Empty, URLData.get_app_url(type));
	}

	[Fact]
	public void no_banner_nor_interstitial_once_ads_are_removed()
	{
		boot(RETURNING_PLAYER);
		run("touch /Menus/WelcomeScreen/B_Continue", "wait 5");
		buy(() => State.s_iap_script.on_remove_ads_button_click());
		Assert.Equal(1, PlayerPrefs.GetInt("remove_ads_purchased", 0));
		Assert.Equal(1, count(m_log, "AdMobAndroid.destroyBanner"));
		Assert.False(Commands.Resolve("/UI Root/Banners").activeSelf);

		// No idle, menu or launch interstitial, no network banner in a new session, and quitting quits at once.
		List<string> printed = run("wait 100", "click B_Menu", "key back", "pause", "resume", "run 10", "wait 100");
		Assert.Equal(0, interstitials(printed));
		Assert.Equal(0, count(printed, "createBanner"));
		Assert.Equal(0, count(printed, "AdMobAndroid.hideBanner(False)"));
		printed = run("key back", "click ExitScreen/B_Yes");
		Assert.Contains("the game asked to quit", printed);
		Assert.Equal(0, count(printed, "ContentRequest"));
	}

	[Fact]
	public void interstitials_at_launch_menu_shop_exit_and_idle_never_closer_than_the_gap()
	{
		boot(RETURNING_PLAYER);
		Assert.Equal(1, interstitials(run("touch /Menus/WelcomeScreen/B_Continue", "wait 5")));
		// Within 90 s of it: the menu shows none.
		Assert.Equal(0, count(run("click B_Menu", "run 5", "key back"), "ContentRequest"));
		run_past_gap();
		Assert.Contains(run("click B_Menu", "run 5"), l => l.Contains("ContentRequest(enters_menu)") && l.Contains("shown"));
		run("key back");
		run_past_gap();
		Assert.Contains(run("click B_CoinShop", "run 5", "key back", "wait 5"), l => l.Contains("ContentRequest(exits_shop_without_purchase)"));
		// Idle: 90 s without a touch (the interstitial before is more than 90 s back by then).
		Assert.Equal(0, interstitials(run("touch /Machine/MBP_Floor", "wait 89")));
		Assert.Equal(1, interstitials(run("wait 2", "run 5")));
		// Quitting: the quit interstitial, then the app quits once it is closed.
		run_past_gap();
		List<string> printed = run("key back", "click ExitScreen/B_Yes", "wait 5");
		Assert.Contains(printed, l => l.Contains("ContentRequest(quit_interstitial)"));
		Assert.Contains("the game asked to quit", printed);
	}

	[Theory]
	[InlineData("valnero", true, "ChartBoostAndroid.showInterstitial(Default)")]
	[InlineData("valnero", false, null)]
	[InlineData("chartboost", true, "ContentRequest(interstitial_01)")]
	public void a_failed_interstitial_falls_back_to_the_other_network(string no_fill, bool use_fallback, string fallback)
	{
		boot();
		run("ads nofill " + no_fill);
		int from = m_log.Count;
		if (no_fill == "valnero") State.s_ad_system_script.show_valnero_interstitial("interstitial_02", use_fallback);
		else
		{
			// A seed whose next draw gives the interstitial to Chartboost.
			int seed = 0;
			do { UnityEngine.Random.seed = ++seed; } while (UnityEngine.Random.Range(0, 100) < 50);
			UnityEngine.Random.seed = seed;
			State.s_ad_system_script.show_interstitial("interstitial_02", use_fallback);
		}
		run("wait 5");
		List<string> printed = m_log.GetRange(from, m_log.Count - from);
		Assert.Equal(1, count(printed, "no fill"));
		if (fallback == null) Assert.Equal(0, interstitials(printed));
		else Assert.Contains(printed, l => l.Contains(fallback) && l.Contains("shown"));
		Assert.False(AdSystem.is_interstitial_active());
	}

	[Fact]
	public void out_of_coins_interstitial_at_most_once_in_its_interval()
	{
		boot(RETURNING_PLAYER);
		// A new session after the launch interstitial (none shown in it yet), past the gap.
		run("touch /Menus/WelcomeScreen/B_Continue", "wait 5", "pause", "resume", "run 5");
		run_past_gap();
		State.PlayerCoins = 0;
		State.s_ad_system_script.out_of_coins_interstitial_android();
		Assert.Equal(0, interstitials(run("wait 9")));
		Assert.Equal(1, interstitials(run("wait 2", "run 5")));
		Assert.True(PlayerPrefs.HasKey("ooc_last_interstitial_time"));

		// Another session, past the gap, out of coins again: within 11 hours of the last one, none.
		run("pause", "resume", "run 5");
		run_past_gap();
		State.PlayerCoins = 0;
		State.s_ad_system_script.out_of_coins_interstitial_android();
		Assert.Equal(0, interstitials(run("wait 11")));
	}

	[Theory]
	[InlineData("later", 1, 2)]
	[InlineData("never", 0, 1)]
	[InlineData("rate", 0, 1)]
	public void rate_us_prompt_after_the_level_up_and_regen_popups_and_its_answers(string answer, int ask_again, int prompts)
	{
		boot(RETURNING_PLAYER);
		run("touch /Menus/WelcomeScreen/B_Continue", "run 10", "ads review " + answer, "trigger /Machine/Pan_Player /Coin_XP15(Clone)", "run 5");
		Assert.Equal(0, count(m_log, "askForReviewNow"));
		run("click LevelUpPopup/B_Ok", "run 5");
		Assert.Equal(0, count(m_log, "askForReviewNow"));
		run("click PlusOneRegenPopup/B_Ok", "run 5");
		Assert.Equal(1, count(m_log, "askForReviewNow"));
		Assert.Equal(ask_again, PlayerPrefs.GetInt("should_ask_for_review", 1));
		Assert.False(AdSystem.is_interstitial_active());
		// The next chance to ask: "later" asks again, the other answers never do.
		State.s_ad_system_script.show_rate_us_dialog();
		run("run 5");
		Assert.Equal(prompts, count(m_log, "askForReviewNow"));
	}

	[Fact]
	public void offer_wall_points_become_coins_once_back_in_the_game()
	{
		boot(RETURNING_PLAYER);
		Environment.SetEnvironmentVariable("GAME_OFFERWALL_POINTS", "40");
		run("touch /Menus/WelcomeScreen/B_Continue", "wait 5");
		int coins = State.PlayerCoins;
		List<string> printed = run("click B_FreeCoins", "run 40");
		Assert.Contains(printed, l => l.Contains("TapjoyPlugin.ShowOffers") && l.Contains("balance 40"));
		// The wall's own screen pauses the game for 1.5 s of frames; its points are paid once it closes.
		Assert.True(EngineHost.Paused);
		Assert.Equal(coins, State.PlayerCoins);
		run("wait 1");
		Assert.False(EngineHost.Paused);
		Assert.Equal(coins + 40, State.PlayerCoins);
		Assert.Equal(coins + 40, PlayerPrefs.GetInt("total_coins", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("ACCUMULATED_POINTS", -1));
		// The points were spent: the next session's query finds none.
		printed = run("pause", "resume", "run 10");
		Assert.Equal(1, count(printed, "TapjoyPlugin.GetTapPoints: 0"));
		Assert.Equal(coins + 40, State.PlayerCoins);
		// Offline the wall isn't shown: nothing pauses.
		run("offline", "click B_FreeCoins");
		Assert.False(EngineHost.Paused);
	}

	// OfferWallTapjoy.initialize attached its handlers and restored its balance, then the manager did both again.
	[Fact]
	public void tapjoy_handlers_answer_each_query_once()
	{
		boot();
		Assert.Equal(1, count(m_log, "TapjoyPlugin.GetTapPoints"));
		Assert.Equal(1, count(m_log, "TapjoyPlugin.SpendTapPoints"));
	}

	// The manager and its CoinDozer subclass each queried the points on resume.
	[Fact]
	public void a_resume_queries_the_offer_wall_points_once()
	{
		boot();
		Assert.Equal(1, count(run("pause", "resume", "run 10"), "TapjoyPlugin.GetTapPoints"));
	}

	// A house banner skipped at setup left a gap in the index keys; the index loop then threw.
	[Fact]
	public void ads_removed_banner_is_found_when_a_house_banner_was_skipped()
	{
		boot();
		GameObject[] banners = { new GameObject("NotABanner"), Commands.Resolve("Banner_PrizeClaw"), Commands.Resolve("Banner_Paplinko") };
		State.s_ad_system_script.internal_banner_setup(banners);
		buy(() => State.s_iap_script.on_remove_ads_button_click());
		Assert.Equal(3, State.s_ad_system_script.BannerIndexProperty.GetValue());
		Assert.DoesNotContain(m_log, l => l.Contains("KeyNotFoundException"));
	}

	[Fact]
	public void more_games_opens_its_screen_for_a_paying_player_and_a_tap_opens_that_game()
	{
		boot(RETURNING_PLAYER);
		run("touch /Menus/WelcomeScreen/B_Continue", "wait 5");
		// A player who never paid gets the ad SDK's More Games content.
		Assert.Contains(run("click B_MoreGames", "wait 5"), l => l.Contains("ContentRequest(more_games_01)"));
		buy(() => State.s_iap_script.on_tier_1_coins_button_click());
		Assert.True(State.get_spending_quota_complete());
		run("click B_MoreGames", "run 5");
		Assert.Equal(ScreenType.MoreGames, Menus.CurrentScreen);
		Assert.True(Commands.Resolve("MoreGamesScreen").activeInHierarchy);
		List<string> printed = run("touch MoreGamesScreen/game_03");
		Assert.Contains(printed, l => l.Contains("OpenURL: market://details?id="));
		run("touch MoreGamesScreen/back_button", "run 5");
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
	}

	[Theory]
	[InlineData("coins", 25, 0)]
	[InlineData("dozer_dollars", 0, 3)]
	public void rewards_of_the_ad_sdk_are_paid(string reward, int coins, int dozer_dollars)
	{
		boot(RETURNING_PLAYER);
		run("touch /Menus/WelcomeScreen/B_Continue", "wait 5");
		int coins_before = State.PlayerCoins, dd_before = State.PlayerDozerDollars;
		run("ads reward " + reward + " " + (coins + dozer_dollars), "click B_MoreGames", "wait 5");
		Assert.Equal(coins_before + coins, State.PlayerCoins);
		Assert.Equal(dd_before + dozer_dollars, State.PlayerDozerDollars);
		// Given once: the next content gives nothing.
		run("key back", "click ExitScreen/B_MoreGames", "wait 5");
		Assert.Equal(coins_before + coins, State.PlayerCoins);
		Assert.Equal(dd_before + dozer_dollars, State.PlayerDozerDollars);
	}
}
