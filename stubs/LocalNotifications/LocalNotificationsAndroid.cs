// Stand-in for the Android local-notifications plug-in (LocalNotificationsAndroid, LocalNotificationAndroid): scheduled notifications are kept in a file under Application.persistentDataPath and count as received once their time has passed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class LocalNotificationAndroid
{
	public DateTime fireDate;
	public string alertTitle;
	public string alertBody;
	public string tickerText;
	public Hashtable userInfo;
}

/// <summary>
/// Unlike the plug-in, nothing ever appears in the device's notification area. A due notification
/// moves to the received list only when GetAllRecievedLocalNotifications runs after its fire time,
/// not at that time.
/// </summary>
public static class LocalNotificationsAndroid
{
	private const string FILE_NAME = "local_notifications.json";

	private class StoredNotification
	{
		public long fire_ticks { get; set; }
		public string title { get; set; }
		public string body { get; set; }
		public string ticker { get; set; }
		public Dictionary<string, string> user_info { get; set; }
	}

	private class Store
	{
		public List<StoredNotification> pending { get; set; } = new List<StoredNotification>();
		public List<StoredNotification> received { get; set; } = new List<StoredNotification>();
	}

	private static string file_path()
	{
		return Path.Combine(Application.persistentDataPath, FILE_NAME);
	}

	private static Store load()
	{
		string path = file_path();
		if (!File.Exists(path))
			return new Store();
		try
		{
			return JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
		}
		catch (Exception e)
		{
			Debug.LogWarning("LocalNotifications: unreadable " + path + ": " + e.Message);
			return new Store();
		}
	}

	private static void save(Store store)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(file_path(), JsonSerializer.Serialize(store));
	}

	public static void ScheduleLocalNotification(LocalNotificationAndroid notification)
	{
		StoredNotification stored = new StoredNotification();
		stored.fire_ticks = notification.fireDate.Ticks;
		stored.title = notification.alertTitle;
		stored.body = notification.alertBody;
		stored.ticker = notification.tickerText;
		stored.user_info = new Dictionary<string, string>();
		if (notification.userInfo != null)
		{
			foreach (DictionaryEntry entry in notification.userInfo)
				stored.user_info[Convert.ToString(entry.Key)] = Convert.ToString(entry.Value);
		}
		Store store = load();
		store.pending.Add(stored);
		save(store);
		Debug.Log("LocalNotifications.Schedule(" + notification.fireDate.ToString("yyyy-MM-dd HH:mm:ss") + ", " + notification.alertBody + ")");
	}

	/// Moves the pending notifications whose time has passed to the received list and returns that list.
	public static LocalNotificationAndroid[] GetAllRecievedLocalNotifications()
	{
		Store store = load();
		long now = DateTime.Now.Ticks;
		List<StoredNotification> fired = store.pending.FindAll(n => n.fire_ticks <= now);
		if (fired.Count > 0)
		{
			store.pending.RemoveAll(n => n.fire_ticks <= now);
			store.received.AddRange(fired);
			save(store);
		}
		List<LocalNotificationAndroid> result = new List<LocalNotificationAndroid>();
		foreach (StoredNotification stored in store.received)
		{
			LocalNotificationAndroid notification = new LocalNotificationAndroid();
			notification.fireDate = new DateTime(stored.fire_ticks);
			notification.alertTitle = stored.title;
			notification.alertBody = stored.body;
			notification.tickerText = stored.ticker;
			notification.userInfo = new Hashtable();
			if (stored.user_info != null)
			{
				foreach (KeyValuePair<string, string> entry in stored.user_info)
					notification.userInfo[entry.Key] = entry.Value;
			}
			result.Add(notification);
		}
		Debug.Log("LocalNotifications.GetAllReceived: " + result.Count + " received, " + store.pending.Count + " pending");
		return result.ToArray();
	}

	public static void CancelAllLocalNotifications()
	{
		Store store = load();
		store.pending.Clear();
		save(store);
		Debug.Log("LocalNotifications.CancelAll");
	}

	public static void ClearLocalNotifications()
	{
		Store store = load();
		store.received.Clear();
		save(store);
		Debug.Log("LocalNotifications.Clear");
	}
}
