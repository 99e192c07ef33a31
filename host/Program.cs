// The start: settings, the scenes, the player loop from Loading to Main, then one command a line from standard input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		const string USAGE =
			"usage: host [--data DIR] [--server URL] [--facebook FILE] [--offerwall-points N] [--ping-host HOST] [--debug] [--offline]\n" +
			"  (or the environment variables GAME_DATA_DIR, GAME_SERVER_URL, GAME_FACEBOOK_FILE, GAME_OFFERWALL_POINTS,\n" +
			"   GAME_PING_HOST, GAME_DEBUG_BUILD=1)\n" +
			"then one command a line on standard input (end of input quits):\n";

		public static int Main(string[] args)
		{
			bool offline = false;
			for (int i = 0; i < args.Length; i++)
			{
				string a = args[i];
				// The lambda shares the loop's i, so taking a value moves the loop past it. For
				// example, "--data d --debug" reads d, and the next round starts at --debug. A
				// missing value, like any unknown option, drops to the catch, which prints USAGE
				// and returns exit code 2.
				Func<string> value = () =>
				{
					if (i + 1 >= args.Length) throw new ArgumentException(a + " needs a value");
					return args[++i];
				};
				try
				{
					switch (a)
					{
						case "--data": Environment.SetEnvironmentVariable("GAME_DATA_DIR", value()); break;
						case "--server": Environment.SetEnvironmentVariable("GAME_SERVER_URL", value()); break;
						// The facebook file becomes an absolute path against the current directory
						// now, so later code that reads the variable gets the same file even if
						// the directory changes.
						case "--facebook": Environment.SetEnvironmentVariable("GAME_FACEBOOK_FILE", Path.GetFullPath(value())); break;
						case "--offerwall-points": Environment.SetEnvironmentVariable("GAME_OFFERWALL_POINTS", value()); break;
						case "--ping-host": Environment.SetEnvironmentVariable("GAME_PING_HOST", value()); break;
						case "--debug": Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", "1"); break;
						case "--offline": offline = true; break;
						case "-h": case "--help": Console.Write(USAGE + Commands.HELP + "\n"); return 0;
						default: throw new ArgumentException("unknown option " + a);
					}
				}
				catch (ArgumentException e)
				{
					Console.Error.WriteLine(e.Message);
					Console.Error.Write(USAGE);
					return 2;
				}
			}

			// The settings are read where they are used (the engine and the stand-ins); these two are the player's own.
			EngineHost.DataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string dir && dir.Length > 0 ? dir : "data";
			// Only the exact value "1" turns the debug build on, whether it comes from --debug or
			// was already in the environment.
			EngineHost.SetDebugBuild(Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1");
			// --offline sets no environment variable; it only takes effect here, after the
			// arguments are read.
			if (offline) EngineHost.SetOnline(false);

			Commands commands = new Commands();
			Commands.StartGame();
			commands.Output("started: scene " + Application.loadedLevelName + ", frame " + Time.frameCount + ", target frame rate "
				+ Application.targetFrameRate + ", data in " + EngineHost.DataPath);

			string line;
			// Reading stops at end of input or when Execute returns false; blank lines and lines
			// starting with # are skipped and not echoed.
			while ((line = Console.ReadLine()) != null)
			{
				string trimmed = line.Trim();
				if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
				commands.Output("> " + trimmed);
				if (!commands.Execute(trimmed)) break;
			}
			// A final quit runs only if no command already quit.
			if (!commands.Quitted) commands.Execute("quit");
			return 0;
		}
	}
}
