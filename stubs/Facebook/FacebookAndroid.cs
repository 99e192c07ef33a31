// Stand-in for the Facebook Android plug-in (a sign-in service, not rebuilt): signs in the user of the JSON file GAME_FACEBOOK_FILE names, lists its friends and pending requests, prints the dialogs (requests, shares) it is asked to show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// File format: {"user":{"id","name"}, "friends":[{"id","name","installed"}],
//               "requests":[{"id","from":{"id","name"} or "<friend id>","data":"<text>" or {...},"message","created_time"}]}
// The session and the ids of deleted requests are kept in facebook_session.json under Application.persistentDataPath.
public static class FacebookAndroid
{
	private const string SESSION_FILE = "facebook_session.json";
	private const string SUCCESS_URL = "fbconnect://success";

	private static Hashtable s_data = null;
	private static string s_data_path = null;
	private static int s_last_dialog_id = 0;

	private static string session_path()
	{
		return Path.Combine(Application.persistentDataPath, SESSION_FILE);
	}

	private static Hashtable load_session()
	{
		string path = session_path();
		Hashtable session = File.Exists(path) ? MiniJSON.jsonDecode(File.ReadAllText(path)) as Hashtable : null;
		if (session == null)
			session = new Hashtable();
		if (!(session["deleted"] is ArrayList))
			session["deleted"] = new ArrayList();
		return session;
	}

