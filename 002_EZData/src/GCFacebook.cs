/*
 * Keeps the Facebook session's state in static fields (the current user, the friend list, and
 * flags for a pending login and for a requests fetch in progress) and fills them through one chain
 * of graph calls. A login, or an existing session, leads to reload_user_and_friends, which loads
 * "me", then "me/friends", then "me/apprequests" when someone listens for requests. Each step
 * starts the next only from its own callback and raises its own events. A failed step logs and
 * stops the chain. Pictures load per id on demand and are kept on the friend objects across
 * reloads; invites and feed posts open plug-in dialogs with no callback here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's wrapper over the Facebook plug-in: session, current user, friend list, pictures,
/// requests sent and received, share and brag.
/// </summary>
public static class GCFacebook
{
	/// <summary>
	/// The current user always has installed set to true; a friend has it only when the graph item
	/// holds the bool true. picture stays null until load_user_picture gets a texture.
	/// </summary>
	public class FacebookFriend
	{
		public string id = string.Empty;
		public string name = string.Empty;
		public bool installed = false;
		public Texture2D picture = null;
	}

	/// <summary>
	/// send_request always passes title and message, and passes to and data only when they are not
	/// empty; to holds comma-separated user ids.
	/// </summary>
	public class FacebookRequest
	{
		public string title = string.Empty;
		public string message = string.Empty;
		public string to = string.Empty;
		public string data = string.Empty;
	}

	/// <summary>
	/// Raised once for each received request, before that request's delete call is made. Having a
	/// listener here is what lets fetch_received_requests run at all.
	/// </summary>
	public static event Action<FacebookReceivedRequest> s_request_received_event = null;
	/// <summary>
	/// Raised after every item of a successful fetch has been handed out, just before
	/// friends-updated; a failed fetch does not raise it.
	/// </summary>
	public static event Action s_finished_processing_requests_event = null;

	/// <summary>
	/// These events are filled only through the add_ methods below, which keep each handler
	/// registered at most once.
	/// </summary>
	private static Action s_login_succeeded_event = null;
	private static Action<string> s_login_failed_event = null;
	private static Action s_logout_event = null;
	private static Action s_current_user_updated_event = null;
	private static Action<string> s_picture_loaded_event = null;
	private static Action s_friends_updated_event = null;

	// A dialog closed without sending anything answers the bare success URL.
	private const string DIALOG_CANCEL_URL = "fbconnect://success";
	private const string DIALOG_REQUESTS = "apprequests";
	private const string DIALOG_FEED = "feed";
	private const string INVITE_TITLE = "Invite Friends";
	private const string INVITE_MESSAGE = "Come and push some coins with me!";
	private const string SHARE_NAME = "Coin pushing with friends";
	private const string SHARE_DESCRIPTION = "I'm pushing coins and collecting prizes. Join me!";
	private const string BRAG_NAME = "Leaderboard";
	private const string BRAG_DESCRIPTION = "I'm climbing the coin leaderboard. Can you beat me?";

	/// <summary>
	/// Null before the first user load and after logout; get_current_user_id then gives an empty
	/// string.
	/// </summary>
	private static FacebookFriend s_current_user = null;
	/// <summary>
	/// Each load and each logout replace the list with a new one and never change it in place, so a
	/// list already handed out keeps its old content.
	/// </summary>
	private static List<FacebookFriend> s_friends = new List<FacebookFriend>();
	/// <summary>
	/// Set while the plug-in login runs, so a second login call in that time does nothing.
	/// </summary>
	private static bool s_login_pending = false;
	/// <summary>
	/// Prevents two apprequests fetches from overlapping, which would hand out the same request
	/// twice.
	/// </summary>
	private static bool s_processing_requests = false;

	public static bool is_session_valid()
	{
		return FacebookAndroid.isSessionValid();
	}

	public static void login()
	{
		// With a valid session the plug-in is not asked again: the success path runs at once,
		// raising login-succeeded and reloading the user and friends.
		if (is_session_valid())
		{
			on_login_finished(null);
			return;
		}

		if (s_login_pending)
		{
			return;
		}

		s_login_pending = true;
		FacebookAndroid.login(on_login_finished);
	}

	private static void on_login_finished(string error)
	{
		// Cleared before the error check so that a failed login can be retried.
		s_login_pending = false;
		if (!string.IsNullOrEmpty(error))
		{
			if (s_login_failed_event != null)
				s_login_failed_event(error);
			return;
		}

		if (s_login_succeeded_event != null)
			s_login_succeeded_event();
		reload_user_and_friends();
	}

	public static void logout()
	{
		// Local state is cleared after the plug-in call, and with it every loaded picture.
		FacebookAndroid.logout();
		s_current_user = null;
		s_friends = new List<FacebookFriend>();

		if (s_logout_event != null)
			s_logout_event();
	}

	/// <summary>
	/// Loads the current user, then the friends, then the requests received; each step raises its
	/// event when it arrives.
	/// </summary>
	public static void reload_user_and_friends()
	{
		// Without a session nothing is requested and no event fires.
		if (!is_session_valid())
		{
			return;
		}

		FacebookAndroid.graphRequest("me", "GET", on_user_loaded);
	}

	private static void on_user_loaded(string error, object result)
	{
		Hashtable user = result as Hashtable;
		// A result that is not a hashtable counts as a failure: the chain stops, so friends and
		// requests are not loaded either.
		if (!string.IsNullOrEmpty(error) || user == null)
		{
			Debug.LogWarning("GCFacebook: could not load the current user: " + error);
			return;
		}

		FacebookFriend current_user = friend_from_graph(user);
		current_user.installed = true;
		// A reload of the same user keeps the picture already fetched instead of dropping it to
		// null.
		if (s_current_user != null && s_current_user.id == current_user.id)
			current_user.picture = s_current_user.picture;
		s_current_user = current_user;

		if (s_current_user_updated_event != null)
			s_current_user_updated_event();

		// Friends are asked for only once the current user is known, because on_friends_loaded
		// leaves out the current user's id.
		FacebookAndroid.graphRequest("me/friends", "GET", on_friends_loaded);
	}

	private static void on_friends_loaded(string error, object result)
	{
		// On error the previous friend list stays and no friends-updated event fires.
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogWarning("GCFacebook: could not load the friends: " + error);
			return;
		}

		List<FacebookFriend> friends = new List<FacebookFriend>();
		foreach (Hashtable item in graph_data(result))
		{
			FacebookFriend friend = friend_from_graph(item);
			// Items without an id, and the current user if the list contains them, are left out.
			if (string.IsNullOrEmpty(friend.id) || friend.id == get_current_user_id())
				continue;

			// Pictures already loaded are kept.
			FacebookFriend known = get_friend_from_list(friend.id);
			if (known != null)
				friend.picture = known.picture;
			friends.Add(friend);
		}
		s_friends = friends;

		// The friends-updated event waits for the received requests, so its listeners see the gifts they brought.
		if (!fetch_received_requests())
			raise_friends_updated();
	}

	private static void raise_friends_updated()
	{
		if (s_friends_updated_event != null)
			s_friends_updated_event();
	}

	/// <summary>
	/// Requests are read, and deleted, only while someone listens for them, so none is lost.
	/// </summary>
	private static bool fetch_received_requests()
	{
		// Returns false when nobody listens or a fetch is running; true means a later callback
		// will raise friends-updated.
		if (s_request_received_event == null || s_processing_requests)
		{
			return false;
		}

		s_processing_requests = true;
		FacebookAndroid.graphRequest("me/apprequests", "GET", on_requests_loaded);
		return true;
	}

	private static void on_requests_loaded(string error, object result)
	{
		// Cleared first, so a listener may start another fetch from within the events below.
		s_processing_requests = false;
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogWarning("GCFacebook: could not load the requests: " + error);
			raise_friends_updated();
			return;
		}

		foreach (Hashtable item in graph_data(result))
		{
			FacebookReceivedRequest request = new FacebookReceivedRequest(item);
			if (s_request_received_event != null)
				s_request_received_event(request);

			// Each request is deleted after its listener has seen it; the deletes are not awaited,
			// and a failed one is only logged.
			if (!string.IsNullOrEmpty(request.request_id))
				FacebookAndroid.graphRequest(request.request_id, "DELETE", on_request_deleted);
		}

		if (s_finished_processing_requests_event != null)
			s_finished_processing_requests_event();
		raise_friends_updated();
	}

	private static void on_request_deleted(string error, object result)
	{
		if (!string.IsNullOrEmpty(error))
			Debug.LogWarning("GCFacebook: could not delete a request: " + error);
	}

	public static string get_current_user_id()
	{
		return s_current_user != null ? s_current_user.id : string.Empty;
	}

	/// <summary>
	/// This is the live list; a later load replaces it rather than filling it.
	/// </summary>
	public static List<FacebookFriend> get_friend_list()
	{
		return s_friends;
	}

	/// <summary>
	/// Finds a friend, or the current user, by id; null when unknown.
	/// </summary>
	public static FacebookFriend get_friend_from_list(string user_id)
	{
		// A null or empty id never matches, even against a friend stored with an empty id.
		if (string.IsNullOrEmpty(user_id))
		{
			return null;
		}

		if (s_current_user != null && s_current_user.id == user_id)
		{
			return s_current_user;
		}

		foreach (FacebookFriend friend in s_friends)
		{
			if (friend.id == user_id)
				return friend;
		}
		return null;
	}

	public static void load_user_picture(string user_id)
	{
		// Only the current user and known friends get a picture request; any other id is dropped
		// without an event.
		if (get_friend_from_list(user_id) == null)
		{
			return;
		}

		// The plug-in callback gives only the texture, so the lambda carries the id along.
		FacebookAndroid.fetchProfileImage(user_id, picture => on_picture_loaded(user_id, picture));
	}

	private static void on_picture_loaded(string user_id, Texture2D picture)
	{
		// The friend is looked up again: the list may have been reloaded meanwhile.
		FacebookFriend friend = get_friend_from_list(user_id);
		// A null texture leaves the old picture and raises no event.
		if (friend == null || picture == null)
		{
			return;
		}

		friend.picture = picture;
		if (s_picture_loaded_event != null)
			s_picture_loaded_event(user_id);
	}

	public static void send_invite_to_users(List<string> user_ids)
	{
		if (user_ids == null || user_ids.Count == 0)
		{
			return;
		}

		FacebookRequest request = new FacebookRequest();
		request.title = INVITE_TITLE;
		request.message = INVITE_MESSAGE;
		// All ids go into one to field so one dialog addresses them all: ["1", "2"] becomes "1,2".
		request.to = string.Join(",", user_ids.ToArray());
		send_request(request);
	}

	public static void send_request(FacebookRequest request)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["title"] = request.title;
		parameters["message"] = request.message;
		if (!string.IsNullOrEmpty(request.to))
			parameters["to"] = request.to;
		if (!string.IsNullOrEmpty(request.data))
			parameters["data"] = request.data;
		FacebookAndroid.showDialog(DIALOG_REQUESTS, parameters);
	}

	public static void post_share()
	{
		post_to_feed(SHARE_NAME, SHARE_DESCRIPTION);
	}

	public static void post_leaderboard_brag()
	{
		post_to_feed(BRAG_NAME, BRAG_DESCRIPTION);
	}

	private static void post_to_feed(string name, string description)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["name"] = name;
		parameters["description"] = description;
		FacebookAndroid.showDialog(DIALOG_FEED, parameters);
	}

	public static bool is_dialog_response_equal_to_cancel_url(string url)
	{
		// A null or empty url also counts as cancelled.
		return string.IsNullOrEmpty(url) || url == DIALOG_CANCEL_URL;
	}

	// Adding the same handler twice keeps one registration.
	public static void add_login_succeeded_event(Action handler)
	{
		// Removing before adding keeps a handler added twice to one registration, so it is called
		// once per event.
		s_login_succeeded_event -= handler;
		s_login_succeeded_event += handler;
	}

	public static void add_login_failed_event(Action<string> handler)
	{
		s_login_failed_event -= handler;
		s_login_failed_event += handler;
	}

	public static void add_logout_event(Action handler)
	{
		s_logout_event -= handler;
		s_logout_event += handler;
	}

	public static void add_current_user_updated_event(Action handler)
	{
		s_current_user_updated_event -= handler;
		s_current_user_updated_event += handler;
	}

	public static void add_picture_loaded_event(Action<string> handler)
	{
		s_picture_loaded_event -= handler;
		s_picture_loaded_event += handler;
	}

	public static void add_friends_updated_event(Action handler)
	{
		s_friends_updated_event -= handler;
		s_friends_updated_event += handler;
	}

	public static void remove_friends_updated_event(Action handler)
	{
		s_friends_updated_event -= handler;
	}

	private static FacebookFriend friend_from_graph(Hashtable item)
	{
		FacebookFriend friend = new FacebookFriend();
		// A missing key reads as null, which Convert.ToString turns into an empty string.
		friend.id = Convert.ToString(item["id"]);
		friend.name = Convert.ToString(item["name"]);
		// Only a real bool true counts; a missing value or the string "true" gives false.
		friend.installed = item["installed"] is bool && (bool)item["installed"];
		return friend;
	}

	/// <summary>
	/// Graph lists hold their items under "data" as an ArrayList; a missing list, or a result that
	/// is not a hashtable, gives an empty list, and items that are not hashtables are skipped.
	/// </summary>
	private static List<Hashtable> graph_data(object result)
	{
		List<Hashtable> items = new List<Hashtable>();
		Hashtable table = result as Hashtable;
		ArrayList data = table != null ? table["data"] as ArrayList : null;
		if (data != null)
		{
			foreach (object item in data)
			{
				if (item is Hashtable)
					items.Add((Hashtable)item);
			}
		}
		return items;
	}
}
