// Stand-in for the SDK's Java HTTP call on the phone (not rebuilt): the call made with HttpClient off the main thread, its result put into the native store, then the SDK's object told (offline: a connect failure, no request); a log line a call.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace RenleRiaJava
{
	[JavaClass("com.dalratec.renleria.GCUnityHttpCall")]
	public class GCUnityHttpCall
	{
		[DllImport("renleria")]
		private static extern void _renleria_set_http_call_result(int call_id, int status, string data, string headers_json);

		[DllImport("renleria")]
		private static extern void _renleria_set_http_call_error(int call_id, string code, string domain);

		private const int DEFAULT_TIMEOUT_SEC = 10;
		private const string TIMEOUT_CODE = "-1001";	// the SDK turns this one into status 408
		private const string CONNECT_CODE = "-1004";
		private const string OTHER_CODE = "-1";
		private const string CONTENT_TYPE_HEADER = "content-type";
		private const int LOG_TEXT_MAX = 400;

		internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

		// timeout in seconds; thread names the SDK action making the call; replies go to the object renleria_init named
		public static void _renleria_start_http_call(string method, string uri, string body, int timeout, int call_id, string headers_json, string thread)
		{
			HttpRequestMessage request;
			try {
				request = build_request(method, RenleRiaManagerBindings.server_uri(uri), body, headers_json);
			}
			catch (Exception e) {
				_renleria_set_http_call_error(call_id, OTHER_CODE, e.GetType().FullName);
				RenleRiaManagerBindings.send("connect_create_failed", call_id.ToString());
				return;
			}
			TimeSpan limit = TimeSpan.FromSeconds(timeout > 0 ? timeout : DEFAULT_TIMEOUT_SEC);
			string line = "[renleria java] http call " + call_id + ": " + method + " " + request.RequestUri.AbsolutePath + " " + clip(body);
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				request.Dispose();
				_renleria_set_http_call_error(call_id, CONNECT_CODE, "java.net.ConnectException");
				Console.Error.WriteLine(line + " -> connection_failed, offline");
				RenleRiaManagerBindings.send("connection_failed", call_id.ToString());
				return;
			}
			int generation = EngineHost.Generation;
			Task.Run(() => run(request, limit, call_id, line, generation));
		}

		private static string clip(string text)
		{
			text = text ?? string.Empty;
			return text.Length <= LOG_TEXT_MAX ? text : text.Substring(0, LOG_TEXT_MAX) + "...";
		}

		private static HttpRequestMessage build_request(string method, string uri, string body, string headers_json)
		{
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), uri);
			Dictionary<string, string> headers = new Dictionary<string, string>();
			if (!string.IsNullOrEmpty(headers_json)) {
				foreach (JsonProperty p in JsonDocument.Parse(headers_json).RootElement.EnumerateObject()) {
					headers[p.Name.ToLowerInvariant()] = p.Value.ToString();
				}
			}
			if (!string.IsNullOrEmpty(body) || method == "POST" || method == "PUT" || method == "PATCH") {
				request.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body ?? string.Empty));
			}
			foreach (KeyValuePair<string, string> pair in headers) {
				if (pair.Key == CONTENT_TYPE_HEADER) {
					if (request.Content != null) {
						request.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
					}
				}
				else {
					request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
				}
			}
			return request;
		}

		// a call still running when the game restarts (EngineHost.Reset: a new process) ends with the old process
		private static async Task run(HttpRequestMessage request, TimeSpan limit, int call_id, string line, int generation)
		{
			string reply;
			Action store;
			using (CancellationTokenSource cts = new CancellationTokenSource(limit)) {
				try {
					using (HttpResponseMessage response = await Client.SendAsync(request, cts.Token)) {
						byte[] data = await response.Content.ReadAsByteArrayAsync(cts.Token);
						string text = Encoding.UTF8.GetString(data);
						int status = (int)response.StatusCode;
						string headers = headers_of(response);
						store = () => _renleria_set_http_call_result(call_id, status, text, headers);
						line += " -> " + status + " " + clip(text);
					}
					reply = "http_call_finished";
				}
				catch (OperationCanceledException) {
					store = () => _renleria_set_http_call_error(call_id, TIMEOUT_CODE, "java.net.SocketTimeoutException");
					reply = "connection_failed";
				}
				catch (HttpRequestException e) when (e.InnerException is SocketException) {
					store = () => _renleria_set_http_call_error(call_id, CONNECT_CODE, "java.net.ConnectException");
					reply = "connection_failed";
				}
				catch (Exception e) {
					string name = e.GetType().FullName;
					store = () => _renleria_set_http_call_error(call_id, OTHER_CODE, name);
					reply = "connection_failed";
				}
				finally {
					request.Dispose();
				}
			}
			if (generation != EngineHost.Generation) return;
			store();
			// the phone's log (standard error, as the native library's), written from this worker thread
			Console.Error.WriteLine(reply == "http_call_finished" ? line : line + " -> " + reply);
			RenleRiaManagerBindings.send(reply, call_id.ToString());
		}

		// {"name":"value"} with lower-case names, repeated values joined
		private static string headers_of(HttpResponseMessage response)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) {
				headers[h.Key.ToLowerInvariant()] = string.Join(", ", h.Value);
			}
			foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) {
				headers[h.Key.ToLowerInvariant()] = string.Join(", ", h.Value);
			}
			return JsonSerializer.Serialize(headers);
		}
	}
}