	private static void save_session(Hashtable session)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(session_path(), MiniJSON.jsonEncode(session));
	}

	// The data file, read again when the setting names another file; null with an error when there is none.
	private static Hashtable data(out string error)
	{
		error = null;
		string path = Environment.GetEnvironmentVariable("GAME_FACEBOOK_FILE");
		if (string.IsNullOrEmpty(path))
		{
			error = "no Facebook account here (GAME_FACEBOOK_FILE is not set)";
			return null;
		}
		if (s_data != null && s_data_path == path)
			return s_data;
		if (!File.Exists(path))
		{
			error = "Facebook file not found: " + path;
			return null;
		}
		Hashtable loaded = MiniJSON.jsonDecode(File.ReadAllText(path)) as Hashtable;
		if (loaded == null || !(loaded["user"] is Hashtable) || string.IsNullOrEmpty(Convert.ToString(((Hashtable)loaded["user"])["id"])))
		{
			error = "Facebook file has no user id: " + path;
			return null;
		}
		s_data = loaded;
		s_data_path = path;
		return s_data;
	}

	private static bool offline()
	{
		return Application.internetReachability == NetworkReachability.NotReachable;
	}

	// Why the signed-in calls fail now, or null.
	private static string session_error()
	{
		if (!isSessionValid())
			return "not signed in";
		return offline() ? "offline" : null;
	}

	public static bool isSessionValid()
	{
		string error;
		return data(out error) != null && Convert.ToBoolean(load_session()["session"]);
	}

	/// completionHandler gets null when signed in, else the error.
	public static void login(Action<string> completionHandler)
	{
		string error;
		Hashtable account = data(out error);
		if (account != null && offline())
			error = "offline";
		if (error != null)
		{
			Debug.Log("Facebook.login: failed: " + error);
			PluginCallbacks.later(() => completionHandler(error));
			return;
		}
		Hashtable session = load_session();
		session["session"] = true;
		save_session(session);
		Hashtable user = (Hashtable)account["user"];
		Debug.Log("Facebook.login: signed in as " + user["name"] + " (" + user["id"] + ")");
		PluginCallbacks.later(() => completionHandler(null));
	}

	public static void logout()
	{
		Hashtable session = load_session();
		session["session"] = false;
		save_session(session);
		Debug.Log("Facebook.logout");
	}

	/// Answers "me", "me/friends", "me/apprequests" (GET) and "<request id>" (DELETE) like the Graph API: completionHandler(error, result).
	public static void graphRequest(string graphPath, string httpMethod, Action<string, object> completionHandler)
	{
		string error;
		Hashtable account = data(out error);
		if (error == null)
			error = session_error();
		object result = null;
		if (error == null)
		{
			if (httpMethod == "DELETE")
			{
				Hashtable session = load_session();
				((ArrayList)session["deleted"]).Add(graphPath);
				save_session(session);
				result = true;
			}
			else if (graphPath == "me")
				result = account["user"];
			else if (graphPath == "me/friends")
				result = graph_list(account["friends"] as ArrayList);
			else if (graphPath == "me/apprequests")
				result = graph_list(pending_requests(account));
			else
				error = "unknown graph path " + graphPath;
		}
		Debug.Log("Facebook.graphRequest(" + httpMethod + " " + graphPath + "): " + (error ?? describe(result)));
		PluginCallbacks.later(() => completionHandler(error, result));
	}

	/// A blank picture of the user: the picture service is not rebuilt.
	public static void fetchProfileImage(string userId, Action<Texture2D> completionHandler)
	{
		Texture2D picture = offline() ? null : new Texture2D(50, 50);
		if (picture != null)
			picture.name = "picture of " + userId;
		PluginCallbacks.later(() => completionHandler(picture));
	}

	/// Prints the dialog and its parameters, then answers through FacebookManager as if the user sent it.
	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		string line = "Facebook.showDialog(" + dialogType + ", " + PluginCallbacks.describe(parameters) + ")";
		string error = session_error();
		if (error != null)
		{
			Debug.Log(line + ": failed: " + error);
			PluginCallbacks.later(() => FacebookManager.raise_dialog_failed(error));
			return;
		}
		int dialog_id = ++s_last_dialog_id;
		string url = SUCCESS_URL + (dialogType == "apprequests" ? "?request=" + dialog_id : "?post_id=" + dialog_id);
		if (dialogType == "apprequests" && parameters.ContainsKey("to"))
		{
			string[] to = parameters["to"].Split(',');
			for (int i = 0; i < to.Length; ++i)
				url += "&to%5B" + i + "%5D=" + to[i];
		}
		Debug.Log(line + ": sent");
		PluginCallbacks.later(() => FacebookManager.raise_dialog_completed_with_url(url));
	}

	// The file's requests not deleted yet, in the Graph API's shape ("from" a {"id","name"} object, "data" a string).
	private static ArrayList pending_requests(Hashtable account)
	{
		ArrayList deleted = (ArrayList)load_session()["deleted"];
		ArrayList result = new ArrayList();
		ArrayList requests = account["requests"] as ArrayList;
		if (requests == null)
			return result;
		foreach (object item in requests)
		{
			Hashtable request = item as Hashtable;
			if (request == null || deleted.Contains(Convert.ToString(request["id"])))
				continue;
			Hashtable copy = (Hashtable)request.Clone();
			copy["id"] = Convert.ToString(copy["id"]);
			if (copy["from"] is string)
				copy["from"] = friend_entry(account, (string)copy["from"]);
			if (copy["data"] != null && !(copy["data"] is string))
				copy["data"] = MiniJSON.jsonEncode(copy["data"]);
			result.Add(copy);
		}
		return result;
	}

	private static Hashtable friend_entry(Hashtable account, string id)
	{
		Hashtable entry = new Hashtable();
		entry["id"] = id;
		entry["name"] = string.Empty;
		ArrayList friends = account["friends"] as ArrayList;
		if (friends != null)
		{
			foreach (object item in friends)
			{
				Hashtable friend = item as Hashtable;
				if (friend != null && Convert.ToString(friend["id"]) == id)
					entry["name"] = friend["name"];
			}
		}
		return entry;
	}

	private static Hashtable graph_list(ArrayList items)
	{
		Hashtable result = new Hashtable();
		result["data"] = items ?? new ArrayList();
		return result;
	}

	private static string describe(object result)
	{
		Hashtable table = result as Hashtable;
		if (table != null && table["data"] is ArrayList)
			return ((ArrayList)table["data"]).Count + " entries";
		return MiniJSON.jsonEncode(result);
	}
}
