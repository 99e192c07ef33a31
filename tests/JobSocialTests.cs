// The social jobs through the start: sign-in and sign-out, gifting, the inbox and its gift coins, invites, the friends'
// leaderboard from the server stand-in; the rules under them (daily gift limit, inbox limits, leaderboard order).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Host;
using RenleRia.Errors;
using RenleRia.Leaderboards;
using RenleRiaServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets its own instance: the constructor gives it a fresh data directory and a log
/// catcher, and Dispose stops the server, resets the game and puts the engine log back, so no state
/// leaks into the next test.
/// </summary>
public class JobSocialTests : IDisposable
{
	/// <summary>
	/// Used by the last theory to reach SocialScreen's private stored-rank field through
	/// reflection.
	/// </summary>
	const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
	/// <summary>
	/// A well-formed one-coin gift request; the inbox theory's variants (gt 7, ga 0, rt INVITE, ga
	/// 1000000) must all be refused.
	/// </summary>
	const string GIFT = "{\"rt\":\"GIFT\",\"gv\":1,\"gt\":0,\"ga\":1}";

	/// <summary>
	/// Removed again in Dispose; IOExceptions while deleting are swallowed.
	/// </summary>
	readonly string m_data = GameProcess.NewDataDir("job-social");
	readonly Commands m_commands = new Commands { Output = _ => { } };
	/// <summary>
	/// Every engine log line of the test, read by printed; both the catcher and printed lock it.
	/// </summary>
	readonly List<string> m_lines = new List<string>();
	/// <summary>
	/// Read at field initialisation, before the constructor swaps EngineHost.Log, so this is the
	/// previous logger that Dispose restores.
	/// </summary>
	readonly Action<string> m_log = EngineHost.Log;
	/// <summary>
	/// Set only by boot, so it stays null in a test that never boots, which is why Dispose checks
	/// it.
	/// </summary>
	Server m_server;

	public JobSocialTests()
	{
		Directory.CreateDirectory(m_data);
		// Stores lines instead of printing them, so tests can assert that a dialog was shown
		// exactly once.
		EngineHost.Log = line => { lock (m_lines) m_lines.Add(line); };
	}

	public void Dispose()
	{
		// The logger goes back first, so the teardown steps below already log to the normal
		// output.
		EngineHost.Log = m_log;
		if (m_server != null) m_server.Stop();
		GameProcess.Fresh(m_data);
		FacebookAndroid.logout();
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_FILE", null);
		// A failed delete only leaves the directory behind and doesn't fail the test.
		try { Directory.Delete(m_data, true); } catch (IOException) { }
	}

	// Pat and six friends (Alice, Bob, Carol, Dan play; Eve, Fay don't), with these requests waiting.
	void account(params string[] requests)
	{
		// Requests come in pairs (sender id, data JSON or null); an odd count would index past the
		// end.
		List<string> items = new List<string>();
		// With account("101", GIFT) this builds one item with id "r0-<guid>", from 101, message m
		// and the GIFT data; a null data leaves the data key out entirely, as with Carol's request
		// in the inbox test.
		for (int i = 0; i < requests.Length; i += 2)
			items.Add("{\"id\":\"r" + i + "-" + Guid.NewGuid().ToString("N") + "\",\"from\":\"" + requests[i] + "\",\"message\":\"m\"" +
				(requests[i + 1] != null ? ",\"data\":" + requests[i + 1] : string.Empty) + "}");
		string path = Path.Combine(m_data, "facebook.json");
		File.WriteAllText(path, "{\"user\":{\"id\":\"100\",\"name\":\"Pat\"},\"friends\":[" +
			"{\"id\":\"101\",\"name\":\"Alice\",\"installed\":true},{\"id\":\"102\",\"name\":\"Bob\",\"installed\":true}," +
			"{\"id\":\"103\",\"name\":\"Carol\",\"installed\":true},{\"id\":\"104\",\"name\":\"Dan\",\"installed\":true}," +
			"{\"id\":\"105\",\"name\":\"Eve\",\"installed\":false},{\"id\":\"106\",\"name\":\"Fay\",\"installed\":false}]," +
			"\"requests\":[" + string.Join(",", items) + "]}");
		// Dispose clears this variable again after the test.
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_FILE", path);
	}

