// Stand-in for the SDK's game server (not rebuilt): /game (settings, scores), /store, /files, /speedtest on 127.0.0.1, replies signed as the SDK checks them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace RenleRiaServer
{
	public class Server
	{
		// the same native functions the SDK signs and checks with
		[DllImport("renleria")]
		private static extern string _renleria_crypt(string salt, string[] items, int num_items);

		[DllImport("renleria")]
		private static extern string _renleria_md5_string(string text);

		private const string SALT_CHARS = "F0E1D2C3B4A59687";
		private const int ROLLING_DAYS = 7;
		private const int SPEEDTEST_DEFAULT_BYTES = 256 * 1024;
		private const int SPEEDTEST_MAX_BYTES = 16 * 1024 * 1024;
		private const string SUCCESS_TRUE = "1";
		private const string SUCCESS_FALSE = "0";
		private const string SUCCESS_ALREADY = "-1";
		private const int HTTP_FAILED = 599;

		private class PostedScore
		{
			public string user_id;
			public string user_type;
			public int type;
			public long score;
			public string day;
			public string post_id;
		}

		private class Reply
		{
			public int status = 200;
			public string content_type = "application/json";
			public byte[] body;
			public string last_modified;
			public string summary = string.Empty;
		}

		private static readonly JsonSerializerOptions s_file_options = new JsonSerializerOptions { IncludeFields = true };
		private static readonly JsonDocumentOptions s_doc_options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

		private readonly object m_lock = new object();
		private readonly string m_settings_path;
		private readonly string m_files_dir;
		private readonly string m_scores_path;
		private List<PostedScore> m_scores = new List<PostedScore>();
		private HashSet<string> m_post_ids = new HashSet<string>();
		private HttpListener m_listener;
		private int m_fail_count;

		public Action<string> Log = Console.WriteLine;

		public int Port { get; private set; }

		// test switch: every reply key is spoiled, so the SDK must find it forged
		public bool CorruptKeys { get; set; }

		public Server(string settings_path = null, string files_dir = null, string scores_path = null)
		{
			m_settings_path = settings_path ?? Path.Combine(AppContext.BaseDirectory, "settings.json");
			m_files_dir = files_dir ?? Path.Combine(AppContext.BaseDirectory, "files");
			m_scores_path = scores_path;
		}

		public string Url
		{
			get { return "http://127.0.0.1:" + Port; }
		}

		// port 0 picks a free one
		public void Start(int port)
		{
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			load_scores();
			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_listener.Start();
			Thread thread = new Thread(accept_loop);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			if (m_listener == null) {
				return;
			}
			m_listener.Close();
			m_listener = null;
		}

		// test switch: the next `count` requests are answered with 599, which asks the SDK to retry
		public void fail_next(int count)
		{
			lock (m_lock) {
				m_fail_count = count;
			}
		}

		// the score total the server holds for one user and board
		public long get_lifetime_score(string user_id, string user_type, int type)
		{
			long total = 0;
			lock (m_lock) {
				foreach (PostedScore s in m_scores) {
					if (s.user_id == user_id && s.user_type == user_type && s.type == type) {
						total += s.score;
					}
				}
			}
			return total;
		}

		private void accept_loop()
		{
			HttpListener listener = m_listener;
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = listener.GetContext();
				}
				catch (Exception) {
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => serve(ctx));
			}
		}

		private void serve(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			HttpListenerResponse res = ctx.Response;
			Reply reply;
			try {
				string body;
				using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8)) {
					body = reader.ReadToEnd();
				}
				reply = take_failure() ?? route(req, body);
			}
			catch (Exception e) {
				reply = error_reply(500, "500", e.Message);
			}
			// logged before the reply goes out, so whoever reads the reply finds its line already there
			Log(req.HttpMethod + " " + req.Url.AbsolutePath + " " + reply.summary + "-> " + reply.status);
			try {
				res.StatusCode = reply.status;
				res.ContentType = reply.content_type;
				if (reply.last_modified != null) {
					res.AddHeader("Last-Modified", reply.last_modified);
				}
				byte[] data = reply.body ?? new byte[0];
				res.ContentLength64 = data.Length;
				if (req.HttpMethod != "HEAD") {
					res.OutputStream.Write(data, 0, data.Length);
				}
				res.Close();
			}
			catch (Exception) {
				res.Abort();
			}
		}

		private Reply take_failure()
		{
			lock (m_lock) {
				if (m_fail_count <= 0) {
					return null;
				}
				--m_fail_count;
				return error_reply(HTTP_FAILED, HTTP_FAILED.ToString(), "failure asked by the test switch");
			}
		}

		private Reply route(HttpListenerRequest req, string body)
		{
			string path = req.Url.AbsolutePath;
			if (path.StartsWith("/files/") && (req.HttpMethod == "GET" || req.HttpMethod == "HEAD")) {
				return file_reply(path.Substring("/files/".Length));
			}
			if (path == "/speedtest" && (req.HttpMethod == "GET" || req.HttpMethod == "HEAD")) {
				return speedtest_reply(req.QueryString["bytes"]);
			}
			if (req.HttpMethod != "POST" || (path != "/game" && path != "/store")) {
				return error_reply(404, "404", "no route " + req.HttpMethod + " " + path);
			}

			JsonElement root;
			try {
				root = JsonDocument.Parse(body).RootElement;
			}
			catch (Exception) {
				return error_reply(400, "400", "body is not JSON");
			}
			if (root.ValueKind != JsonValueKind.Object) {
				return error_reply(400, "400", "body is not an object");
			}
			string check = check_request_key(req, body, root) ? "signed " : "unsigned ";

			Reply reply = null;
			JsonElement part;
			if (path == "/store" && root.TryGetProperty("verify", out part)) {
				reply = verify_reply(part);
			}
			else if (path == "/game" && root.TryGetProperty("config", out part)) {
				reply = settings_reply();
			}
			else if (path == "/game" && root.TryGetProperty("score", out part)) {
				string action = text(part, "action");
				if (action == "putScore") {
					reply = put_score_reply(part);
				}
				else if (action == "getScore") {
					reply = get_score_reply(part);
				}
			}
			if (reply == null) {
				reply = error_reply(400, "400", "unknown request");
			}
			reply.summary = check + reply.summary;
			return reply;
		}

		// the SDK's request key: crypt over the body's top-level keys, md5(body) and the query values
		private bool check_request_key(HttpListenerRequest req, string body, JsonElement root)
		{
			string key = req.QueryString["key"];
			if (string.IsNullOrEmpty(key)) {
				return false;
			}
			HashSet<string> items = new HashSet<string>();
			foreach (JsonProperty p in root.EnumerateObject()) {
				items.Add(p.Name);
			}
			items.Add(_renleria_md5_string(body));
			foreach (string name in req.QueryString.AllKeys) {
				if (!string.IsNullOrEmpty(name) && name != "key") {
					items.Add(req.QueryString[name]);
				}
			}
			string[] keyer = new string[items.Count];
			items.CopyTo(keyer);
			return _renleria_crypt(key, keyer, keyer.Length) == key;
		}

		private Reply settings_reply()
		{
			JsonArray list = new JsonArray();
			JsonObject settings = JsonNode.Parse(System.IO.File.ReadAllText(m_settings_path), null, s_doc_options) as JsonObject;
			if (settings != null) {
				foreach (KeyValuePair<string, JsonNode> pair in settings) {
					list.Add(new JsonObject { [pair.Key] = pair.Value == null ? null : pair.Value.DeepClone() });
				}
			}
			Reply reply = signed_reply(new JsonObject { ["config"] = new JsonObject { ["settings"] = list } });
			reply.summary = "config " + list.Count + " settings ";
			return reply;
		}

		private Reply put_score_reply(JsonElement score)
		{
			JsonArray results = new JsonArray();
			int taken = 0;
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			lock (m_lock) {
				foreach (JsonElement entry in items(score, "scores")) {
					string user_id = text(entry, "fb_id") ?? string.Empty;
					string user_type = text(entry, "user_type") ?? text(score, "user_type") ?? string.Empty;
					string score_id = text(entry, "score_id") ?? string.Empty;
					string type_text = text(entry, "type") ?? string.Empty;
					double value, ts;
					int type;
					string success;
					if (user_id.Length == 0 || score_id.Length == 0 || !int.TryParse(type_text, out type) || type == 0
						|| !double.TryParse(text(entry, "score"), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
						|| value < 0 || value != Math.Floor(value)
						|| !double.TryParse(text(entry, "score_ts"), NumberStyles.Float, CultureInfo.InvariantCulture, out ts)) {
						// a malformed score can't get better by sending it again: drop it
						success = SUCCESS_ALREADY;
					}
					else {
						string post_id = user_id + ":" + user_type + ":" + type + ":" + score_id + ":" + Math.Round(ts, 3).ToString(CultureInfo.InvariantCulture);
						if (m_post_ids.Contains(post_id)) {
							success = SUCCESS_ALREADY;
						}
						else {
							m_post_ids.Add(post_id);
							m_scores.Add(new PostedScore { user_id = user_id, user_type = user_type, type = type, score = (long)value, day = today, post_id = post_id });
							success = SUCCESS_TRUE;
							++taken;
						}
					}
					results.Add(new JsonObject {
						["fb_id"] = user_id,
						["user_type"] = user_type,
						["score_id"] = score_id,
						["type"] = type_text,
						["success"] = success,
					});
				}
				if (taken != 0) {
					save_scores();
				}
			}
			Reply reply = signed_reply(new JsonObject { ["score"] = new JsonObject { ["scores"] = results } });
			reply.summary = "putScore " + taken + "/" + results.Count + " taken ";
			return reply;
		}

		private Reply get_score_reply(JsonElement score)
		{
			int type;
			if (!int.TryParse(text(score, "type"), out type)) {
				type = 0;
			}
			DateTime today = DateTime.UtcNow.Date;
			JsonArray results = new JsonArray();
			int found = 0;
			lock (m_lock) {
				foreach (JsonElement entry in items(score, "scores")) {
					string user_id = text(entry, "fb_id") ?? string.Empty;
					string user_type = text(entry, "user_type") ?? string.Empty;
					SortedDictionary<int, long[]> boards = new SortedDictionary<int, long[]>();
					bool known = false;
					foreach (PostedScore s in m_scores) {
						if (s.user_id != user_id || s.user_type != user_type) {
							continue;
						}
						known = true;
						if (type != 0 && s.type != type) {
							continue;
						}
						long[] board = board_of(boards, s.type);
						board[0] += s.score;
						DateTime day = DateTime.ParseExact(s.day, "yyyy-MM-dd", CultureInfo.InvariantCulture);
						int ago = (int)(today - day).TotalDays;
						if (ago >= 0 && ago < ROLLING_DAYS) {
							board[1] += s.score;
							board[2 + ROLLING_DAYS - 1 - ago] += s.score;
						}
					}
					if (known && type != 0) {
						board_of(boards, type);
					}
					JsonArray score_data = new JsonArray();
					foreach (KeyValuePair<int, long[]> pair in boards) {
						JsonArray daily = new JsonArray();
						for (int d = 0; d < ROLLING_DAYS; ++d) {
							daily.Add(pair.Value[2 + d].ToString(CultureInfo.InvariantCulture));
						}
						score_data.Add(new JsonObject {
							["score_type"] = pair.Key.ToString(CultureInfo.InvariantCulture),
							["rolling"] = pair.Value[1].ToString(CultureInfo.InvariantCulture),
							["lifetime"] = pair.Value[0].ToString(CultureInfo.InvariantCulture),
							["daily"] = daily,
						});
					}
					if (known) {
						++found;
					}
					results.Add(new JsonObject {
						["fb_id"] = user_id,
						["user_type"] = user_type,
						["success"] = known ? SUCCESS_TRUE : SUCCESS_FALSE,
						["score_data"] = score_data,
					});
				}
			}
			Reply reply = signed_reply(new JsonObject { ["score"] = new JsonObject {
				["scores"] = results,
				["type"] = type.ToString(CultureInfo.InvariantCulture),
			} });
			reply.summary = "getScore " + found + "/" + results.Count + " known ";
			return reply;
		}

		// [lifetime, rolling, daily oldest..today]
		private static long[] board_of(SortedDictionary<int, long[]> boards, int type)
		{
			long[] board;
			if (!boards.TryGetValue(type, out board)) {
				board = new long[2 + ROLLING_DAYS];
				boards.Add(type, board);
			}
			return board;
		}

		// every receipt is refused; the code goes back as sent, so it decrypts to what the game sent
		private Reply verify_reply(JsonElement verify)
		{
			Reply reply = signed_reply(new JsonObject { ["verify"] = new JsonObject {
				["code"] = text(verify, "code") ?? string.Empty,
				["status"] = "invalid",
				["uses"] = "0",
			} });
			reply.summary = "verify " + (text(verify, "product_id") ?? string.Empty) + " refused ";
			return reply;
		}

		private Reply file_reply(string name)
		{
			string path = Path.Combine(m_files_dir, name);
			if (name.Length == 0 || name.Contains("/") || name.Contains("\\") || name.StartsWith(".") || !System.IO.File.Exists(path)) {
				return error_reply(404, "404", "no file " + name);
			}
			Reply reply = new Reply();
			reply.content_type = "text/plain";
			reply.body = System.IO.File.ReadAllBytes(path);
			reply.last_modified = System.IO.File.GetLastWriteTimeUtc(path).ToString("r", CultureInfo.InvariantCulture);
			reply.summary = name + " " + reply.body.Length + " bytes ";
			return reply;
		}

		private Reply speedtest_reply(string bytes_text)
		{
			int bytes;
			if (!int.TryParse(bytes_text, out bytes) || bytes < 0) {
				bytes = SPEEDTEST_DEFAULT_BYTES;
			}
			bytes = Math.Min(bytes, SPEEDTEST_MAX_BYTES);
			Reply reply = new Reply();
			reply.content_type = "text/plain";
			reply.body = new byte[bytes];
			for (int i = 0; i < bytes; ++i) {
				reply.body[i] = (byte)'0';
			}
			reply.summary = bytes + " bytes ";
			return reply;
		}

		// {"data":{…},"key":"<13 chars>"}: md5 of the reply without its key joins data's keys under the crypt
		private Reply signed_reply(JsonObject data)
		{
			string data_json = data.ToJsonString();
			string md5 = _renleria_md5_string("{\"data\":" + data_json + "}");
			List<string> keyer = new List<string>();
			foreach (KeyValuePair<string, JsonNode> pair in data) {
				keyer.Add(pair.Key);
			}
			keyer.Add(md5);
			string key = _renleria_crypt(new_salt(), keyer.ToArray(), keyer.Count);
			if (CorruptKeys) {
				key = key.Substring(0, key.Length - 1) + (key[key.Length - 1] == 'A' ? 'B' : 'A');
			}
			Reply reply = new Reply();
			reply.body = Encoding.UTF8.GetBytes("{\"data\":" + data_json + ",\"key\":\"" + key + "\"}");
			return reply;
		}

		private static Reply error_reply(int status, string code, string message)
		{
			JsonObject err = new JsonObject { ["err"] = new JsonObject { ["code"] = code, ["message"] = message } };
			Reply reply = new Reply();
			reply.status = status;
			reply.body = Encoding.UTF8.GetBytes(err.ToJsonString());
			reply.summary = "error " + message + " ";
			return reply;
		}

		private static string new_salt()
		{
			return new string(new char[] {
				SALT_CHARS[RandomNumberGenerator.GetInt32(SALT_CHARS.Length)],
				SALT_CHARS[RandomNumberGenerator.GetInt32(SALT_CHARS.Length)],
			});
		}

		// a member as text, whether the SDK sent it as a JSON string or number
		private static string text(JsonElement obj, string name)
		{
			JsonElement value;
			if (obj.ValueKind != JsonValueKind.Object || !obj.TryGetProperty(name, out value)) {
				return null;
			}
			switch (value.ValueKind) {
			case JsonValueKind.String:
				return value.GetString();
			case JsonValueKind.Number:
				return value.GetRawText();
			default:
				return null;
			}
		}

		private static IEnumerable<JsonElement> items(JsonElement obj, string name)
		{
			JsonElement value;
			if (obj.ValueKind != JsonValueKind.Object || !obj.TryGetProperty(name, out value) || value.ValueKind != JsonValueKind.Array) {
				return new JsonElement[0];
			}
			return value.EnumerateArray();
		}

		private void load_scores()
		{
			if (m_scores_path == null || !System.IO.File.Exists(m_scores_path)) {
				return;
			}
			lock (m_lock) {
				m_scores = JsonSerializer.Deserialize<List<PostedScore>>(System.IO.File.ReadAllText(m_scores_path), s_file_options) ?? new List<PostedScore>();
				m_post_ids.Clear();
				foreach (PostedScore s in m_scores) {
					m_post_ids.Add(s.post_id);
				}
			}
		}

		private void save_scores()
		{
			if (m_scores_path == null) {
				return;
			}
			System.IO.File.WriteAllText(m_scores_path, JsonSerializer.Serialize(m_scores, s_file_options));
		}
	}
}
