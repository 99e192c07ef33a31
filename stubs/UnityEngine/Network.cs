// Stand-in for the Unity engine (not rebuilt): Ping (always to GAME_PING_HOST, simulated) and WWW (a real HTTP request on a worker thread).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class Ping
	{
		const double LATENCY = 0.03;
		readonly double m_done_at;
		readonly bool m_online;

		// The address the code names is never contacted: GAME_PING_HOST (default this machine) stands for it.
		public Ping(string address)
		{
			string host = Environment.GetEnvironmentVariable("GAME_PING_HOST");
			ip = string.IsNullOrEmpty(host) ? "127.0.0.1" : host;
			m_online = Application.internetReachability != NetworkReachability.NotReachable;
			m_done_at = Time.s_real + LATENCY;
		}
		public string ip { get; }
		public bool isDone { get { return !m_online || Time.s_real >= m_done_at; } }
		/// <summary>
		/// Once done, this always reports 30 ms, whereas Unity's Ping measures the real round trip;
		/// when offline it is done at once and reports -1.
		/// </summary>
		public int time { get { return !m_online ? -1 : isDone ? (int)(LATENCY * 1000) : -1; } }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_task;
		volatile bool m_done;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_task = Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null) req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (KeyValuePair<string, string> h in headers)
							if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (HttpResponseMessage resp = await s_client.SendAsync(req))
					{
						bytes = await resp.Content.ReadAsByteArrayAsync();
						Dictionary<string, string> rh = new Dictionary<string, string>();
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
						rh["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
						responseHeaders = rh;
						if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
				catch (Exception e) { error = e.Message; bytes = new byte[0]; }
				finally { m_done = true; }
			});
		}

		public string url { get; }
		public bool isDone { get { return m_done; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text { get { return m_done && bytes != null ? System.Text.Encoding.UTF8.GetString(bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		/// <summary>
		/// Dispose does nothing here, so the request keeps running on its worker, whereas Unity's
		/// WWW stops its download when disposed.
		/// </summary>
		public void Dispose() { }
	}
}