	/// <summary>Starts the server stand-in (with these scores posted today), then the game; prefs set first make a saved game.</summary>
	void boot(Action<string> prefs = null, params object[] scores)
	{
		// Scores are pairs (user id, score); each is posted for today's UTC date, so with no
		// scores the file is just "[]".
		string scores_path = Path.Combine(m_data, "scores.json");
		List<string> posted = new List<string>();
		for (int i = 0; i < scores.Length; i += 2)
			posted.Add("{\"user_id\":\"" + scores[i] + "\",\"user_type\":\"fb\",\"type\":1,\"score\":" + scores[i + 1] +
				",\"day\":\"" + DateTime.UtcNow.ToString("yyyy-MM-dd") + "\",\"post_id\":\"p" + i + "\"}");
		File.WriteAllText(scores_path, "[" + string.Join(",", posted) + "]");
		m_server = new Server(null, null, scores_path) { Log = _ => { } };
		// The game only learns the server's address from m_server.Url after it starts, through
		// GAME_SERVER_URL.
		m_server.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_server.Url);

		// The reset comes before the prefs callback, so the saved-game values it writes survive
		// into StartGame.
		GameProcess.Fresh(m_data);
		EngineHost.SetOnline(true);
		FacebookAndroid.logout();
		if (prefs != null) prefs(m_data);
		Commands.StartGame();
		// Every test starts from the main screen; a boot that ends elsewhere fails here.
		GameProcess.PassWelcome(m_commands, true);
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
	}

	void run(params string[] lines)
	{
		foreach (string line in lines) m_commands.Execute(line);
	}

	void sign_in()
	{
		// The final run 10 gives the sign-in's follow-up loads time to land before the test
		// asserts.
		run("click B_Menu", "click OptionsScreen/B_Social", "click SocialScreen/B_Login", "run 10");
	}

	static SocialScreen social { get { return State.s_social_screen; } }

	/// <summary>
	/// Copies the collection by index into a List so ConvertAll, Find and FindAll can be used; an
	/// empty collection gives an empty list.
	/// </summary>
	static List<T> items<T>(EZData.Collection<T> list) where T : EZData.Context
	{
		List<T> result = new List<T>();
		for (int i = 0; i < list.Count; i++) result.Add(list.GetItem(i));
		return result;
	}

	/// <summary>
	/// Null when no row has that name.
	/// </summary>
	static GiftComponent gift_row(string name) { return items(social.GiftComponents).Find(g => g.Name == name); }

	int printed(string part)
	{
		lock (m_lines) return m_lines.FindAll(l => l.Contains(part)).Count;
	}

	static void run_until(Func<bool> done) { GameProcess.RunUntil(done, () => "timed out"); }

	// ---- The jobs

	[Fact]
	public void signing_in_fills_the_friends_with_names_and_pictures_and_options_signs_out_after_its_throttle()
	{
		account();
		boot();
		sign_in();
		Assert.True(social.FacebookLoggedIn);
		// Rows follow the friend order in facebook.json and include Eve and Fay, who don't play.
		Assert.Equal(new[] { "Alice", "Bob", "Carol", "Dan", "Eve", "Fay" }, items(social.GiftComponents).ConvertAll(g => g.Name).ToArray());
		Assert.All(items(social.InviteComponents), i => Assert.True(i.PictureVisible));
		UITexture picture = Commands.Resolve("GiftScrollList/Table/Alice/Picture").GetComponent<UITexture>();
		// The row's texture must be the very picture object held by the friend list, not a copy.
		Assert.Same(GCFacebook.get_friend_from_list("101").picture, picture.mainTexture);

		// Sign-out from the menu: ignored within the first 15 s of play, then done.
		run("click SocialScreen/B_Exit", "click OptionsScreen/B_FacebookLogout");
		Assert.True(GCFacebook.is_session_valid());
		// The first logout click above was ignored; after wait 13 the same click signs out.
		run("wait 13", "click OptionsScreen/B_FacebookLogout");
		Assert.False(GCFacebook.is_session_valid());
		Assert.False(social.FacebookLoggedIn);
		Assert.Equal(string.Empty, GCFacebook.get_current_user_id());
	}

	[Fact]
	public void gifts_sent_to_selected_friends_are_requested_and_those_friends_cannot_be_gifted_again_that_day()
	{
		account();
		boot();
		sign_in();
		run("click SocialScreen/B_GiftingTab", "click GiftScrollList/Table/Alice", "click GiftScrollList/Table/Bob", "click GiftingMode/B_SendGifts", "run 3");
		// Recipients appear in selection order, comma-joined, and the data keys come out sorted.
		Assert.Equal(1, printed("showDialog(apprequests, {title=Send a Gift, message=Here's a Gift Coin just for you!, to=101,102, data={\"ga\":1,\"gt\":0,\"gv\":1,\"rt\":\"GIFT\"}}): sent"));
		Assert.True(gift_row("Alice").Gifted);
		Assert.False(gift_row("Carol").Gifted);
		Assert.Equal("101,102", PlayerPrefs.GetString("GiftManager:SentUserIDs"));

		// A gifted friend's row doesn't select; select-all takes everyone else.
		run("click GiftScrollList/Table/Alice");
		Assert.False(gift_row("Alice").Selected);
		run("click GiftingMode/B_SelectAllGifting");
		// Select-all skips the two gifted rows but does take the friends who don't play.
		Assert.Equal(new[] { "Carol", "Dan", "Eve", "Fay" }, items(social.GiftComponents).FindAll(g => g.Selected).ConvertAll(g => g.Name).ToArray());
	}

	[Fact]
	public void received_gifts_wait_in_the_inbox_and_each_redeemed_one_drops_as_a_gift_coin_on_the_next_tap()
	{
		// Carol's request has no data, so only Alice's and Bob's gifts reach the inbox.
		account("101", GIFT, "102", GIFT, "103", null);
		boot();
		sign_in();
		Assert.Equal(new[] { "Alice", "Bob" }, items(social.InboxComponents).ConvertAll(i => i.Name).ToArray());
		run("click InboxList/Table/Alice");
		// Redeeming one row adds one gift coin and removes that row.
		Assert.Equal(1, Pan_Player.GiftCoinAmount);
		Assert.Equal(new[] { "Bob" }, items(social.InboxComponents).ConvertAll(i => i.Name).ToArray());
		run("click InboxMode/B_OpenAllGifts");
		Assert.Equal(2, Pan_Player.GiftCoinAmount);
		Assert.False(social.InboxHasGifts);

		run("click SocialScreen/B_Exit", "click OptionsScreen/B_Back", "run 5");
		int coins = State.PlayerCoins;
		// The tap spends a gift coin (2 to 1) and drops an orange coin without touching the
		// player's own coin count.
		run("touch /Machine/DropArea 0 0.5 1.2");
		Assert.Equal(coins, State.PlayerCoins);
		Assert.Equal(1, Pan_Player.GiftCoinAmount);
		Assert.Contains(Commands.AllObjects(), go => go.name == "Coin_Orange(Clone)");
	}

	[Fact]
	public void friends_who_do_not_play_are_selected_and_invited()
	{
		account();
		boot();
		sign_in();
		// Eve and Fay are the only friends with installed false.
		run("click SocialScreen/B_InviteTab", "click InviteScrollList/Table/Eve", "click InviteScrollList/Table/Fay", "click InviteMode/B_InviteFriends", "run 3");
		Assert.Equal(1, printed("showDialog(apprequests, {title=Invite Friends, message=Come and push some coins with me!, to=105,106}): sent"));
		// A sent invite clears every selection.
		Assert.All(items(social.InviteComponents), i => Assert.False(i.Selected));
	}

	[Fact]
	public void the_leaderboard_shows_the_friends_scores_from_the_server_sorted_and_the_leader_brags_and_shares()
	{
		account();
		// Dan's 0 leaves him out, so the wait below is for four rows, sorted by score: Pat 300,
		// Alice 120, Carol 80, Bob 45.
		boot(null, "100", 300, "101", 120, "102", 45, "103", 80, "104", 0);
		sign_in();
		run_until(() => social.LeaderboardComponents.Count == 4);
		run("click SocialScreen/B_LeaderboardTab");
		List<LeaderboardComponent> rows = items(social.LeaderboardComponents);
		Assert.Equal(new[] { "Pat", "Alice", "Carol", "Bob" }, rows.ConvertAll(r => r.Name).ToArray());
		Assert.Equal(new[] { 300, 120, 80, 45 }, rows.ConvertAll(r => r.CoinCount).ToArray());
		Assert.Equal(new[] { 1, 2, 3, 4 }, rows.ConvertAll(r => r.Rank).ToArray());
		// Pat ranks first here, so brag shows and jump-to-current doesn't.
		Assert.True(social.LeaderboardShowBragButton);
		Assert.False(social.LeaderboardShowJumpToCurrentButton);

		run("click LeaderboardMode/B_LeaderboardBrag", "click SignedIn/B_Share", "run 3");
		Assert.Equal(1, printed("showDialog(feed, {name=Leaderboard,"));
		Assert.Equal(1, printed("showDialog(feed, {name=Coin pushing with friends,"));
	}

	// ---- The rules under them

	// One gift per friend per day: a gift sent 2 h ago still blocks, one sent 25 h ago no longer does.
	[Fact]
	public void a_saved_gift_blocks_its_friend_for_one_day()
	{
		account();
		boot(_ =>
		{
			PlayerPrefs.SetString("GiftManager:SentUserIDs", "101,102");
			// Alice was gifted 2 h ago and stays blocked; Bob's 25 h date no longer blocks him.
			TimeUtility.save_date_with_key("GiftManager:Sent:101", DateTime.Now.AddHours(-2));
			TimeUtility.save_date_with_key("GiftManager:Sent:102", DateTime.Now.AddHours(-25));
		});
		sign_in();
		Assert.True(gift_row("Alice").Gifted);
		Assert.False(gift_row("Bob").Gifted);
	}

	// A send that fails (offline) marks nobody gifted, and the next send is not held back by the request timeout.
	[Fact]
	public void a_failed_gift_request_marks_nobody_and_can_be_sent_again()
	{
		account();
		boot();
		sign_in();
		// offline comes after the selection and online only after run 3, so just the send itself
		// fails.
		run("click SocialScreen/B_GiftingTab", "click GiftScrollList/Table/Alice", "offline", "click GiftingMode/B_SendGifts", "run 3", "online");
		Assert.Equal(1, printed("to=101, data={\"ga\":1,\"gt\":0,\"gv\":1,\"rt\":\"GIFT\"}}): failed: offline"));
		Assert.False(gift_row("Alice").Gifted);
		// Checked straight after the failure, with no wait in between.
		Assert.True(GiftManager.get_instance().can_send_gifts());
		run("click GiftScrollList/Table/Alice", "click GiftingMode/B_SendGifts", "run 3");
		Assert.True(gift_row("Alice").Gifted);
	}

	// The inbox holds 5 gifts and takes at most 5 a day (counted from the earlier ones until the reset date);
	// requests that aren't well-formed gifts, or that ask for more than one coin, are never taken.
	[Theory]
	[InlineData(6, 0, false, 5, "Your inbox is full!")]
	[InlineData(2, 4, false, 1, "You can receive up to 5 gifts per day.")]
	[InlineData(2, 5, true, 2, "You can receive up to 5 gifts per day.")]
	public void the_inbox_takes_gifts_within_its_size_and_daily_limits(int gifts, int earlier_today, bool reset_passed, int in_inbox, string subtitle)
	{
		// Four requests from Carol that must all be refused come first, then the gifts from Alice.
		List<string> requests = new List<string> { "103", "{\"rt\":\"GIFT\",\"gv\":1,\"gt\":7,\"ga\":1}", "103", "{\"rt\":\"GIFT\",\"gv\":1,\"gt\":0,\"ga\":0}",
			"103", "{\"rt\":\"INVITE\",\"gt\":0,\"ga\":1}", "103", "{\"rt\":\"GIFT\",\"gv\":1,\"gt\":0,\"ga\":1000000}" };
		// First case: 6 gifts, none earlier, reset still ahead: the inbox stops at 5. Second: 4
		// earlier leaves room for 1 of 2. Third: the reset date is past, so the count restarts and
		// both gifts are taken.
		for (int i = 0; i < gifts; i++) { requests.Add("101"); requests.Add(GIFT); }
		account(requests.ToArray());
		boot(_ =>
		{
			PlayerPrefs.SetInt("GiftManager:GiftsReceivedInInterval", earlier_today);
			// One hour either side of now decides whether the daily count has been reset.
			TimeUtility.save_date_with_key("GiftManager:ReceivedGiftsResetDate", reset_passed ? DateTime.Now.AddHours(-1) : DateTime.Now.AddHours(1));
		});
		sign_in();
		Assert.Equal(in_inbox, social.InboxComponents.Count);
		Assert.Equal(subtitle, social.InboxSubtitle);
		// The inbox size is also saved to prefs.
		Assert.Equal(in_inbox, PlayerPrefs.GetInt("GIFT_INBOX_SIZE"));
	}

	// Rows: friends unknown to the server (-1) and friends with 0 are left out, the player is kept even at 0; the arrow
	// compares the new rank with the one stored by the last load (none stored: no arrow). An error keeps the rows.
	[Theory]
	[InlineData(-1, LeaderboardComponent.RankDeltaSecondaryIconState.NoIcon)]
	[InlineData(5, LeaderboardComponent.RankDeltaSecondaryIconState.UpArrow)]
	[InlineData(2, LeaderboardComponent.RankDeltaSecondaryIconState.DownArrow)]
	[InlineData(3, LeaderboardComponent.RankDeltaSecondaryIconState.NoIcon)]
	public void leaderboard_rows_are_sorted_filtered_ranked_and_marked_with_the_rank_change(int stored_rank, LeaderboardComponent.RankDeltaSecondaryIconState arrow)
	{
		account();
		boot();
		// Stopping the server before sign-in makes the sign-in's friend load fail, so its result
		// can't overwrite the rows this test builds.
		m_server.Stop();
		sign_in();
		// The sign-in's own loads: the player alone (from the SDK's cache), then the friends (the server is down).
		run_until(() => printed("Error returned from leaderboard server") > 0);
		// stored_rank -1 means no saved rank: the key is deleted and the field gets 999 instead.
		PlayerPrefs.DeleteKey("leaderboard_current_user_rank");
		if (stored_rank > 0) PlayerPrefs.SetInt("leaderboard_current_user_rank", stored_rank);
		// The private field is set alongside the pref, since the callback may read either one.
		typeof(SocialScreen).GetField("m_leaderboard_current_user_rank", ANY).SetValue(social, stored_rank > 0 ? stored_rank : 999);
		// Bob (0) and Carol (-1) drop out, leaving Alice 120, Dan 80 and Pat 0, so Pat ranks 3: a
		// stored 5 gives an up arrow, a stored 2 a down arrow, and a stored 3 no icon.
		UserScore[] scores = {
			new UserScore { user_id = "101", score = 120 }, new UserScore { user_id = "102", score = 0 },
			new UserScore { user_id = "103", score = -1 }, new UserScore { user_id = "104", score = 80 },
			new UserScore { user_id = "100", score = 0 } };
		social.leaderboard_get_installed_friends_coincount_callback(scores, GCErrorCodes.NoErr);
		List<LeaderboardComponent> rows = items(social.LeaderboardComponents);
		Assert.Equal(new[] { "Alice", "Dan", "Pat" }, rows.ConvertAll(r => r.Name).ToArray());
		// The row stores its icon state as an int, hence the cast.
		Assert.Equal((int)arrow, rows[2].SecondaryIconState);
		Assert.Equal(3, PlayerPrefs.GetInt("leaderboard_current_user_rank"));
		// three rows don't scroll: the invite button instead of brag
		run("click SocialScreen/B_LeaderboardTab");
		Assert.True(social.LeaderboardShowInviteFriendsButton);
		Assert.False(social.LeaderboardShowBragButton);

		// An error reply with no scores must leave the three earlier rows in place.
		social.leaderboard_get_installed_friends_coincount_callback(new UserScore[0], GCErrorCodes.UknownServerError);
		Assert.Equal(3, social.LeaderboardComponents.Count);
	}
}
