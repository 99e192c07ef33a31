/*
 * Schedules Android local notifications and turns the ones that have already fired back into
 * queued game events. Awake fills any empty clamp window with a whole-day default, restores or
 * resets the startup time of the current calendar day from PlayerPrefs, reads the enabled flag and
 * subscribes to the resume event. process_local_notifications runs at Start and on each resume
 * while notifications are enabled: it reads the received notifications, cancels and clears the
 * plugin's notifications, then converts each received notification's userInfo into events. The two
 * public schedule methods pick configured entries by type and hand them to schedule_notification,
 * which picks a random text, computes and optionally clamps the fire date, and writes the userInfo
 * that is later read back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NotificationsManager : MonoBehaviour
{
	/// <summary>
	/// MaxRegen entries fire relative to now plus the minutes left until max regen, and Timed
	/// entries fire relative to the day's startup time.
	/// </summary>
	private enum NotificationType { MaxRegen, Timed }

	/// <summary>
	/// An event name with a parameter built from a received notification's userInfo; each one holds
	/// a single key and value.
	/// </summary>
	private class QueuedEvent
	{
		public string name = string.Empty;
		public Dictionary<string, string> parameters = null;

		public QueuedEvent(string name) { this.name = name; }
		public QueuedEvent(string name, Dictionary<string, string> parameters)
		{
			this.name = name;
			this.parameters = parameters;
		}
	}

	/// <summary>
	/// One text variant of a notification; sentValue and successValue travel through userInfo and
	/// come back as the event parameter's value.
	/// </summary>
	[System.Serializable]
	private class ManagedNotificationParameters
	{
		public string alertBody = string.Empty;
		public string sentValue = string.Empty;
		public string successValue = string.Empty;
		public bool rewardsDozerDollar = false;
	}

	/// <summary>
	/// Configured in the inspector; timeOffset is parsed with TimeSpan.Parse, for example
	/// "01:00:00", and parameters needs at least one entry because schedule_notification indexes a
	/// random element of it.
	/// </summary>
	[System.Serializable]
	private class ManagedNotification
	{
		public NotificationType type = NotificationType.Timed;
		public ManagedNotificationParameters[] parameters = null;
		public string timeOffset = string.Empty;
		public string eventName = string.Empty;
		public string parameterName = string.Empty;
		public bool onlyAfterMaxRegen = false;
		public bool clampTimeRange = false;
	}

	/// <summary>
	/// Persisted as 1 or 0 under PREF_NOTIFICATIONS_ENABLED, and read as enabled when nothing is
	/// stored.
	/// </summary>
	public static bool NotificationsEnabled { get; private set; }
	/// <summary>
	/// The first instance to run Awake becomes the singleton.
	/// </summary>
	private static NotificationsManager s_instance = null;

	/// <summary>
	/// Clamp windows are TimeSpan strings measured from midnight of the fire date; Awake replaces
	/// empty ones with 00:00:00 to 23:59:59.
	/// </summary>
	[SerializeField] ManagedNotification[] m_notifications = null;
	[SerializeField] string m_minimum_notification_time_weekday = null;
	[SerializeField] string m_maximum_notification_time_weekday = null;
	[SerializeField] string m_minimum_notification_time_weekend = null;
	[SerializeField] string m_maximum_notification_time_weekend = null;

	private Queue<QueuedEvent> m_event_queue = new Queue<QueuedEvent>();
	/// <summary>
	/// First launch time of the current calendar day with seconds dropped; Timed notifications are
	/// offset from it.
	/// </summary>
	private System.DateTime m_startup_time;

	private const string GAME_NAME = "Coin Dozer";

	/// <summary>
	/// The startup time is stored as separate ints, one per date and time component.
	/// </summary>
	private const string PREF_STARTUP_YEAR = "startup_year";
	private const string PREF_STARTUP_MONTH = "startup_month";
	private const string PREF_STARTUP_DAY = "startup_day";
	private const string PREF_STARTUP_HOUR = "startup_hour";
	private const string PREF_STARTUP_MINUTE = "startup_minute";

	public const string PREF_NOTIFICATIONS_ENABLED = "notifications_enabled";
	private const string PREF_NOTIFICATIONS_COUNT = "notifications_count";
	private const string PREF_NOTIFICATION_PARAMS = "notification_params_";

	/// <summary>
	/// userInfo keys that schedule_notification writes and process_local_notifications reads back;
	/// both sides must use the same names.
	/// </summary>
	private const string PARAM_EVENT_NAME = "event_name";
	private const string PARAM_PARAMETER_NAME = "parameter_name";
	private const string PARAM_SENT_VALUE = "sent_value";
	private const string PARAM_SUCCESS_VALUE = "success_value";
	private const string PARAM_REWARDS_DOZER_DOLLAR = "rewards_dozer_dollar";
	private const string PARAM_FIRE_DATE = "fire_date";

	void Awake()
	{
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			// A duplicate returns here, so it skips the defaults, the startup time and the resume
			// subscription.
			Debug.LogError("More than one NotificationsManager in scene.", this);
			return;
		}

		if(string.IsNullOrEmpty(m_minimum_notification_time_weekday))
		{
			m_minimum_notification_time_weekday = "00:00:00";
			Debug.LogWarning("m_minimum_notification_time_weekday not set, defaulting to " + m_minimum_notification_time_weekday, this);
		}

		if(string.IsNullOrEmpty(m_maximum_notification_time_weekday))
		{
			m_maximum_notification_time_weekday = "23:59:59";
			Debug.LogWarning("m_maximum_notification_time_weekday not set, defaulting to " + m_maximum_notification_time_weekday, this);
		}

		if(string.IsNullOrEmpty(m_minimum_notification_time_weekend))
		{
			m_minimum_notification_time_weekend = "00:00:00";
			Debug.LogWarning("m_minimum_notification_time_weekend not set, defaulting to " + m_minimum_notification_time_weekend, this);
		}

		if(string.IsNullOrEmpty(m_maximum_notification_time_weekend))
		{
			m_maximum_notification_time_weekend = "23:59:59";
			Debug.LogWarning("m_maximum_notification_time_weekend not set, defaulting to " + m_maximum_notification_time_weekend, this);
		}

		// When nothing is stored, each read falls back to the current time, so the date matches
		// today and the else branch builds the startup time from now without writing it.
		int year = PlayerPrefs.GetInt(PREF_STARTUP_YEAR, System.DateTime.Now.Year);
		int month = PlayerPrefs.GetInt(PREF_STARTUP_MONTH, System.DateTime.Now.Month);
		int day = PlayerPrefs.GetInt(PREF_STARTUP_DAY, System.DateTime.Now.Day);
		int hour = PlayerPrefs.GetInt(PREF_STARTUP_HOUR, System.DateTime.Now.Hour);
		int minute = PlayerPrefs.GetInt(PREF_STARTUP_MINUTE, System.DateTime.Now.Minute);

		// The same day and month of another year counts as a new day.
		if(day != System.DateTime.Now.Day || month != System.DateTime.Now.Month || year != System.DateTime.Now.Year) // Check if it's a new day
		{
			// A new day makes the startup time now and persists every component, so later launches
			// on the same day reuse it.
			m_startup_time = System.DateTime.Now;
			PlayerPrefs.SetInt(PREF_STARTUP_YEAR, m_startup_time.Year);
			PlayerPrefs.SetInt(PREF_STARTUP_MONTH, m_startup_time.Month);
			PlayerPrefs.SetInt(PREF_STARTUP_DAY, m_startup_time.Day);
			PlayerPrefs.SetInt(PREF_STARTUP_HOUR, m_startup_time.Hour);
			PlayerPrefs.SetInt(PREF_STARTUP_MINUTE, m_startup_time.Minute);
		}
		else
		{
			// Seconds are dropped, so a stored 09:41 gives 09:41:00.
			m_startup_time = new System.DateTime(year, month, day, hour, minute, 0);
		}

		NotificationsEnabled = (PlayerPrefs.GetInt(PREF_NOTIFICATIONS_ENABLED, 1) == 1);
		// On resume the received notifications are read again and the startup day can roll over.
		SessionManager.on_application_resume_event += on_application_resume;

	}

	void Start()
	{
		process_local_notifications();
	}

	public static NotificationsManager get_instance()
	{
		return s_instance;
	}

	public static void toggle_notifications()
	{
		NotificationsEnabled = !NotificationsEnabled;
		PlayerPrefs.SetInt(PREF_NOTIFICATIONS_ENABLED, NotificationsEnabled ? 1 : 0);
	}


	public void process_local_notifications()
	{
		// The received notifications are read before clear_scheduled_notifications runs, because
		// that call cancels and clears the plugin's notifications.
		LocalNotificationAndroid[] received_notifications = LocalNotificationsAndroid.GetAllRecievedLocalNotifications();
		clear_scheduled_notifications();

		for (int i = 0; i < received_notifications.Length; ++i)
		{
			// A positive span means the notification's fire date is in the past; the span in
			// minutes also selects the success branch below.
			System.TimeSpan ts = System.DateTime.Now - received_notifications[i].fireDate;
			if(ts.TotalMinutes > 0d)
			{
				if(received_notifications[i].userInfo != null)
				{
					// Hashtable returns null for a missing key, and the IsNullOrEmpty checks below
					// then skip the event.
					string notif_event = (string) received_notifications[i].userInfo[PARAM_EVENT_NAME];
					string param_name = (string) received_notifications[i].userInfo[PARAM_PARAMETER_NAME];
					string param_value = (string) received_notifications[i].userInfo[PARAM_SENT_VALUE];
					string param_success_value = (string) received_notifications[i].userInfo[PARAM_SUCCESS_VALUE];
					bool rewards_dd = false;
					try
					{
						// Convert.ToBoolean accepts the "True" or "False" written by
						// schedule_notification and gives false for null; other text throws, is
						// logged and leaves false.
						rewards_dd = System.Convert.ToBoolean(received_notifications[i].userInfo[PARAM_REWARDS_DOZER_DOLLAR]);
					}
					catch (System.Exception e)
					{
						Debug.LogWarning("rewards_dozer_dollar is in incorrect format: " + e.ToString(), this);
					}

					// The sent event is queued whenever a parameter name and a sent value are
					// present, however long ago the notification fired.
					if(!string.IsNullOrEmpty(param_name) && !string.IsNullOrEmpty(param_value))
					{
						Dictionary<string, string> @params = new Dictionary<string, string>();
						@params.Add(param_name, param_value);
						QueuedEvent qe = new QueuedEvent(notif_event, @params);
						m_event_queue.Enqueue(qe);
					}
					
					// The success event and any dozer dollar need the notification to have fired
					// within the last 60 minutes: fired 45 minutes ago queues both events, 90
					// minutes ago only the sent one.
					if(ts.TotalMinutes <= 60d && !string.IsNullOrEmpty(param_name) && !string.IsNullOrEmpty(param_success_value))
					{
						Dictionary<string, string> @params = new Dictionary<string, string>();
						@params.Add(param_name, param_success_value);
						QueuedEvent qe = new QueuedEvent(notif_event, @params);

						m_event_queue.Enqueue(qe);
						
						if(rewards_dd) State.add_dozer_dollars(1, State.DozerDollarEarnType.Notification, "Notification");
					}
				}
			}
		}
	}

	public static void clear_scheduled_notifications()
	{
		LocalNotificationsAndroid.CancelAllLocalNotifications();
		LocalNotificationsAndroid.ClearLocalNotifications();
	}

	private void schedule_notification(ManagedNotification managed_notification, bool time_offset_from_startup)
	{
		// Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1 can
		// be picked.
		int i = Random.Range(0, managed_notification.parameters.Length);
		string notification_text = string.Empty;

		Hashtable user_params = new Hashtable();
		notification_text = managed_notification.parameters[i].alertBody;
		user_params.Add(PARAM_EVENT_NAME, managed_notification.eventName);
		user_params.Add(PARAM_PARAMETER_NAME, managed_notification.parameterName);
		user_params.Add(PARAM_SENT_VALUE, managed_notification.parameters[i].sentValue);
		user_params.Add(PARAM_SUCCESS_VALUE, managed_notification.parameters[i].successValue);
		// The bool is stored as text so Convert.ToBoolean can read it back.
		user_params.Add(PARAM_REWARDS_DOZER_DOLLAR, managed_notification.parameters[i].rewardsDozerDollar.ToString());
		
		// If parsing the offset throws, fireDate stays MinValue, and a failure during clamping
		// keeps the unclamped date; in both cases the notification is still scheduled.
		System.DateTime fireDate = System.DateTime.MinValue;
		try
		{
			if(time_offset_from_startup)
				fireDate = m_startup_time.Add(System.TimeSpan.Parse(managed_notification.timeOffset));
			else 
				fireDate = System.DateTime.Now.Add(System.TimeSpan.Parse(managed_notification.timeOffset));
			
			if(managed_notification.clampTimeRange)
			{
				// All four window bounds are built on the fire date's own calendar day.
				System.DateTime weekday_min_date = new System.DateTime(fireDate.Year, fireDate.Month, fireDate.Day).Add(System.TimeSpan.Parse(m_minimum_notification_time_weekday));
				System.DateTime weekday_max_date = new System.DateTime(fireDate.Year, fireDate.Month, fireDate.Day).Add(System.TimeSpan.Parse(m_maximum_notification_time_weekday));
				System.DateTime weekend_min_date = new System.DateTime(fireDate.Year, fireDate.Month, fireDate.Day).Add(System.TimeSpan.Parse(m_minimum_notification_time_weekend));
				System.DateTime weekend_max_date = new System.DateTime(fireDate.Year, fireDate.Month, fireDate.Day).Add(System.TimeSpan.Parse(m_maximum_notification_time_weekend));
				
				// Only the first matching branch applies: the weekday minimum holds Monday to
				// Friday, the weekday maximum Sunday to Thursday, the weekend minimum Saturday and
				// Sunday, and the weekend maximum Friday and Saturday. For example, Monday 06:30
				// with a weekday minimum of "08:00:00" moves to Monday 08:00, and Friday 23:30
				// with a weekend maximum of "23:00:00" moves to 23:00.
				if(fireDate.DayOfWeek != System.DayOfWeek.Saturday && fireDate.DayOfWeek != System.DayOfWeek.Sunday && fireDate < weekday_min_date)
					fireDate = weekday_min_date;
				else if (fireDate.DayOfWeek != System.DayOfWeek.Friday && fireDate.DayOfWeek != System.DayOfWeek.Saturday && fireDate > weekday_max_date)
					fireDate = weekday_max_date;
				else if ((fireDate.DayOfWeek == System.DayOfWeek.Saturday || fireDate.DayOfWeek == System.DayOfWeek.Sunday) && fireDate < weekend_min_date)
					fireDate = weekend_min_date;
				else if ((fireDate.DayOfWeek == System.DayOfWeek.Friday || fireDate.DayOfWeek == System.DayOfWeek.Saturday) && fireDate > weekend_max_date)
					fireDate = weekend_max_date;
			}
		}
		catch(System.Exception e)
		{
			Debug.LogWarning("Error setting notification fireDate: " + e.ToString(), this);
		}

		LocalNotificationAndroid myNotification = new LocalNotificationAndroid();
		
		// Set the notification parameters
		myNotification.fireDate = fireDate;
		myNotification.alertTitle = GAME_NAME;
		myNotification.alertBody = notification_text;
		myNotification.tickerText = notification_text;
		// process_local_notifications reads this table back once the notification has fired.
		myNotification.userInfo = user_params;

		// Scheduling the notification 
		LocalNotificationsAndroid.ScheduleLocalNotification(myNotification);
	}

	/// <summary>
	/// For each MaxRegen entry, the fire date is now plus the minutes left plus the configured
	/// offset, and "{0}" in every text becomes regen_limit.
	/// </summary>
	public void schedule_max_regen_notification(int minutes_left_until_max, int regen_limit)
	{
		for (int i = 0; i < m_notifications.Length; i++)
		{
			if(m_notifications[i].type == NotificationType.MaxRegen)
			{
				// ManagedNotification is a class, so this edits the serialized entry in place; its
				// configured offset and texts are put back once the notification is scheduled.
				ManagedNotification temp = m_notifications[i];
				string time_offset = temp.timeOffset;
				// The original texts are saved so they can be put back after scheduling.
				string[] alert_bodies = System.Array.ConvertAll(temp.parameters, x => x.alertBody);
				
				for (int p = 0; p < temp.parameters.Length; p++) 
				{
					temp.parameters[p].alertBody = temp.parameters[p].alertBody.Replace("{0}", regen_limit.ToString());
				}
				
				// On a parse error the configured offset stays as it is, and schedule_notification
				// then runs into the same parse failure and uses MinValue.
				try
				{
					// For example "01:00:00" with 30 minutes left gives "01:30:00".
					temp.timeOffset = (System.TimeSpan.FromMinutes(minutes_left_until_max).Add(System.TimeSpan.Parse(temp.timeOffset))).ToString();
				}
				catch(System.Exception e)
				{
					Debug.LogWarning(e.ToString(), this);
				}
				
				schedule_notification(temp, false);
				// Putting the offset and texts back keeps the next call from adding the minutes
				// again to an already shifted offset or finding "{0}" already replaced.
				temp.timeOffset = time_offset;
				for (int p = 0; p < temp.parameters.Length; p++) temp.parameters[p].alertBody = alert_bodies[p];
			}
		}
	}

	/// <summary>
	/// Schedules each Timed entry whose onlyAfterMaxRegen equals the argument, offset from the
	/// startup time, so a 09:00 startup with "10:00:00" fires at 19:00 no matter when this is
	/// called.
	/// </summary>
	public void schedule_timed_notification(bool after_max_regen)
	{
		for (int i = 0; i < m_notifications.Length; i++)
		{
			if(m_notifications[i].type == NotificationType.Timed && m_notifications[i].onlyAfterMaxRegen == after_max_regen)
			{
				schedule_notification(m_notifications[i], true);
			}
		}
	}

	/// <summary>
	/// start_new_session is not used, and nothing happens while notifications are disabled,
	/// including the startup-day rollover.
	/// </summary>
	private void on_application_resume(bool start_new_session)
	{
		if(NotificationsEnabled)
		{
			process_local_notifications();
			
			// Same new-day rule as Awake, so a resume past midnight starts a new startup time.
			if(m_startup_time.Day != System.DateTime.Now.Day || m_startup_time.Month != System.DateTime.Now.Month || m_startup_time.Year != System.DateTime.Now.Year) // Check if it's a new day
			{
				m_startup_time = System.DateTime.Now;
				PlayerPrefs.SetInt(PREF_STARTUP_YEAR, m_startup_time.Year);
				PlayerPrefs.SetInt(PREF_STARTUP_MONTH, m_startup_time.Month);
				PlayerPrefs.SetInt(PREF_STARTUP_DAY, m_startup_time.Day);
				PlayerPrefs.SetInt(PREF_STARTUP_HOUR, m_startup_time.Hour);
				PlayerPrefs.SetInt(PREF_STARTUP_MINUTE, m_startup_time.Minute);
			}
		}
	}
}
