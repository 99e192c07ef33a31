/*
 * Tracks the player's Facebook gift coins, keeping a count per gift type, a per-friend send
 * cooldown and an inbox of received gifts, all stored in PlayerPrefs. One lazily created instance
 * subscribes to GCFacebook and FacebookManager events and loads saved state in its constructor.
 * Sending builds a request with a JSON payload and remembers the pending recipients. It blocks
 * further sends until a dialog callback clears them or ten seconds pass, and only a completed,
 * non-cancelled dialog starts each recipient's one-day cooldown. Incoming gift requests go into a
 * static inbox capped at five entries and five arrivals per reset period, and redeeming moves them
 * into the counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftManager 
{
	/// <summary>
	/// Raised after any count change, and once when the instance is first created so listeners can
	/// read the loaded counts.
	/// </summary>
	public static event Action on_gift_amounts_updated_event = null;
	/// <summary>
	/// Receives the number of recipients of a completed send.
	/// </summary>
	public static event Action<int> on_gifts_sent_event = null;
	/// <summary>
	/// Receives the session's running count of gift requests; see finished_processing_gifts_event.
	/// </summary>
	public static event Action<int> on_gifts_received_event = null;

	public const int GIFT_SEND_INTERVAL_IN_DAYS = 1;
	/// <summary>
	/// Holds the comma-joined list of friend IDs whose cooldown may still apply; each ID's send
	/// time is saved under SENT_USER_ID_TIME_KEY plus the ID.
	/// </summary>
	private const string SENT_USER_IDS_KEY = "GiftManager:SentUserIDs";
	private const string SENT_USER_ID_TIME_KEY = "GiftManager:Sent:";
	/// <summary>
	/// Suffixed with the gift type's integer value, so FriendCoin's count lives under this key plus
	/// "0".
	/// </summary>
	private const string GIFT_AMOUNT_KEY = "GiftManager:GiftType:";

	public const string FACEBOOK_REQUEST_TYPE_GIFT = "GIFT";
	private const int FACEBOOK_REQUEST_GIFT_VERSION = 1;

	private const string GIFT_REQUEST_TITLE = "Send a Gift";
	private const string GIFT_REQUEST_MESSAGE = "Here's a Gift Coin just for you!";
	private const int MAX_GIFT_INBOX_SIZE = 5;
	// A gift carries one Gift Coin, as the game sends it; a request asking for more is not taken.
	private const int MAX_GIFT_AMOUNT = 1;

	/// <summary>
	/// Set only through the debug cheat; when true every cooldown check passes.
	/// </summary>
	private bool m_enable_unlimited_gifting = false;

	/// <summary>
	/// Maps a friend ID to the time a gift was last sent; entries are pruned once their cooldown
	/// has passed.
	/// </summary>
	private Dictionary<string, DateTime> m_gift_sent_records = new Dictionary<string, DateTime>();
	/// <summary>
	/// Indexed by GiftType, so its length is MaxGiftTypes.
	/// </summary>
	private int[] m_gift_amounts = new int[(int)GiftType.MaxGiftTypes];
	private List<string> m_pending_send_user_ids = new List<string>();
	/// <summary>
	/// MinValue means no request is in flight; any other value blocks sending for
	/// REQUEST_TIMEOUT_IN_SECONDS.
	/// </summary>
	private DateTime m_sent_request_timestamp = DateTime.MinValue;
	
	private static GiftManager s_instance = null;

	// Gifts inbox
	public const int GIFTS_INBOX_RESET_INTERVAL_IN_DAYS = 1;
	private const string RECEIVED_GIFTS_RESET_DATE_KEY = "GiftManager:ReceivedGiftsResetDate";
	private const string GIFTS_RECEIVED_IN_INTERVAL_KEY = "GiftManager:GiftsReceivedInInterval";
	
	/// <summary>
	/// Counts gifts added to the inbox since the last reset date and is capped by the same limit as
	/// the inbox size.
	/// </summary>
	private static int s_gifts_received_in_interval = 0;
	/// <summary>
	/// Counts gift requests seen this session, including those dropped because the inbox or
	/// interval cap was full.
	/// </summary>
	private static int s_gifts_received_in_session = 0;
	
	private const string INBOX_GIFT_SIZE_KEY = "GIFT_INBOX_SIZE";
	private const string INBOX_GIFT_DATA_TYPE_KEY = "INBOX_GIFT_TYPE:";
	private const string INBOX_GIFT_DATA_AMOUNT_KEY = "INBOX_GIFT_AMOUNT:";
	private const string INBOX_GIFT_FROM_KEY = "INBOX_GIFT_FROM:";
	
	public class InboxGift
	{
		public string from_user = string.Empty;
		public GiftType gift_type = GiftType.FriendCoin;
		public int gift_amount = 1;
	}
	
	private static List<InboxGift> s_gift_inbox = new List<InboxGift>();

	/// <summary>
	/// Short keys of the JSON payload attached to each gift request; incoming requests are read
	/// with the same keys.
	/// </summary>
	private const string GIFT_REQUEST_REQUEST_TYPE_KEY = "rt";
	private const string GIFT_REQUEST_VERSION_KEY = "gv";
	private const string GIFT_REQUEST_TYPE_KEY = "gt";
	private const string GIFT_REQUEST_AMOUNT_KEY = "ga";

	/// <summary>
	/// Only get_instance calls this, so the subscriptions are made once, and all saved state is
	/// loaded before any caller sees the instance.
	/// </summary>
	private GiftManager()
	{
		GCFacebook.s_request_received_event += process_gift_request_event;
		GCFacebook.s_finished_processing_requests_event += finished_processing_gifts_event;
		FacebookManager.dialogFailedEvent += dialog_failed_event;
		FacebookManager.dialogCompletedWithUrlEvent += dialog_completed_with_url;
		load_gift_sent_data();
		load_gift_amount_data();
		load_gift_received_data();
	}

	public static GiftManager get_instance()
	{
		if (s_instance == null)
		{
			s_instance = new GiftManager();
			if (on_gift_amounts_updated_event != null)
				on_gift_amounts_updated_event();
		}
			
		
		return s_instance;
	}
	
	public int get_gift_count_by_type(GiftType type)
	{
		// Indexes directly by type value, so MaxGiftTypes or any out-of-range cast throws
		// IndexOutOfRangeException.
		return m_gift_amounts[(int)type];
	}
	
	public void record_gift_received(GiftType type, int amount = 1)
	{
		update_gift_amount(type, m_gift_amounts[(int)type] + amount);	
	}
	
	public void consume_gift_by_type(GiftType type, int amount = 1)
	{
		update_gift_amount(type, m_gift_amounts[(int)type] - amount);	
	}
	
	public void update_gift_amount(GiftType type, int new_amount)
	{
		// Clamps at zero: consuming 3 coins when 2 are held stores 0, not -1. Every change is
		// broadcast and then written to PlayerPrefs.
		m_gift_amounts[(int)type] = Mathf.Max(new_amount, 0);
		
		if (on_gift_amounts_updated_event != null)
			on_gift_amounts_updated_event();
		
		save_gift_amount_data();
	}
	
	public bool can_send_user_gift(string user_id)
	{
		if (m_enable_unlimited_gifting)
		{
			return true;
		}
		
		// Leave 5 seconds leeway for now.
		return DateTime.Now.AddSeconds(5) >= get_when_can_send_user_gift(user_id);
	}

	/// <summary>
	/// Returns the last send time plus one day, or now if there is no record. Example: a gift sent
	/// at 10:00 gives 10:00 the next day, and can_send_user_gift already accepts at 09:59:55
	/// because of its leeway.
	/// </summary>
	public DateTime get_when_can_send_user_gift(string user_id)
	{
		if (m_enable_unlimited_gifting)
		{
			return DateTime.Now;
		}
		
		if (m_gift_sent_records.ContainsKey(user_id))
		{
			return m_gift_sent_records[user_id].AddDays(GIFT_SEND_INTERVAL_IN_DAYS);
		}
		
		return DateTime.Now;
	}
	
	public void send_gift_to_facebook_users(List<string> users, GiftType gift_type, int gift_amount)
	{
		// A null list returns silently, before the in-flight check that logs an error.
		if (users == null) { return; }

		if (!can_send_gifts())
		{
			Debug.LogError("Trying to send gifts before timeout");
			return;
		}

		if (users.Count == 0) { return; }
		
		GCFacebook.FacebookRequest request = new GCFacebook.FacebookRequest();
		request.title = GIFT_REQUEST_TITLE;
		request.message = GIFT_REQUEST_MESSAGE;
		// Recipients go out as one comma-separated "to" field, so all of them share one dialog and
		// one payload.
		request.to = string.Join(",", users.ToArray());
		
		Hashtable data = new Hashtable();
		data[GIFT_REQUEST_REQUEST_TYPE_KEY] = FACEBOOK_REQUEST_TYPE_GIFT;
		data[GIFT_REQUEST_VERSION_KEY] = FACEBOOK_REQUEST_GIFT_VERSION;
		// Stored as uint; the receiving side parses through ToString because decoded numbers may
		// come back as another numeric type.
		data[GIFT_REQUEST_TYPE_KEY] = (uint)gift_type;
		data[GIFT_REQUEST_AMOUNT_KEY] = gift_amount;
		
		request.data = data.toJson();

		// Copied so later changes to the caller's list do not alter who gets the cooldown.
		m_pending_send_user_ids = new List<string>(users);
		// Stamped before the call so a second send within ten seconds is refused even if no dialog
		// callback arrives.
		m_sent_request_timestamp = DateTime.Now;
		
		GCFacebook.send_request(request);
	}

	private const int REQUEST_TIMEOUT_IN_SECONDS = 10;
	public bool can_send_gifts()
	{
		System.TimeSpan elapsed_time = DateTime.Now.Subtract(m_sent_request_timestamp);
		// With a MinValue timestamp the elapsed time is huge, so sending is allowed.
		return elapsed_time.TotalSeconds > REQUEST_TIMEOUT_IN_SECONDS;
	}

	public void dialog_failed_event(string error)
	{
		Debug.Log("Dialog Failed");

		m_sent_request_timestamp = DateTime.MinValue;
		m_pending_send_user_ids.Clear();
	}

	/// <summary>
	/// Resets the same in-flight state as dialog_failed_event; the constructor does not subscribe
	/// it.
	/// </summary>
	public void dialog_did_not_complete_event()
	{
		Debug.Log("Dialog did not complete");
		
		m_sent_request_timestamp = DateTime.MinValue;
		m_pending_send_user_ids.Clear();
	}

	public void dialog_completed_with_url(string data)
	{
		Debug.Log("Dialog completed with url: " + data);

		// A cancel URL means the user backed out, so no cooldown is recorded and no sent event
		// fires; either way the pending state is cleared below.
		if (!GCFacebook.is_dialog_response_equal_to_cancel_url(data))
		{
			record_gift_sent_to_users(m_pending_send_user_ids);

			if (on_gifts_sent_event != null)
				on_gifts_sent_event(m_pending_send_user_ids.Count);
		}
		
		m_sent_request_timestamp = DateTime.MinValue;
		m_pending_send_user_ids.Clear();
	}

	/// <summary>
	/// Null requests, empty data, undecodable JSON and non-gift types return without being counted;
	/// any gift request past those checks counts toward the session total, even when the inbox is
	/// full.
	/// </summary>
	public void process_gift_request_event(FacebookReceivedRequest request)
	{	
		if (request == null)
		{
			return;
		}
		
		if (string.IsNullOrEmpty(request.message_data))
		{
			return;
		}
		
		// Turn the request data into a hashtable.
		Hashtable request_data = (Hashtable)MiniJSON.jsonDecode(request.message_data);
		if (!MiniJSON.lastDecodeSuccessful())
		{
			return;
		}
		
		// Check the request data type to determine if we even care.
		if (!request_data.ContainsKey(GIFT_REQUEST_REQUEST_TYPE_KEY))
		{
			return;
		}
		
		if (request_data[GIFT_REQUEST_REQUEST_TYPE_KEY].ToString() != FACEBOOK_REQUEST_TYPE_GIFT)
		{
			return;
		}

		// Add to Inbox
		// Check inbox size and interval limit - do not record if inbox is full or max amount of gifts allowed to be received has been reached
		if (request_data.ContainsKey(GIFT_REQUEST_TYPE_KEY) && request_data.ContainsKey(GIFT_REQUEST_AMOUNT_KEY) && s_gift_inbox.Count < MAX_GIFT_INBOX_SIZE && s_gifts_received_in_interval < MAX_GIFT_INBOX_SIZE)
		{
			// Record gifts in inbox only
			InboxGift new_gift = new InboxGift();
			
			// Doing weird parsing because hashtable is weird with bytes and ints.
			uint gift_type = 0;
			// Type values at or past MaxGiftTypes return early, so such a gift is neither stored
			// nor counted for the session.
			if (!uint.TryParse(request_data[GIFT_REQUEST_TYPE_KEY].ToString(), out gift_type) || gift_type >= (uint)GiftType.MaxGiftTypes)
			{
				return;
			}
			new_gift.gift_type = (GiftType) gift_type;
			
			int gift_amount = 0;
			// Amounts outside 1..MAX_GIFT_AMOUNT are rejected the same way; a payload with "ga":2
			// adds nothing.
			if (!int.TryParse(request_data[GIFT_REQUEST_AMOUNT_KEY].ToString(), out gift_amount) || gift_amount <= 0 || gift_amount > MAX_GIFT_AMOUNT)
			{
				return;
			}
			new_gift.gift_amount = gift_amount;
			
			new_gift.from_user = request.sender_id;
			s_gift_inbox.Add(new_gift);
			// Both the inbox and the interval counter are saved together so the cap survives a
			// restart.
			s_gifts_received_in_interval++;
			save_gift_received_data();
		}

		// Example: with 5 gifts already in the inbox, a sixth valid request skips storage but
		// still raises this count, so the received event still reports it.
		s_gifts_received_in_session++;
	}

	/// <summary>
	/// Static and subscribed to GCFacebook's end-of-batch event; it reports the running session
	/// total, which this method does not reset.
	/// </summary>
	public static void finished_processing_gifts_event()
	{
		// If gifts were received for this session, trigger gift received event
		if (s_gifts_received_in_session > 0 && on_gifts_received_event != null)
			on_gifts_received_event(s_gifts_received_in_session);
	}

	public void record_gift_sent_to_users(List<string> user_ids)
	{
		if (user_ids == null) { return; }
		
		DateTime now = DateTime.Now;
		foreach (string user in user_ids)
		{
			// Sending again to the same friend overwrites the time, restarting that friend's
			// cooldown.
			m_gift_sent_records[user] = now;
		}

		save_sent_gift_data();
	}
	
	/// <summary>
	/// Rewrites the master ID list from scratch and prunes expired records along the way, so only
	/// friends still in cooldown are persisted.
	/// </summary>
	private void save_sent_gift_data()
	{	
		string all_sent_user_ids = string.Empty;
		
		// Save and copy the keys 
		foreach (string key in new List<string>(m_gift_sent_records.Keys))
		{
			// Check if the user can have sent a gift again
			if (can_send_user_gift(key))
			{
				// Expired means can_send_user_gift already passes, including its five-second
				// leeway; with unlimited gifting on, every record is dropped here.
				m_gift_sent_records.Remove(key);
				continue;
			}
			
			// Track the user in the master list so we can load dates from the keys for any user
			if (!string.IsNullOrEmpty(all_sent_user_ids))
			{
				all_sent_user_ids += ",";
			}
			all_sent_user_ids += key;
			
			// Save individual dates.
			TimeUtility.save_date_with_key(SENT_USER_ID_TIME_KEY + key, m_gift_sent_records[key]);
		}
		
		// Save all user ids so we can load individual send dates.
		PlayerPrefs.SetString(SENT_USER_IDS_KEY, all_sent_user_ids);
	}
	
	/// <summary>
	/// Reverses save_sent_gift_data; an empty saved string splits into one empty key, which is
	/// skipped.
	/// </summary>
	private void load_gift_sent_data()
	{
		string all_sent_user_ids = PlayerPrefs.GetString(SENT_USER_IDS_KEY, string.Empty);
		string[] all_keys = all_sent_user_ids.Split(",".ToCharArray());
		
		DateTime key_date = new DateTime();
		foreach (string key in all_keys)
		{
			if (string.IsNullOrEmpty(key))
			{
				continue;
			}
			
			// Load key dats
			key_date = TimeUtility.get_date_from_key(SENT_USER_ID_TIME_KEY + key, DateTime.MinValue);
			
			// If the date is yesterday of later, add it.
			if (key_date > DateTime.Now.AddDays(-1 * GIFT_SEND_INTERVAL_IN_DAYS))
			{
				// Keeps records newer than now minus one day: a send at 10:00 yesterday survives a
				// load at 09:00 today but not one at 11:00. Older entries lose their date key,
				// while the master list keeps the ID until the next save.
				m_gift_sent_records[key] = key_date;

			}
			else
			{
				// Delete old dates
				PlayerPrefs.DeleteKey(SENT_USER_ID_TIME_KEY + key);
			}
		}
	}
	
	private void save_gift_amount_data()
	{
		for (int i = 0; i < (int)GiftType.MaxGiftTypes; ++i)
		{
			// Writes one key per type index, and every count change rewrites all of them.
			PlayerPrefs.SetInt(GIFT_AMOUNT_KEY + i.ToString(), m_gift_amounts[i]);
		}
	}
	
	private void load_gift_amount_data()
	{
		for (int i = 0; i < (int)GiftType.MaxGiftTypes; ++i)
		{
			m_gift_amounts[i] = PlayerPrefs.GetInt(GIFT_AMOUNT_KEY + i.ToString(), 0);
		}
	}
	
// Gift Inbox
	public static List<InboxGift> get_inbox()
	{
		// Returns the live list, not a copy; direct changes are not stored until the next
		// save_gift_received_data call.
		return s_gift_inbox;
	}
	
	public void redeem_gift(InboxGift gift)
	{
		// Matches by reference, so only an InboxGift taken from get_inbox is redeemed.
		if (s_gift_inbox.Contains(gift))
		{
			record_gift_received(gift.gift_type, gift.gift_amount);
			s_gift_inbox.Remove(gift);
			save_gift_received_data();
		}
	}
	
	public void redeem_all_gifts()
	{
		foreach (InboxGift gift in s_gift_inbox)
		{
			// Each call fires the updated event and saves the counts, once per gift.
			record_gift_received(gift.gift_type, gift.gift_amount);
		}
		s_gift_inbox.Clear();
		save_gift_received_data();
	}

	private static void save_gift_received_data()
	{
		DateTime current_date_time = DateTime.Now; 
		// The reset date is the midnight after today: a save at 15:00 sets it to 00:00 tomorrow,
		// and each save pushes it forward.
		DateTime reset_date_time = new DateTime(current_date_time.Year, current_date_time.Month, current_date_time.Day).AddDays(GIFTS_INBOX_RESET_INTERVAL_IN_DAYS);
		TimeUtility.save_date_with_key(RECEIVED_GIFTS_RESET_DATE_KEY, reset_date_time);
		
		PlayerPrefs.SetInt(GIFTS_RECEIVED_IN_INTERVAL_KEY, s_gifts_received_in_interval);
				
		// Reset inbox gifts data
		for (int index = 0; index < MAX_GIFT_INBOX_SIZE; index++)
		{
			// Clears all five slots first so slots above a shrunk inbox do not keep old gifts.
			PlayerPrefs.DeleteKey(INBOX_GIFT_DATA_TYPE_KEY + index.ToString());
			PlayerPrefs.DeleteKey(INBOX_GIFT_DATA_AMOUNT_KEY + index.ToString());
			PlayerPrefs.DeleteKey(INBOX_GIFT_FROM_KEY + index.ToString());
		}
		
		// Save inbox gifts data
		PlayerPrefs.SetInt(INBOX_GIFT_SIZE_KEY, s_gift_inbox.Count);
		for (int index = 0; index < s_gift_inbox.Count; index++)
		{
			PlayerPrefs.SetInt(INBOX_GIFT_DATA_TYPE_KEY + index.ToString(), (int)s_gift_inbox[index].gift_type);
			PlayerPrefs.SetInt(INBOX_GIFT_DATA_AMOUNT_KEY + index.ToString(), s_gift_inbox[index].gift_amount);
			PlayerPrefs.SetString(INBOX_GIFT_FROM_KEY + index.ToString(), s_gift_inbox[index].from_user);
		}
	}
	
	
	private static void load_gift_received_data()
	{
		// Reset days gifts count if necessary
		DateTime reset_date_time = TimeUtility.get_date_from_key(RECEIVED_GIFTS_RESET_DATE_KEY, DateTime.MinValue);
		// A missing reset date loads as MinValue, so a first run starts the counter at zero.
		if (DateTime.Now > reset_date_time)
		{
			s_gifts_received_in_interval = 0;
		}
		else
		{
			s_gifts_received_in_interval = PlayerPrefs.GetInt(GIFTS_RECEIVED_IN_INTERVAL_KEY, 0);
		}
		
		// Load inbox gifts
		int inbox_size = PlayerPrefs.GetInt(INBOX_GIFT_SIZE_KEY, 0);
		for (int index = 0; index < inbox_size; index++)
		{
			InboxGift gift = new InboxGift();
			gift.from_user = PlayerPrefs.GetString(INBOX_GIFT_FROM_KEY + index.ToString(), string.Empty);
			gift.gift_type = (GiftType)PlayerPrefs.GetInt(INBOX_GIFT_DATA_TYPE_KEY + index.ToString(), 0);
			// A missing amount defaults to 1 and a missing type to 0, which is FriendCoin.
			gift.gift_amount = PlayerPrefs.GetInt(INBOX_GIFT_DATA_AMOUNT_KEY + index.ToString(), 1);
			s_gift_inbox.Add(gift);
		}
	}
	
// Public get/setters
	public static int get_max_inbox_size()
	{
		return MAX_GIFT_INBOX_SIZE;
	}

	
	public enum GiftType
	{
		FriendCoin = 0,
		/// <summary>
		/// Count sentinel that sizes m_gift_amounts and bounds incoming type values; real types
		/// must sit below it.
		/// </summary>
		MaxGiftTypes,
	}


	///----------------------------------------------------------
	/// Cheat Functions:
	///----------------------------------------------------------
	public void CHEAT_ENABLE_UNLIMITED_GIFTING()
	{
		// Only debug builds.
		if (!Debug.isDebugBuild) { return; }
		
		// Takes effect only in debug builds, and nothing here turns it off again.
		m_enable_unlimited_gifting = true;
	}
	
	public void add_gift_debug()
	{
		// Only debug builds.
		if (!Debug.isDebugBuild) { return; }
		
		// Respects the inbox size cap but leaves the interval counter unchanged.
		if (s_gift_inbox.Count >= MAX_GIFT_INBOX_SIZE)
		{
			return;
		}
		
		InboxGift new_gift = new InboxGift();
		new_gift.from_user = "100000000000001";
		new_gift.gift_type = GiftType.FriendCoin;
		new_gift.gift_amount = 1;
		s_gift_inbox.Add(new_gift);
		save_gift_received_data();
	}
}
