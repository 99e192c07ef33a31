// Start of the SDK's server stand-in: --port N (default 8085), --settings FILE, --files DIR, --scores FILE (keeps posted scores).
using System;
using System.Threading;

namespace RenleRiaServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8085;
			string settings = null, files = null, scores = null;
			for (int i = 0; i < args.Length; ++i) {
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i]) {
				case "--port":
					if (!int.TryParse(value, out port)) {
						return usage();
					}
					break;
				case "--settings":
					settings = value;
					break;
				case "--files":
					files = value;
					break;
				case "--scores":
					scores = value;
					break;
				default:
					return usage();
				}
				if (value == null) {
					return usage();
				}
				++i;
			}

			Server server = new Server(settings, files, scores);
			server.Start(port);
			Console.WriteLine("listening on " + server.Url + "/");

			ManualResetEventSlim done = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => done.Set();
			done.Wait();
			server.Stop();
			return 0;
		}

		private static int usage()
		{
			Console.Error.WriteLine("usage: server [--port N] [--settings FILE] [--files DIR] [--scores FILE]");
			return 2;
		}
	}
}
