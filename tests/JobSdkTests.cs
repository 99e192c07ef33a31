// The SDK's jobs from the start (the Main scene the host builds) with the server stand-in beside it: native start,
// server settings, leaderboards; their rules (timers, signature check, retry) and the SDK slips mended.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Host;
using RenleRia;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.File;
using RenleRia.Leaderboards;
using RenleRia.Net;
using RenleRia.Utility;
using RenleRiaServer;
using UnityEngine;
using Xunit;

public class JobSdkTests : IDisposable
{
	private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
	private readonly string m_data = GameProcess.NewDataDir("job-sdk");
	private readonly List<string> m_requests = new List<string>();
	private readonly Server m_server;
	private readonly Commands m_commands = new Commands { Output = _ => { } };

	public JobSdkTests()
	{
		GameProcess.Fresh(m_data);
		Directory.CreateDirectory(m_data);
		// intervals unlike the SDK's defaults (60, 90), so the test sees where a value came from
		string settings = Path.Combine(m_data, "server-settings.json");
		System.IO.File.WriteAllText(settings, "{\"ServerSettings.IntervalCheck\":\"90\",\"Leader.PostScoreInterval\":\"7\",\"Leader.BoardUpdateInterval\":\"11\"}");
		System.IO.File.WriteAllText(Path.Combine(m_data, "facebook.json"), "{\"user\":{\"id\":\"u1\",\"name\":\"Ann\"},\"friends\":[{\"id\":\"f1\",\"name\":\"Bob\",\"installed\":true}],\"requests\":[]}");
		m_server = new Server(settings);
		m_server.Log = line => { lock (m_requests) m_requests.Add(line); };
		m_server.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_server.Url);
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_FILE", Path.Combine(m_data, "facebook.json"));
	}

	public void Dispose()
	{
		m_server.Stop();
		GameProcess.End(m_data);
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_FILE", null);
	}

	[Fact]
	public void the_start_inits_the_sdk_and_its_encrypted_settings_file_is_read_back_on_the_next_start()
	{
		launch();
		Assert.Equal(AppIDs.CrossPromoID, Manager.AppId);
		Assert.True(Manager.Instance.IsNativeInitialized);
		Manager.Instance.Settings.set_setting("a_setting", "kept");
		m_commands.Execute("quit");

		string on_disk = System.IO.File.ReadAllText(Path.Combine(m_data, "renleria_manager.json"));
		Assert.DoesNotContain("kept", on_disk);
		Assert.Null(MiniJSON.jsonDecode(on_disk));

		launch();
		Assert.Equal("kept", Manager.Instance.Settings.get_setting("a_setting", null));
		Assert.NotNull(Manager.Instance.Settings.get_setting("server_settings", null) as Hashtable);
	}

	[Fact]
	public void server_settings_are_fetched_at_their_interval_and_the_intervals_they_bring_take_effect()
	{
		launch();
		ServerSettings settings = Manager.Instance.ServerSettings;
		set_ago(settings, "m_last_check", 80);
		pump(0.5);
		Assert.Equal(0, requests("config"));

		set_ago(settings, "m_last_check", 91);
		run_until(() => "7".Equals(settings.get_setting("Leader.PostScoreInterval")));
		Assert.Equal(1, requests(" signed config"));
		// the leaderboards take the server's intervals (the SDK's own are 60 and 90)
		Assert.Equal(7, field(Leaderboards.Instance, "m_posting_interval_sec"));
		Assert.Equal(11, field(Leaderboards.Instance, "m_getting_interval_sec"));
		// the next poll waits a whole interval again
		pump(0.5);
		Assert.Equal(1, requests("config"));
	}

	[Fact]
	public void a_score_is_posted_at_its_interval_and_the_scores_fetched_are_cached_broadcast_and_saved_encrypted()
	{
		launch();
		foreach (string click in new[] { "B_Menu", "OptionsScreen/B_Social", "B_Login" }) m_commands.Execute("click " + click);
		run_until(() => Leaderboards.Instance.ActiveUserId == "u1");
		// a collected coin's value, as Pan_Player posts it
		Assert.True(Leaderboards.Instance.post_score(5, 1));

		// not before its interval, then posted
		set_ago(Leaderboards.Instance, "m_last_posted", 50);
		pump(0.5);
		Assert.Equal(0, requests("putScore"));
		set_ago(Leaderboards.Instance, "m_last_posted", 61);
		run_until(() => requests(" signed putScore 2/2 taken") == 1);
		Assert.Equal(5, m_server.get_lifetime_score("u1", "fb", 1));

		object broadcast = null;
		Action<string, object> observer = (message, data) => broadcast = data;
		KVOCentral.add_observer(Leaderboards.Instance, Leaderboards.SCORES_UPDATED, KVOCentral.NotificationTypes.MessageBroadcast, observer);
		set_ago(Leaderboards.Instance, "m_last_fetched", 91);
		run_until(() => broadcast != null);
		Assert.Equal("u1", ((UserScore[])broadcast)[0].user_id);

		// the cache answers without a request
		int fetches = requests("getScore");
		UserScore[] users = { new UserScore { user_id = "u1", user_type = "fb" } };
		Leaderboards.Instance.get_score((scores, error) => { }, 1, users);
		Assert.Equal(5, users[0].score);
		Assert.Equal(fetches, requests("getScore"));

		m_commands.Execute("pause");
		string path = Path.Combine(m_data, "renleria_leaderboards.json");
		Assert.DoesNotContain("u1", System.IO.File.ReadAllText(path));
		GCJsonFile saved = new GCJsonFile();
		Assert.True(saved.load_file(path, true, Manager.Instance.EKey));
		Hashtable boards = (Hashtable)saved.get_setting("leaderboard_key", null);
		Assert.Equal("u1:fb", boards["active_user"]);
		Assert.True(((Hashtable)boards["users"]).ContainsKey("u1:fb"));
	}

	[Fact]
	public void a_forged_reply_to_a_post_leaves_the_scores_queued_and_the_repost_is_not_counted_twice()
	{
		launch();
		Leaderboards.Instance.set_active_user("u2", "fb");
		Leaderboards.Instance.post_score(5, 1);
		m_server.CorruptKeys = true;
		set_ago(Leaderboards.Instance, "m_last_posted", 61);
		run_until(() => requests("putScore") == 1 && !(bool)Leaderboards.Instance.GetType().GetField("m_running_post", ANY).GetValue(Leaderboards.Instance));

		m_server.CorruptKeys = false;
		set_ago(Leaderboards.Instance, "m_last_posted", 61);
		run_until(() => requests("putScore 0/1 taken") == 1);
		Assert.Equal(5, m_server.get_lifetime_score("u2", "fb", 1));
		// nothing left to post
		set_ago(Leaderboards.Instance, "m_last_posted", 61);
		pump(0.5);
		Assert.Equal(2, requests("putScore"));
	}

	// offline the SDK's call fails as a failed connect, without a request; the score stays queued until online
	[Fact]
	public void a_score_stays_queued_while_offline_and_is_posted_once_online()
	{
		launch();
		Leaderboards.Instance.set_active_user("u4", "fb");
		Leaderboards.Instance.post_score(4, 1);
		m_commands.Execute("offline");
		set_ago(Leaderboards.Instance, "m_last_posted", 61);
		pump(0.5);
		Assert.Equal(0, requests("putScore"));
		Assert.False((bool)Leaderboards.Instance.GetType().GetField("m_running_post", ANY).GetValue(Leaderboards.Instance));

		m_commands.Execute("online");
		set_ago(Leaderboards.Instance, "m_last_posted", 61);
		run_until(() => requests("putScore") == 1);
		Assert.Equal(1, requests("putScore 1/1 taken"));
		Assert.Equal(4, m_server.get_lifetime_score("u4", "fb", 1));
	}

	// a 599 is requeued and sent again after the retry wait, at most 5 times (slip: the retry re-ran prep_action,
	// whose m_body.Add threw inside run_fixed_update and stopped the SDK's loop)
	[Theory]
	[InlineData(1, 2, true)]
	[InlineData(6, 6, false)]
	public void a_failed_settings_fetch_is_retried_signed_until_the_retries_run_out(int failures, int sent, bool taken)
	{
		launch();
		m_server.fail_next(failures);
		set_ago(Manager.Instance.ServerSettings, "m_last_check", 91);
		for (int i = 1; i < sent; ++i) {
			run_until(() => requests("POST /game") == i && waiting().Count == 1);
			foreach (GCBaseAction action in waiting()) {
				action.GetType().GetField("m_last_try", ANY).SetValue(action, DateTime.Now.AddSeconds(-21));
			}
		}
		run_until(() => !(bool)typeof(ServerSettings).GetField("m_running_check", ANY).GetValue(Manager.Instance.ServerSettings));
		Assert.Equal(sent, requests("POST /game"));
		Assert.Equal(taken ? 1 : 0, requests(" signed config"));
		Assert.Equal(taken, "7".Equals(Manager.Instance.ServerSettings.get_setting("Leader.PostScoreInterval")));
		// the SDK's loop still runs: a score is posted at its interval
		Leaderboards.Instance.set_active_user("u3", "fb");
		Leaderboards.Instance.post_score(3, 1);
		set_ago(Leaderboards.Instance, "m_last_posted", 61);
		run_until(() => m_server.get_lifetime_score("u3", "fb", 1) == 3);
	}

	// slip: the status was never looked at, so a 404 body was saved as the file and reported a success
	[Fact]
	public void a_missing_remote_file_is_reported_as_failed_and_nothing_is_saved()
	{
		launch();
		string local = Path.Combine(m_data, "missing.txt");
		GCDownloadFile download = new GCDownloadFile { RemoteUrl = Manager.ServerBaseUrl + "/files/missing.txt", LocalPath = local };
		bool? saved = null;
		download.add_success_listener((action, data) => saved = true);
		download.add_failure_listener((action, data) => saved = false);
		download.run_action();
		run_until(() => saved != null);
		Assert.False(saved);
		Assert.False(System.IO.File.Exists(local));
	}

	// slip: a timed-out call has no data, and reading its length threw, so no result came and no test could start again
	[Fact]
	public void a_speed_test_that_times_out_reports_failure_and_another_can_start()
	{
		launch();
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try {
			List<double> results = new List<double>();
			Action<string, object> observer = (message, data) => results.Add((double)data);
			KVOCentral.add_observer(Manager.Instance.AttachedGameObject, "speedTestDone", KVOCentral.NotificationTypes.MessageBroadcast, observer);
			GCEditorSpeedTest.start_speed_test("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/speedtest", 1);
			run_until(() => results.Count == 1);
			Assert.Equal(-1.0, results[0]);

			GCEditorSpeedTest.start_speed_test(Manager.ServerBaseUrl + "/speedtest?bytes=65536", 5);
			run_until(() => results.Count == 2);
			Assert.True(results[1] > 0);
		}
		finally {
			silent.Stop();
		}
	}

	// a new launch of the program on the same data folder, as a new process
	private void launch()
	{
		GameProcess.Fresh(m_data);
		Commands.StartGame();
		run_until(() => Manager.Instance.IsNativeInitialized);
		pump(0.1);
	}

	private int requests(string text)
	{
		lock (m_requests) {
			return m_requests.FindAll(line => line.Contains(text)).Count;
		}
	}

	private static List<GCBaseAction> waiting()
	{
		return (List<GCBaseAction>)typeof(Manager).GetField("m_waiting_queue", ANY).GetValue(Manager.Instance);
	}

	// the SDK's timers read the wall clock: the last run is put that many seconds back
	private static void set_ago(object owner, string name, double seconds)
	{
		owner.GetType().GetField(name, ANY).SetValue(owner, DateTimeUtils.get_epoch_utc_timestamp_double() - seconds);
	}

	private static int field(object owner, string name)
	{
		return (int)owner.GetType().GetField(name, ANY).GetValue(owner);
	}

	private static void pump(double seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (DateTime.UtcNow < end) {
			EngineHost.Frame();
			Thread.Sleep(2);
		}
	}

	private void run_until(Func<bool> done)
	{
		GameProcess.RunUntil(done, () => "timed out waiting for the SDK; the server saw: " + string.Join(" | ", m_requests));
	}
}
