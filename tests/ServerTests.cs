/*
 * Runs SDK actions against a local Server that is started with port 0 and whose Url is passed to
 * the game through GAME_SERVER_URL. Each test builds an action, attaches success and failure
 * listeners that store what they receive, runs it, then pumps player-loop frames through run_until
 * until a listener has fired. The constructor waits for the Manager's native init before any test
 * begins, and Dispose stops the server and ends the game data.
 */
using System;
using System.Collections;
using System.IO;
using RenleRia;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.Errors;
using RenleRia.IAP;
using RenleRia.Utility;
using RenleRiaServer;
using UnityEngine;
using Xunit;

// The SDK's own actions against the server stand-in, through the Java-side stand-in and the engine's player loop.
public class ServerTests : IDisposable
{
	private readonly string m_data = GameProcess.NewDataDir("server-test");
	private readonly Server m_server;

	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own server and fresh game
	/// data.
	/// </summary>
	public ServerTests()
	{
		GameProcess.Fresh(m_data);
		m_server = new Server();
		// Server log lines are discarded.
		m_server.Log = line => { };
		m_server.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_server.Url);
		// the Manager started and its native init answered, its loop running
		run_until(() => Manager.Instance.IsNativeInitialized);
	}

	public void Dispose()
	{
		m_server.Stop();
		GameProcess.End(m_data);
	}

	[Fact]
	public void a_reply_whose_key_does_not_match_is_rejected_as_forged()
	{
		// With corrupted keys, the reply fails the signature check: no settings arrive and the
		// failure carries PossibleForgedResponse.
		m_server.CorruptKeys = true;
		object failure;
		ArrayList settings = fetch_settings(out failure);

		Assert.Null(settings);
		Assert.Equal((object)GCErrorCodes.PossibleForgedResponse, failure);
	}

	[Fact]
	public void a_file_is_downloaded_and_checked_against_its_last_modified_date()
	{
		// The served file is expected to match files/news.txt beside the test binaries.
		string url = Manager.ServerBaseUrl + "/files/news.txt";
		string local = Path.Combine(Path.GetTempPath(), "server-test-" + Guid.NewGuid().ToString("N") + ".txt");
		try {
			GCDownloadFile download = new GCDownloadFile { RemoteUrl = url, LocalPath = local };
			bool? saved = null;
			download.add_success_listener((action, data) => saved = true);
			download.add_failure_listener((action, data) => saved = false);
			download.run_action();
			run_until(() => saved != null);
			Assert.True(saved);
			Assert.Equal(System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "files", "news.txt")), System.IO.File.ReadAllText(local));

			// A freshly downloaded file checks as NOT_MODIFIED; giving the local copy an older
			// write time makes the same check report MODIFIED.
			Assert.Equal(GCRemoteFileCheck.NOT_MODIFIED, check_file(url, local));
			System.IO.File.SetLastWriteTimeUtc(local, new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc));
			Assert.Equal(GCRemoteFileCheck.MODIFIED, check_file(url, local));
		}
		finally {
			System.IO.File.Delete(local);
		}
	}

	[Fact]
	public void a_receipt_is_refused_by_the_server()
	{
		GCIAPVerifier verifier = new GCIAPVerifier { Receipt = "receipt-of-a-test", ProductId = "coins_tier_1" };
		object status = null, failure = null;
		verifier.add_success_listener((action, data) => status = data);
		// A null error is stored as "null", so a failure without data still ends the wait.
		verifier.add_failure_listener((action, error) => failure = error ?? "null");
		verifier.run_action();
		run_until(() => status != null || failure != null);

		Assert.Null(failure);
		// The refusal arrives through the success listener as the status "invalid", not as a
		// failure.
		Assert.Equal("invalid", status);
	}

	[Fact]
	public void the_network_speed_is_measured_by_a_download_from_the_server()
	{
		double speed = 0;
		SystemInfoUtils.get_network_speed("speedtest", 5, kbps => speed = kbps);
		// The measurement reports through its callback, so the test waits until the speed is no
		// longer 0.
		run_until(() => speed != 0);

		Assert.True(speed > 0, "speed " + speed);
	}

	private ArrayList fetch_settings(out object failure)
	{
		GCSSettingsAction action = new GCSSettingsAction();
		ArrayList settings = null;
		object error_seen = null;
		// Success data that is not an ArrayList becomes an empty list, so it still ends the wait
		// and can be told apart from a failure.
		action.add_success_listener((a, data) => settings = data as ArrayList ?? new ArrayList());
		action.add_failure_listener((a, error) => error_seen = error ?? "null");
		action.run_action();
		run_until(() => settings != null || error_seen != null);
		failure = error_seen;
		return settings;
	}

	private static string check_file(string url, string local)
	{
		GCRemoteFileCheck check = new GCRemoteFileCheck { RemoteUrl = url, LocalPath = local };
		string answer = null;
		// Non-string success data becomes "null" and failures are prefixed "failed ", so every
		// outcome gives a non-null answer.
		check.add_success_listener((action, data) => answer = data as string ?? "null");
		check.add_failure_listener((action, data) => answer = "failed " + data);
		check.run_action();
		run_until(() => answer != null);
		return answer;
	}

	// frames of the player loop while the HTTP calls run on their own threads
	private static void run_until(Func<bool> done) { GameProcess.RunUntil(done, () => "timed out waiting for the SDK"); }
}
