// Stand-in for the Unity engine (not rebuilt): PlayerPrefs, kept in one file (playerprefs.json) in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly object s_lock = new object();
		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { WriteIndented = true, NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };
		static Store s_store;

		static string file { get { return Path.Combine(EngineHost.DataPath, "playerprefs.json"); } }

		static Store store
		{
			get
			{
				if (s_store != null) return s_store;
				s_store = new Store();
				try
				{
					if (File.Exists(file)) s_store = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), s_json) ?? new Store();
				}
				catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: " + file + " unreadable (" + e.Message + ")"); }
				s_store.ints ??= new Dictionary<string, int>();
				s_store.floats ??= new Dictionary<string, float>();
				s_store.strings ??= new Dictionary<string, string>();
				return s_store;
			}
		}

		internal static void forget() { lock (s_lock) s_store = null; }

		static void remove(Store s, string key) { s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }

		public static void SetInt(string key, int value) { lock (s_lock) { Store s = store; remove(s, key); s.ints[key] = value; } }
		public static void SetFloat(string key, float value) { lock (s_lock) { Store s = store; remove(s, key); s.floats[key] = value; } }
		public static void SetString(string key, string value) { lock (s_lock) { Store s = store; remove(s, key); s.strings[key] = value ?? ""; } }
		public static int GetInt(string key, int defaultValue = 0) { lock (s_lock) return store.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { lock (s_lock) return store.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { lock (s_lock) return store.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static bool HasKey(string key) { lock (s_lock) { Store s = store; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); } }
		public static void DeleteKey(string key) { lock (s_lock) remove(store, key); }
		public static void Save()
		{
			lock (s_lock)
			{
				string json = JsonSerializer.Serialize(store, s_json);
				string tmp = file + ".tmp";
				File.WriteAllText(tmp, json);
				File.Move(tmp, file, true);
			}
		}
	}
}
