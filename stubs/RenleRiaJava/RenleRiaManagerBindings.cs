// Stand-in for the SDK's Java manager bindings on the phone (not rebuilt): init, network type, ids, network speed, reached through the engine's Android bridge.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace RenleRiaJava
{
	[JavaClass("com.dalratec.renleria.RenleRiaManagerBindings")]
	public class RenleRiaManagerBindings
	{
		private const string SERVER_URL_SETTING = "GAME_SERVER_URL";
		private const string DEFAULT_SERVER_URL = "http://127.0.0.1:8085";
		private const string PLACEHOLDER_DOMAIN = ".example";
		private const string VENDOR_ID_FILE = "renleria_vendor_id";
		private const int DEFAULT_TIMEOUT_SEC = 10;
		private const double SPEED_FAILED = -1.0;

		private static string s_object_name;
		private static string s_api_host;

		// remembers the SDK's object and its server, then answers that the native side is ready
		public static void renleria_init(string unity_obj, string url, AndroidJavaObject activity, string data_path)
		{
			s_object_name = unity_obj;
			Uri api;
			s_api_host = Uri.TryCreate(url, UriKind.Absolute, out api) ? api.Host : null;
			Console.Error.WriteLine("[renleria java] renleria_init: replies to \"" + unity_obj + "\", server " + url + " -> " + server_uri(url));
			send("init_finished", "true");
		}

		public static string renleria_network_type()
		{
			return Application.internetReachability == NetworkReachability.NotReachable ? "none" : "wifi";
		}

		// made once per install and kept in the app's data folder, as the phone keeps it per install
		public static string renleria_get_vendor_id()
		{
			string path = Path.Combine(Application.persistentDataPath, VENDOR_ID_FILE);
			if (System.IO.File.Exists(path)) {
				string saved = System.IO.File.ReadAllText(path).Trim();
				if (saved.Length != 0) {
					return saved;
				}
			}
			string id = Guid.NewGuid().ToString("N");
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllText(path, id);
			return id;
		}

		public static string renleria_get_advertiser_id()
		{
			return new Guid(id_bytes("advertiser")).ToString();
		}

		// a timed download of speed_file (a URL, or a path on the SDK's server); the kbit/s (or -1) comes back as speedTestDone
		public static void renleria_check_network_speed(string speed_file, int max_time)
		{
			string url = Uri.IsWellFormedUriString(speed_file, UriKind.Absolute) ? server_uri(speed_file) : server_url() + "/" + (speed_file ?? string.Empty).TrimStart('/');
			int generation = EngineHost.Generation;
			Task.Run(async () => {
				double result = SPEED_FAILED;
				try {
					using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(max_time > 0 ? max_time : DEFAULT_TIMEOUT_SEC))) {
						Stopwatch watch = Stopwatch.StartNew();
						byte[] data = await GCUnityHttpCall.Client.GetByteArrayAsync(url, cts.Token);
						double seconds = Math.Max(watch.Elapsed.TotalSeconds, 0.001);
						result = data.Length / 1024.0 / seconds * 8.0;
					}
				}
				catch (Exception e) {
					EngineHost.Log("[renleria java] speed test of " + url + " failed: " + e.Message);
				}
				if (generation == EngineHost.Generation)
					send("forward_broadcast", "{\"speedTestDone\":" + result.ToString("R", CultureInfo.InvariantCulture) + "}");
			});
		}

		// 16 bytes that stay the same for this install
		internal static byte[] id_bytes(string purpose)
		{
			return MD5.HashData(Encoding.UTF8.GetBytes(purpose + ":" + renleria_get_vendor_id()));
		}

		internal static string server_url()
		{
			string url = Environment.GetEnvironmentVariable(SERVER_URL_SETTING);
			return (string.IsNullOrEmpty(url) ? DEFAULT_SERVER_URL : url).TrimEnd('/');
		}

		// the SDK's server (its placeholder hosts) is replaced by the one the setting gives; other addresses stay
		internal static string server_uri(string uri)
		{
			Uri parsed;
			if (!Uri.TryCreate(uri, UriKind.Absolute, out parsed)) {
				return uri;
			}
			if (parsed.Host != s_api_host && !parsed.Host.EndsWith(PLACEHOLDER_DOMAIN)) {
				return uri;
			}
			return server_url() + parsed.PathAndQuery;
		}

		internal static void send(string method, string message)
		{
			if (string.IsNullOrEmpty(s_object_name)) {
				return;
			}
			EngineHost.UnitySendMessage(s_object_name, method, message);
		}
	}
}
