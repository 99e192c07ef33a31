/*
 * Keeps a local cache of score boards for every known user and syncs it with the server.
 * post_score records scores against the active user and marks the cache dirty. The host calls
 * run_update repeatedly; each time an interval elapses, it posts pending scores or fetches every
 * known user's scores. A successful post removes the accepted score ids from their boards. A
 * successful fetch overwrites the rolling, lifetime and daily values. load_leaderboards and
 * save_leaderboards move the whole cache through a JSON file under persistentDataPath, and save
 * only writes after something has changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenleRia.Net;
using RenleRia.Errors;
using RenleRia.Utility;
using RenleRia.File;
using RenleRia.ApiActions.Internal;

namespace RenleRia.Leaderboards
{
	public sealed class Leaderboards
	{
		private const string LEADERBOARD_KEY = "leaderboard_key";
		private const string USERS_KEY = "users";
		private const string ACTIVE_USER_KEY = "active_user";
		private const string ACTION_GET = "getScore";
		private const string ACTION_POST = "putScore";
		private const string ACTION_KEY = "action";
		private const string TIMESTAMP_KEY = "timestamp";
		private const string USER_ID_KEY = "fb_id";
		private const string USER_TYPE_KEY = "user_type";
		private const string GAME_PATH = "/game";
		private const string SCORES_KEY = "scores";
		private const string SCORE_KEY = "score";
		private const string SCORE_DATA_KEY = "score_data";
		private const string SCORE_ROLLING_KEY = "rolling";
		private const string SCORE_LIFETIME_KEY = "lifetime";
		private const string SCORE_DAILY_KEY = "daily";
		private const string SUCCESS_KEY = "success";
		private const string BOARD_TYPE_KEY = "type";
		private const string DEFAULT_USER_TYPE = "fb";
		private const string SCORE_ID_KEY = "score_id";
		private const string SCORE_TYPE_KEY = "score_type";
		// ServerSetting keys
		private const string POST_SCORE_INTERVAL = "Leader.PostScoreInterval";
		private const string UPDATE_BOARD_INTERVAL = "Leader.BoardUpdateInterval";
		// success keys
		private const string SUCCESS_TRUE = "1";
		private const string SUCCESS_FALSE = "0";
		private const string SUCCESS_TRUE_BUT_REMOVE = "-1";
		// notifications
		public const string SCORES_UPDATED = "Leader.ScoresUpdate";
		
		
		
		private enum ScoreTypes
		{
			All,
			Rolling,
			Lifetime,
			Daily,
		}
		
		// singleton stuff
		private static Leaderboards s_instance = null;
		private static object s_instance_lock = new object();
		/// <summary>
		/// s_instance is tested once before the lock and again inside it. Concurrent first calls
		/// therefore create just one instance, and later calls never take the lock.
		/// </summary>
		public static Leaderboards Instance
		{
			get
			{
				if (s_instance == null)
				{
					lock(s_instance_lock)
					{
						if (s_instance == null)
						{
							s_instance = new Leaderboards();
						}
					}
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Both timestamps start at construction time, so run_update's first post and first fetch
		/// each wait one full interval.
		/// </summary>
		public Leaderboards ()
		{
			m_last_posted = DateTimeUtils.get_epoch_utc_timestamp_double();
			m_last_fetched = DateTimeUtils.get_epoch_utc_timestamp_double();
		}
		#region internal member variables
		private Internal.User m_active_user;				// the current loggedin user
		/// <summary>
		/// send_post_scores sets this before the request. Every exit of its success and failure
		/// listeners clears it, which lets run_update post again.
		/// </summary>
		private bool m_running_post;						// so we don't run multiple at a time
		// variables for timer based operations
		private double m_last_posted;
		private double m_last_fetched;
		// so we don't have to save file that isn't changed
		private bool m_dirty; 								// was file modified
		private string m_leaderboard_file = "renleria_leaderboards.json";
		private Dictionary<string,Internal.User> m_users_list = new Dictionary<string,Internal.User>();
		/// <summary>
		/// These are the default intervals in seconds. load_server_settings and settings_changed
		/// replace them with server values that parse as integers.
		/// </summary>
		private int m_posting_interval_sec = 60;
		private int m_getting_interval_sec = 90;
		#endregion
		
		// accessors
		public string ActiveUserId
		{
			get
			{
				return (m_active_user == null) ? string.Empty : m_active_user.UserId;
			}
		}
		public string ActiveUserType 
		{
			get 
			{
				return (m_active_user == null) ? DEFAULT_USER_TYPE : m_active_user.UserType; 
			}
		}
		public string LeaderboardFile
		{
			get { return m_leaderboard_file; }	
			// A null or empty name is ignored. Set the name before calling load_leaderboards or
			// save_leaderboards, since both build the path from it.
			set 
			{
				if (string.IsNullOrEmpty(value)) return;
				m_leaderboard_file = value;
			}
		}
		
		#region internal functions
		/// <summary>
		/// Needs Manager.Instance.ServerSettings. A setting that is missing or not an integer keeps
		/// its default. The two observers route later changes of either key to settings_changed.
		/// </summary>
		public void load_server_settings()
		{
			ServerSettings ss = Manager.Instance.ServerSettings;
			object obj = ss.get_setting(POST_SCORE_INTERVAL);
			int tmp_int = 0;
			if (obj != null && int.TryParse(obj.ToString(), out tmp_int))
			{
				m_posting_interval_sec = tmp_int;
			}
			obj = ss.get_setting(UPDATE_BOARD_INTERVAL);
			if (obj != null && int.TryParse(obj.ToString(), out tmp_int))
			{
				m_getting_interval_sec = tmp_int;
			}
			KVOCentral.add_observer(ss, POST_SCORE_INTERVAL, KVOCentral.NotificationTypes.DidChange, settings_changed);
			KVOCentral.add_observer(ss, UPDATE_BOARD_INTERVAL, KVOCentral.NotificationTypes.DidChange, settings_changed);
		}
		private void settings_changed(string key, object value)
		{
			GCLogging.log_trace("Entered settings_changed with key:"+key+" and object:"+value);
			int tmp_int = 0;
			// The return only happens for a non-null value that fails to parse. A null value skips
			// parsing, so tmp_int stays 0 and the matching interval becomes 0.
			if (value != null && int.TryParse(value.ToString(), out tmp_int) == false)
				return;	// it is not a valid int
			if (key == POST_SCORE_INTERVAL)
			{
				m_posting_interval_sec = tmp_int;
			}
			else 
			if (key == UPDATE_BOARD_INTERVAL)
			{
				m_getting_interval_sec = tmp_int;
			}
		}
		/// <summary>
		/// This scans the dictionary for the same "id:type" key that set_active_user and the fetch
		/// handler use to insert entries. It returns null when no entry matches.
		/// </summary>
		private Internal.User find_user(string user_id, string user_type)
		{
			string key = user_id + ":" + user_type;
			Internal.User u = null;
			foreach(KeyValuePair<string,Internal.User> kvp in m_users_list)
			{
				if (kvp.Key.ToString() == key)
				{
					u = kvp.Value;
					break;
				}
			}
			return u;
		}
		#endregion
		
		// management
		// for setting the active user
		public void set_active_user(string user_id, string user_type = DEFAULT_USER_TYPE)
		{
			// The active user is reused when already known. Otherwise a new user is created with
			// no boards and registered under "id:type", so a later fetch or save includes it.
			m_active_user = find_user(user_id, user_type);
			if (m_active_user == null)
			{
				string user_key = user_id + ":" + user_type;
				m_active_user = new Internal.User();
				m_active_user.UserId = user_id;
				m_active_user.UserType = user_type;
				m_users_list.Add(user_key, m_active_user);
			}
		}
		// in the event the user is logged but then chooses to play as guest
		public void clear_active_user()
		{
			// Afterwards ActiveUserId returns an empty string, ActiveUserType returns "fb", and
			// post_score refuses scores. Users already in the list stay cached.
			m_active_user = null;
		}
		
		private int num_users_to_put()
		{
			int num = 0;
			foreach(KeyValuePair<string,Internal.User> kvp in m_users_list)
			{
				if (kvp.Value.HasScoreToPost)
					++num;
			}
			return num;
		}
		private int fill_user_list_for_post(Internal.User[] users)
		{
			int i = 0;
			int users_len = users.Length;
			foreach(KeyValuePair<string,Internal.User> kvp in m_users_list)
			{
				if (kvp.Value.HasScoreToPost == false)
					continue;
				users[i++] = kvp.Value;
				if (users_len == i)
					return i;
			}
			return i;
		}
		public void run_update()
		{
			// Worked example with interval 60 and m_last_posted 1000.0: at 1060.5 the post runs,
			// but at exactly 1060.0 it does not, because the test is a strict less-than.
			double curr_time = DateTimeUtils.get_epoch_utc_timestamp_double();
			// first check if time to update posting
			if (m_posting_interval_sec + m_last_posted < curr_time && m_running_post == false )
			{
				m_last_posted = DateTimeUtils.get_epoch_utc_timestamp_double();
				send_post_scores();
			}
			// The fetch is skipped while no user is known. When it runs it asks for every cached
			// user with no callback, so the result arrives as a SCORES_UPDATED broadcast.
			if (m_getting_interval_sec + m_last_fetched < curr_time  && m_users_list.Count != 0)
			{
				m_last_fetched = DateTimeUtils.get_epoch_utc_timestamp_double();
				// get the scores of all known users
				UserScore[] users = new UserScore[m_users_list.Count];
				int i = 0;
				foreach(KeyValuePair<string,Internal.User> kvp in m_users_list)
				{
					users[i].user_id = kvp.Value.UserId;
					users[i].user_type = kvp.Value.UserType;
					++i;
				}
				send_get_scores(users, 0,null); // 0 means everything
			}
		}
		/// <summary>
		/// Returns false without recording anything if no user is active. Board type 0 is rejected
		/// because run_update sends 0 as the fetch board type. The score is only stored locally;
		/// the next timed post sends it.
		/// </summary>
		public bool post_score(int score, int board_type)
		{
			if (m_active_user == null)
			{
				GCLogging.log_error("post_score called with no active user");
				return false;
			}
			if (board_type == 0)
			{
				GCLogging.log_error("post_score called with 0 for board_type");
				return false;
			}
			Internal.Board b = m_active_user.get_board(board_type);
			b.add_score(score);
			m_dirty = true; 
			return true;
		}
		/// <summary>
		/// Null or empty users triggers an immediate NullOrEmptyParameter callback. With skip_cache
		/// true, the server is always queried.
		/// </summary>
		public void get_score(System.Action<UserScore[], GCErrorCodes> callback, int board_type, UserScore[] users, bool skip_cache = false)
		{
			if (users == null || users.Length == 0)
			{
				callback(users, GCErrorCodes.NullOrEmptyParameter);
				return;
			}
			bool change_needed = false;
			if (skip_cache == false)
			{
				for(int i = 0; i < users.Length; ++i)
				{
					// get_board creates an empty board for board_type on known users if none
					// exists. A single unknown user gets -1 and forces the whole array to the
					// server.
					Internal.User u = find_user(users[i].user_id, users[i].user_type);
					if (u != null)
					{
						Internal.Board b = u.get_board(board_type);
						users[i].score = b.ScoreAggregate;
					}
					else
					{
						users[i].score = -1;
						change_needed = true;
					}
				}
				if (change_needed == false)
				{
					// This cached reply fills only score; lifetime_score and daily_scores are left
					// as the caller supplied them.
					callback(users, GCErrorCodes.NoErr);
					return;
				}
			}
			// send a query to the server
			send_get_scores(users, board_type, callback);
		}
		
		// file operations
		public void load_leaderboards()
		{
			// Entries are added to the existing user list without clearing it.
			GCLogging.log_trace("Entered load_leaderboards");
			GCJsonFile json_file = new GCJsonFile();
			// When the file cannot be loaded, m_dirty is set so the next save_leaderboards writes
			// a fresh file instead of returning early.
			if (json_file.load_file(Application.persistentDataPath + Manager.system_dir_seperator() + m_leaderboard_file, true, Manager.Instance.EKey) == false)
			{
				m_dirty = true; 	// make sure to write out the leaderboards
				return;
			}
			GCLogging.log_trace("Loaded file restoring data");
			// The file's layout is { leaderboard_key: { active_user: "id:type", users: {
			// "id:type": user data } } }, the same shape save_leaderboards writes.
			Hashtable storage_obj = json_file.get_setting(LEADERBOARD_KEY, null) as Hashtable;
			if (storage_obj == null)
			{
				return;
			}
			// load the user boards
			if (storage_obj.ContainsKey(USERS_KEY))
			{
				Hashtable users = storage_obj[USERS_KEY] as Hashtable;
				if (users != null)
				{
					// load the user hashes
					foreach(DictionaryEntry kvp in users)
					{
						Internal.User u = new Internal.User();
						u.load_user(kvp.Key.ToString(), kvp.Value as Hashtable);
						// The user is registered under the key its own setter parsed. A stored key
						// without exactly one colon therefore leaves the id empty and the type
						// "0".
						m_users_list.Add(u.UserHashKey, u);
					}
				}
			}
			// set the active user if you find one
			if (storage_obj.ContainsKey(ACTIVE_USER_KEY))
			{
				string active_user_str = storage_obj[ACTIVE_USER_KEY] as string;
				if (active_user_str == null)
					return; // should never hit, but can't hurt to check
				// The saved active user is restored only if a user with that key was loaded from
				// the same file.
				if (m_users_list.ContainsKey(active_user_str))
				{
					m_active_user = m_users_list[active_user_str];
				}
			}
		}
		/// <summary>
		/// Returns true without touching the file when nothing has changed.
		/// </summary>
		public bool save_leaderboards()
		{
			GCLogging.log_trace("Entered save_leaderboards");
			// make sure we need to save
			if (m_dirty == false)
				return true;
			// build the hashtable structure for the setting
			// first get the active user
			Hashtable storage_obj = new Hashtable();
			if (m_active_user != null)
			{
				// This is stored in the same "id:type" form as the user keys, so load_leaderboards
				// can match it against m_users_list.
				storage_obj.Add(ACTIVE_USER_KEY, m_active_user.UserId + ":" + m_active_user.UserType);
			}
			// now get all of the users
			Hashtable users = new Hashtable();
			foreach(KeyValuePair<string,Internal.User> kvp in m_users_list)
			{
				kvp.Value.save_user(users);
			}
			if (users.Count != 0)
			{
				// the key is the user id
				storage_obj.Add(USERS_KEY, users);
			}
			// now build the json file
			GCJsonFile json_file = new GCJsonFile();
			json_file.set_setting(LEADERBOARD_KEY, storage_obj);
			// On failure m_dirty stays true, so a later call tries the write again.
			if (json_file.save_file_as((Application.persistentDataPath + Manager.system_dir_seperator() + m_leaderboard_file), true, Manager.Instance.EKey, true) == false)
			{
				GCLogging.log_critical("Unable to save the leaderboards.");
				return false;
			}
			m_dirty = false;
			return true;
		}
		
		// server operations
		private void send_get_scores(UserScore[] users, int in_board_type, System.Action<UserScore[],GCErrorCodes> callback)
		{
			// The request is sent through a LeaderAction. The success listener validates the reply
			// and merges each user's scores into the cache, then either reports back through
			// callback or, when callback is null, broadcasts SCORES_UPDATED.
			GCLogging.log_trace("Entered send_get_scores");
			Internal.LeaderAction action = new Internal.LeaderAction();
			action.Action = Internal.LeaderAction.ScoreAction.GetScore;
			action.UsersScore = users;
			action.BoardType = in_board_type;
			action.add_success_listener(delegate(GCBaseAction obj, object data){
				GCLogging.log_trace("Entered send_get_scores_callback");
				// The timer resets on every successful response, even one that later fails
				// validation.
				m_last_fetched = DateTimeUtils.get_epoch_utc_timestamp_double();
				// verify the data object as a hashtable
				Hashtable dict = data as Hashtable;
				if (dict == null)
				{
					GCLogging.log_error("score not a hashtable for getScore");
					if (callback != null)
						callback(users, GCErrorCodes.ObjectNotHashtable);
					return;
				}
				// verify the scores key exists
				if (dict.ContainsKey(SCORES_KEY) == false)
				{
					GCLogging.log_error("scores key missing for getScore");
					if (callback != null)
						callback(users, GCErrorCodes.MalformedJSON);
					return;
				}
				// verify the board_type
				if (dict.ContainsKey(BOARD_TYPE_KEY) == false)
				{
					GCLogging.log_error("board_type key missing for getScore");
					if (callback != null) 
						callback(users, GCErrorCodes.MalformedJSON);
					return;
				}
				int recieved_board_type = 0;
				try {
					// received board type picks which board fills the callback results when the
					// request asked for board 0.
					recieved_board_type = Int32.Parse(dict[BOARD_TYPE_KEY].ToString());
				}catch(Exception)
				{ // swallow it
					GCLogging.log_debug("Parsing board_type failed"); 
					return;
				}
				// build the scores into the UserScore list
				ArrayList scores = dict[SCORES_KEY] as ArrayList;
				if (scores == null)
				{
					GCLogging.log_error("scores was not a ArrayList");
					if (callback != null)
						callback(users, GCErrorCodes.MalformedJSON);
					return;
				}
				// An entry is skipped unless it is a Hashtable holding fb_id, user_type, an
				// ArrayList score_data and a success value. The other entries are still processed.
				for (int index = 0; index < scores.Count; ++index)
				{
					Hashtable user_score_hash = scores[index] as Hashtable;
					if (user_score_hash == null)
					{
						GCLogging.log_debug("user score was not a hashtable");
						continue;
					}
					// verify the required keys that we need exist
					if (user_score_hash.ContainsKey(USER_ID_KEY) == false 
					   || user_score_hash.ContainsKey(USER_TYPE_KEY) == false 
					   || user_score_hash.ContainsKey(SCORE_DATA_KEY) == false)
					{
						GCLogging.log_debug("Missing a key from the score data.");
						continue;
					}
					ArrayList score_data = user_score_hash[SCORE_DATA_KEY] as ArrayList;
					if (score_data == null)
					{
						GCLogging.log_debug("score_data was not a hashtable");
						continue;
					}
					string user_id = user_score_hash[USER_ID_KEY] as string;
					string user_type = user_score_hash[USER_TYPE_KEY] as string;
					
					// determine success
					if (user_score_hash.ContainsKey(SUCCESS_KEY) == false)
					{
						GCLogging.log_debug("Missing success key for user:"+user_id+" type:"+user_type);
						continue;
					}
					// log the success value
					GCLogging.log_trace("User id:"+user_id+" has success of:"+user_score_hash[SUCCESS_KEY].ToString());
					string success = user_score_hash[SUCCESS_KEY].ToString().ToLower();
					// The comparison is case-insensitive, so "False", "false" and "0" all skip the
					// user. Any other value is treated as success.
					if (success == "false" || success == "0")
					{
						GCLogging.log_debug("Success is false for user:"+user_id+" type:"+user_type);
						continue;
					}
					// get the user
					Internal.User u = find_user(user_id, user_type);
					// Users the server reports who are not cached yet are added. Later cache
					// lookups and timed fetches then include them.
					if (u == null)
					{
						u = new Internal.User();
						u.UserId = user_id;
						u.UserType = user_type;
						m_users_list.Add(user_id + ":" + user_type, u);
					}
					
					// iterate over the scores
					foreach(Hashtable score_entry in score_data)
					{
						if (score_entry.ContainsKey(SCORE_TYPE_KEY) == false)
						{
							GCLogging.log_debug("Missing score_type key for user:"+user_id+" type:"+user_type);
							continue;
						}
						int bt = 0;
						// score_type must arrive as a string. A numeric JSON value casts to null,
						// fails TryParse and is skipped.
						if (int.TryParse(score_entry[SCORE_TYPE_KEY] as string, out bt) == false)
						{
							GCLogging.log_debug("Unable to parse score_type:"+score_entry[SCORE_TYPE_KEY]+" to int for user:"+user_id+" type:"+user_type);
							continue;
						}
						try 
						{
							// get_board creates the board when it is missing. Rolling, lifetime
							// and daily are each applied only if their key is present.
							Internal.Board b = u.get_board(bt);
							if (score_entry.ContainsKey(SCORE_ROLLING_KEY))
							{
								GCLogging.log_debug("Parsing rolling");
								b.set_aggregate_score(Int32.Parse(score_entry[SCORE_ROLLING_KEY].ToString()), true); // from server
							}
							if (score_entry.ContainsKey(SCORE_LIFETIME_KEY))
							{
								GCLogging.log_debug("Parsing lifetime");
								b.set_lifetime_score(Int64.Parse(score_entry[SCORE_LIFETIME_KEY].ToString()), true);
							}
							if (score_entry.ContainsKey(SCORE_DAILY_KEY))
							{
								GCLogging.log_debug("Parsing daily");
								// The board's existing daily list is cleared and then refilled
								// with the values from the server.
								List<int> day_list = b.DailyScores;
								ArrayList daily_scores = score_entry[SCORE_DAILY_KEY] as ArrayList;
								if (daily_scores == null)
								{
									GCLogging.log_debug("daily_scores was null"); 
									continue;
								}
								day_list.Clear();
								// The server list replaces the local one in order. For example
								// ["5", "", "7"] becomes [5, 0, 7], because empty or non-string
								// entries count as 0.
								for(int dayindex = 0; dayindex < daily_scores.Count; ++dayindex)
								{
									string day_score = daily_scores[dayindex] as string;
									if (string.IsNullOrEmpty(day_score))
									{
										day_list.Add(0);
									}
									else
									{
										GCLogging.log_debug("score:"+day_score.ToString());
										day_list.Add(Int32.Parse(day_score));
									}
								}
							}
						}catch(Exception e)
						{
							// A parse error abandons the rest of this score entry. Values already
							// set, including daily values added before the failure, remain in
							// place.
							GCLogging.log_debug(e.ToString());
							GCLogging.log_debug("Number parsing failed for send_get_scores "); 
						}
					}// iterating over scores
				}// for loop
				// no callback means we came from a schedule timer, fire the notificaiton
				if (callback == null)
				{
					// This is the timer path from run_update. The users array is broadcast as
					// passed in, without the fetched values copied into it.
					m_dirty = true; 	// make sure to save.
					KVOCentral.broadcast_message(this, SCORES_UPDATED, users);
				}
				else
				{
					// Results come from the cache after merging. A requested user still unknown
					// gets -1 scores and null daily_scores.
					for(int i = 0 ; i < users.Length; ++i)
					{
						Internal.User u = find_user(users[i].user_id, users[i].user_type);
						if (u == null)
						{
							GCLogging.log_debug("user is null setting UserScore to -1");
							users[i].score = -1;
							users[i].lifetime_score = -1;
							users[i].daily_scores = null;
						}
						else
						{
							Internal.Board b = u.get_board(recieved_board_type);
							users[i].score = b.ScoreAggregate;
							users[i].lifetime_score = b.LifetimeScore;
							List<int> daily_scores = b.DailyScores;
							// The daily values are copied into a new array, so the caller does not
							// share the board's list.
							users[i].daily_scores = new int[daily_scores.Count];
							for(int di = 0; di < daily_scores.Count; ++di)
								users[i].daily_scores[di] = daily_scores[di];
						}
					}
					m_dirty = true;	// ideally we don't always reset this but server doesn't send timestamps yet
					callback(users, GCErrorCodes.NoErr);
				}
			});
			// A failure with a GCErrorCodes value passes that value to the callback. Any other
			// failure data becomes ObjectNotErrorCode. When callback is null, nothing is reported.
			action.add_failure_listener(delegate(GCBaseAction obj, object data) {
				if (data is GCErrorCodes == false)
				{
					GCLogging.log_debug("data object not a GCErrorCode");
					if (callback != null)
						callback(users, GCErrorCodes.ObjectNotErrorCode);
					return;
				}
				if (callback != null)
					callback(users, (GCErrorCodes)data);
			});
			action.run_action();
		}
		
		/// <summary>
		/// Sends every user with pending scores in one request. Scores the server accepts are then
		/// removed from the local boards, and the next fetch refreshes their totals.
		/// </summary>
		private void send_post_scores()
		{
			Internal.LeaderAction action = new Internal.LeaderAction();
			action.Action = Internal.LeaderAction.ScoreAction.PutScore;
			// This returns before m_running_post is set, so an empty post leaves nothing to clear.
			int num_to_send = num_users_to_put();
			if (num_to_send == 0)
			{
				return;
			}
			GCLogging.log_trace("send_post_scores, we have scores to post");
			Internal.User[] users = new Internal.User[num_to_send];
			// fill user array
			int i = 0;
			// The dictionary does not change between the count and this loop, so the array is
			// exactly filled.
			foreach(KeyValuePair<string,Internal.User> kvp in m_users_list)
			{
				if (kvp.Value.HasScoreToPost == false) continue;
				users[i] = kvp.Value;
				++i;
			}
			action.Users = users;
			m_last_posted = DateTimeUtils.get_epoch_utc_timestamp_double();
			// run_update checks this flag, so no second post starts until one of the listeners
			// clears it.
			m_running_post = true;
			action.add_success_listener(delegate(GCBaseAction obj, object data) {
				m_last_posted = DateTimeUtils.get_epoch_utc_timestamp_double();
				// verify the data object as a hashtable
				Hashtable dict = data as Hashtable;
				if (dict == null)
				{
					GCLogging.log_error("score not a hashtable for putScore");
					m_running_post = false;
					return;
				}
				// verify the scores key exists
				if (dict.ContainsKey(SCORES_KEY) == false)
				{
					GCLogging.log_error("scores key missing for putScore");
					m_running_post = false;
					return;
				}
				// build the scores into the UserScore list
				ArrayList scores = dict[SCORES_KEY] as ArrayList;
				if (scores == null)
				{
					GCLogging.log_error("scores was not a hashtable for putScore");
					m_running_post = false;
					return;
				}
				// An entry needs fb_id, user_type, score_id, type and success. Incomplete entries,
				// entries that fail to parse, and entries for users no longer cached are skipped
				// one by one.
				for (int index = 0; index < scores.Count; ++index)
				{
					Hashtable put_user_score = scores[index] as Hashtable;
					if (put_user_score == null)
					{
						GCLogging.log_debug("user score not a hashtable for putScore");
						continue;
					}
					// verify the required keys that we need exist
					if (put_user_score.ContainsKey(USER_ID_KEY) == false 
					    || put_user_score.ContainsKey(USER_TYPE_KEY) == false
					    || put_user_score.ContainsKey(SCORE_ID_KEY) == false
					    || put_user_score.ContainsKey(BOARD_TYPE_KEY) == false
					    || put_user_score.ContainsKey(SUCCESS_KEY) == false)
					{
						GCLogging.log_debug("missing a key in scores array for putScore");
						continue;
					}
					// we get back a list of remove scores, we need to value on success
					// we sometimes get -1 back because it is already added, we need to remove that one as well
					string success = put_user_score[SUCCESS_KEY] as string;
					// Only "0" keeps the score pending. "1" (accepted) and "-1" (already on the
					// server) both go on to remove it.
					if (success == SUCCESS_FALSE)
						continue;
					string user_id = put_user_score[USER_ID_KEY] as string;
					string user_type = put_user_score[USER_TYPE_KEY] as string;
					int score_id = 0;
					int board_type = 0;
					try{
						score_id = Int32.Parse(put_user_score[SCORE_ID_KEY].ToString());
						board_type = Int32.Parse(put_user_score[BOARD_TYPE_KEY].ToString());
					}catch(Exception)
					{
						GCLogging.log_debug("number parseing failed for send_post_scores");
						continue;
					}
					// get the user for this entry
					Internal.User u = find_user(user_id, user_type);
					if (u == null)
					{
						GCLogging.log_debug("No user with id of:"+user_id+" and type:"+user_type);
						continue;
					}
					// remove the score that is timed the same. GetScore will update it. 
					Internal.Board b = u.get_board(board_type);
					// After removal the board may no longer report a pending score, so the next
					// run_update leaves this user out of the post.
					b.remove_score(score_id);
				}
				// These are set only after the full list is processed, and m_dirty makes the next
				// save write the reduced pending scores.
				m_running_post = false;
				m_dirty = true; // so we save
			});
			action.add_failure_listener(delegate(GCBaseAction obj, object data){
				// The failure clears only the flag. The pending scores stay on their boards and
				// are resent after the next posting interval.
				m_running_post = false;
			});
			action.run_action();
		}
		
	}// end leaderboards
}
