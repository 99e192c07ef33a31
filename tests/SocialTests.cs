/*
 * Drives GCFacebook through an account read from the JSON file named by GAME_FACEBOOK_FILE. One
 * test checks that login loads the user and friends and hands over a received request only once.
 * The other checks that a sent request is printed to the log and completes with a URL that is not
 * the cancel URL. Each test writes its own account file and signs in, then runs frames. In finally
 * it unhooks its handlers, logs out, clears the variable and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SocialTests
{
	public SocialTests()
	{
		// Each test starts on fresh game data in its own temporary directory.
		GameProcess.Fresh(Path.Combine(Path.GetTempPath(), "social-test-" + Guid.NewGuid().ToString("N")));
	}

	// A signed-in account with two friends and one gift waiting, as the Facebook stand-in reads it.
	private static string write_account(string request_id)
	{
		string path = Path.Combine(Path.GetTempPath(), "social-test-" + Guid.NewGuid().ToString("N") + ".json");
		// User u1 (Ann); friend f1 (Bob) has the game installed and f2 (Cy) does not; one GIFT
		// request from f1 waits. Its id comes from the caller, so each test's request is unique.
		File.WriteAllText(path,
			"{\"user\":{\"id\":\"u1\",\"name\":\"Ann\"}," +
			"\"friends\":[{\"id\":\"f1\",\"name\":\"Bob\",\"installed\":true},{\"id\":\"f2\",\"name\":\"Cy\",\"installed\":false}]," +
			"\"requests\":[{\"id\":\"" + request_id + "\",\"from\":\"f1\",\"message\":\"A gift\",\"data\":{\"rt\":\"GIFT\",\"gv\":1,\"gt\":0,\"ga\":1}}]}");
		return path;
	}

	private static void sign_in(string account_file)
	{
		EngineHost.SetOnline(true);
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_FILE", account_file);
		// Logging out first makes the login start without a session; the 12 frames give the login
		// time to finish.
		FacebookAndroid.logout();
		GCFacebook.login();
		EngineHost.RunFrames(12);
	}

	[Fact]
	public void login_loads_user_and_friends_and_hands_over_received_requests_once()
	{
		string request_id = "req-" + Guid.NewGuid().ToString("N");
		List<FacebookReceivedRequest> received = new List<FacebookReceivedRequest>();
		int finished = 0;
		Action<FacebookReceivedRequest> on_received = r => received.Add(r);
		Action on_finished = () => finished++;
		// Handlers are hooked before sign-in, so the request handed over during login is caught.
		GCFacebook.s_request_received_event += on_received;
		GCFacebook.s_finished_processing_requests_event += on_finished;
		string account = write_account(request_id);
		try
		{
			sign_in(account);

			Assert.True(GCFacebook.is_session_valid());
			Assert.Equal("u1", GCFacebook.get_current_user_id());
			Assert.Equal(2, GCFacebook.get_friend_list().Count);
			Assert.Equal("Cy", GCFacebook.get_friend_from_list("f2").name);
			Assert.True(GCFacebook.get_friend_from_list("f1").installed);
			// Lookup by id also finds the signed-in user, not only friends; an unknown id gives
			// null.
			Assert.Equal("Ann", GCFacebook.get_friend_from_list("u1").name);
			Assert.Null(GCFacebook.get_friend_from_list("nobody"));

			FacebookReceivedRequest gift = Assert.Single(received);
			Assert.Equal(request_id, gift.request_id);
			Assert.Equal("f1", gift.sender_id);
			// The sender's name is filled in from the friend list by matching f1.
			Assert.Equal("Bob", gift.sender_name);
			Assert.Contains("GIFT", gift.message_data);
			Assert.Equal(1, finished);

			// A handled request is deleted, so the next reload does not hand it over again.
			GCFacebook.reload_user_and_friends();
			EngineHost.RunFrames(12);
			Assert.Single(received);
			// The finished event fires on each processing pass, even when no request is handed
			// over, so two passes give 2.
			Assert.Equal(2, finished);
		}
		finally
		{
			GCFacebook.s_request_received_event -= on_received;
			GCFacebook.s_finished_processing_requests_event -= on_finished;
			FacebookAndroid.logout();
			Environment.SetEnvironmentVariable("GAME_FACEBOOK_FILE", null);
			File.Delete(account);
		}
	}

	[Fact]
	public void a_request_sent_is_printed_and_completes_with_a_url_that_is_not_the_cancel_url()
	{
		List<string> lines = new List<string>();
		List<string> urls = new List<string>();
		Action<string> on_completed = url => urls.Add(url);
		FacebookManager.dialogCompletedWithUrlEvent += on_completed;
		string account = write_account("req-" + Guid.NewGuid().ToString("N"));
		try
		{
			sign_in(account);
			Action<string> log = EngineHost.Log;
			// The wrapper keeps passing lines to the previous logger while recording them, and
			// that logger is put back before the assertions.
			EngineHost.Log = line => { lines.Add(line); log(line); };

			GCFacebook.FacebookRequest request = new GCFacebook.FacebookRequest();
			request.title = "Send a Gift";
			request.message = "Here's a Gift Coin just for you!";
			request.to = "f1,f2";
			request.data = "{\"rt\":\"GIFT\"}";
			GCFacebook.send_request(request);
			EngineHost.RunFrames(4);
			EngineHost.Log = log;

			// The printed request must name apprequests, carry the comma-separated recipients as
			// to=f1,f2, and include the request data.
			Assert.Contains(lines, l => l.Contains("apprequests") && l.Contains("to=f1,f2") && l.Contains("rt"));
			string sent_url = Assert.Single(urls);
			Assert.False(GCFacebook.is_dialog_response_equal_to_cancel_url(sent_url));
			Assert.True(GCFacebook.is_dialog_response_equal_to_cancel_url("fbconnect://success"));
		}
		finally
		{
			FacebookManager.dialogCompletedWithUrlEvent -= on_completed;
			FacebookAndroid.logout();
			Environment.SetEnvironmentVariable("GAME_FACEBOOK_FILE", null);
			File.Delete(account);
		}
	}
}
