// Stand-in for the Unity engine (not rebuilt): Application, Time, Screen, SystemInfo, QualitySettings and Debug.
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class Application
	{
		internal static NetworkReachability s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		internal static void reset()
		{
			s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
		}

		public static void LoadLevel(string name) { EngineHost.request_level(name); }
		public static int loadedLevel { get { return EngineHost.s_level_index; } }
		public static string loadedLevelName { get { return EngineHost.s_level_name; } }
		public static void Quit() { EngineHost.QuitRequested = true; }
		/// <summary>
		/// Only logs the URL, unlike Unity, which opens it in the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.Log("OpenURL: " + url); }
		/// <summary>
		/// Gives fixed values here and in platform below, unlike Unity, which reports whether it
		/// runs in the editor and on which platform.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return s_reachability; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath { get { return EngineHost.DataPath; } }
		/// <summary>
		/// Always English, unlike Unity, which reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
	}

	public static class Time
	{
		internal static double s_time, s_real, s_fixed_time;
		internal static float s_delta;
		internal static int s_frame;
		static float s_fixed_delta = 0.02f;
		internal static void reset()
		{
			s_time = s_real = s_fixed_time = 0.0;
			s_delta = 0f; s_frame = 0; s_fixed_delta = 0.02f; timeScale = 1f;
		}
		public static float time { get { return (float)(EngineHost.s_in_fixed ? s_fixed_time : s_time); } }
		public static float deltaTime { get { return EngineHost.s_in_fixed ? s_fixed_delta : s_delta; } }
		public static float fixedDeltaTime { get { return s_fixed_delta; } set { s_fixed_delta = Math.Max(value, 0.0001f); } }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)s_real; } }
		public static int frameCount { get { return s_frame; } }
	}

	public static class Screen
	{
		internal static void reset() { width = 960; height = 540; orientation = ScreenOrientation.LandscapeLeft; }
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 540;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		static string s_device_id;
		// Stable per data folder: made once and kept in a file there.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(EngineHost.DataPath, "device_id.txt");
				if (s_device_id != null && s_device_file == file) return s_device_id;
				s_device_file = file;
				if (File.Exists(file)) s_device_id = File.ReadAllText(file).Trim();
				if (string.IsNullOrEmpty(s_device_id))
				{
					using (MD5 md5 = MD5.Create())
						s_device_id = BitConverter.ToString(md5.ComputeHash(Guid.NewGuid().ToByteArray())).Replace("-", "").ToLowerInvariant();
					File.WriteAllText(file, s_device_id);
				}
				return s_device_id;
			}
		}
		static string s_device_file;
		/// <summary>
		/// These give fixed values, unlike Unity, which reports the real device model, system and
		/// memory.
		/// </summary>
		public static string deviceModel { get { return "Generic Android Phone"; } }
		public static string operatingSystem { get { return "Android OS 4.1.1 / API-16 (stand-in)"; } }
		public static int systemMemorySize { get { return 1024; } }
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Empty body, so the quality level never changes, unlike Unity, which switches to that
		/// level.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }
	}

	public static class Debug
	{
		internal static bool s_debug_build = env_debug_build();
		/// <summary>
		/// The flag comes from an environment variable, where Unity sets it by the kind of build.
		/// </summary>
		internal static bool env_debug_build() { return Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1"; }
		public static bool isDebugBuild { get { return s_debug_build; } }

		static void write(string prefix, object message) { EngineHost.Log(prefix + (message == null ? "Null" : message.ToString())); }
		public static void Log(object message) { write("[log] ", message); }
		public static void Log(object message, Object context) { write("[log] ", message); }
		public static void LogWarning(object message) { write("[warn] ", message); }
		public static void LogWarning(object message, Object context) { write("[warn] ", message); }
		public static void LogError(object message) { write("[error] ", message); }
		public static void LogError(object message, Object context) { write("[error] ", message); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		/// <summary>
		/// Prints one line with at most four script frames and skips UnityEngine and System ones,
		/// where Unity logs the full stack trace.
		/// </summary>
		public static void LogException(Exception exception, Object context)
		{
			StringBuilder sb = new StringBuilder("[exception] ");
			sb.Append(exception.GetType().FullName).Append(": ").Append(exception.Message.Replace("\r", "").Replace('\n', ' '));
			StackTrace st = new StackTrace(exception, false);
			int shown = 0;
			foreach (StackFrame f in st.GetFrames())
			{
				System.Reflection.MethodBase m = f.GetMethod();
				Type t = m?.DeclaringType;
				if (t == null || t.Namespace == "UnityEngine" || (t.Namespace ?? "").StartsWith("System")) continue;
				string method = m.Name;
				if (t.Name.StartsWith("<") && t.DeclaringType != null) { method = t.Name.Substring(1, Math.Max(t.Name.IndexOf('>') - 1, 0)); t = t.DeclaringType; }
				sb.Append(shown == 0 ? " at " : " < ").Append(t.Name).Append('.').Append(method);
				if (++shown == 4) break;
			}
			EngineHost.Log(sb.ToString());
		}
	}
}
