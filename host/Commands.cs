// The start's commands: frames, time, touches, clicks, contacts, keys, tilt, network, pause/quit, and looking at the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// One command a line (see <see cref="HELP"/>). Each result line goes to <see cref="Output"/>; what the game
	/// logs goes to EngineHost.Log. Nothing here decides a game rule: it only plays the player's and the device's part.
	/// </summary>
	public class Commands
	{
		/// <summary>
		/// Help prints this text one line per '\n'; each line is a command's usage followed by what
		/// it does.
		/// </summary>
		public const string HELP =
			"run N            run N frames\n" +
			"wait S           run S seconds of game time\n" +
			"sleep S          run frames at the frame rate for S seconds of real time (the clock the SDK's timers read; replies from the server arrive)\n" +
			"touch PATH [x y z]  a finger down and up on the object (its collider, at the point; default its position)\n" +
			"drag PATH DX DY [N]  a finger down on the object, moved DX, DY screen pixels over N frames (default 6), then up\n" +
			"click PATH       an NGUI press and click on the object (touch, drag, click: only on what is on screen)\n" +
			"trigger PATH OTHER  OnTriggerEnter(OTHER's collider) sent to the object\n" +
			"collide PATH OTHER  OnCollisionEnter(contact with OTHER) sent to the object\n" +
			"slide PATH V     drag the NGUI slider on the object to V (0..1)\n" +
			"select PATH ITEM pick ITEM (the rest of the line) in the popup list on the object\n" +
			"key back|menu    the device's back or menu key\n" +
			"tilt X Y Z       the device's acceleration (stays until the next tilt; 0 0 -1 is at rest)\n" +
			"offline | online the network\n" +
			"pause | resume   the app goes to the background (no frame runs, no input reaches it) and comes back\n" +
			"quit             the app quits (saves), the start ends\n" +
			"show PATH        the object's components and their fields\n" +
			"find NAME        the paths of the objects whose name contains NAME\n" +
			"prefs [PREFIX]   the PlayerPrefs (those whose key starts with PREFIX), sorted\n" +
			"ads nofill valnero|chartboost|none  the ad network that has no ad to fill requests (none: both fill)\n" +
			"ads reward coins|dozer_dollars N  the reward the ad SDK gives with its next content shown\n" +
			"ads review later|never|rate  the player's answer to the next review prompt (default later)\n" +
			"sdklog LEVEL     the SDK's log level: Off, General_Critical, Error_Warning, Debug, Trace (its lines go to standard error)\n" +
			"PATH: /Root/Child/... or a name; inactive objects are found too; in double quotes it may hold spaces (\"/Main Camera\").";

		/// <summary>
		/// Used by Show and Format to read instance fields whatever their access.
		/// </summary>
		const BindingFlags INSTANCE = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>Where each result line goes (default: standard output).</summary>
		public Action<string> Output = Console.WriteLine;

		/// <summary>True once the game quit (the quit command, or the game called Application.Quit).</summary>
		public bool Quitted { get; private set; }

		/// <summary>Registers the scenes, loads "Loading" and runs frames until "Main" is loaded and started.</summary>
		public static void StartGame(int max_frames = 600)
		{
			Scenes.Register();
			EngineHost.LoadLevel(Scenes.LOADING);
			// Gives up after max_frames so a start that never reaches Main still returns, with
			// Main not loaded.
			int frames = 0;
			while (Application.loadedLevelName != Scenes.MAIN && frames < max_frames)
			{
				EngineHost.Frame();
				frames++;
			}
			// Main's Start (Main.initialize) runs in the first frame of the scene.
			if (Application.loadedLevelName == Scenes.MAIN) EngineHost.Frame();
		}

		/// <summary>Runs one command line; false when the start should end (quit).</summary>
		public bool Execute(string line)
		{
			// Once quit, every further line returns false without running.
			if (Quitted) return false;
			line = (line ?? string.Empty).Trim();
			// Blank lines and lines starting with # are skipped but keep the start going.
			if (line.Length == 0 || line.StartsWith("#")) return true;
			// The line is not empty after Trim, so Words gives at least one word and args[0]
			// exists.
			string[] args = Words(line);
			string command = args[0].ToLowerInvariant();
			try
			{
				// While paused, player input fails with a message; time, network and inspection
				// commands still run.
				if (EngineHost.Paused && Array.IndexOf(PLAYER_INPUT, command) >= 0)
					throw new CommandError("the app is in the background (pause): " + command + " reaches nothing until resume");
				// For these commands a third word can only be part of an unquoted path: click
				// /Main Camera fails and suggests "/Main Camera".
				if (args.Length > 2 && Array.IndexOf(ONE_PATH, command) >= 0)
					throw new CommandError(command + " takes one PATH: write a path with spaces in double quotes (\"" + string.Join(" ", args, 1, args.Length - 1) + "\")");
				// Missing numbers take the defaults passed here: run 1 frame, wait and sleep 1
				// second, drag over 6 frames, tilt z of -1.
				switch (command)
				{
					case "run": Run(Int(args, 1, 1)); break;
					case "wait": Wait(Float(args, 1, 1f)); break;
					case "sleep": Sleep(Float(args, 1, 1f)); break;
					case "touch": Touch(args); break;
					case "drag": Drag(Arg(args, 1), Float(args, 2, 0f), Float(args, 3, 0f), Int(args, 4, 6)); break;
					case "click": Click(Arg(args, 1)); break;
					case "trigger": Contact(Arg(args, 1), Arg(args, 2), false); break;
					case "collide": Contact(Arg(args, 1), Arg(args, 2), true); break;
					case "slide": Slide(Arg(args, 1), Float(args, 2, 0f)); break;
					// Every word after the path is joined with single spaces into the item; with
					// no such word the item is empty.
					case "select": Select(Arg(args, 1), string.Join(" ", args, 2, Math.Max(0, args.Length - 2))); break;
					case "key": Key(Arg(args, 1)); break;
					case "tilt": Tilt(Float(args, 1, 0f), Float(args, 2, 0f), Float(args, 3, -1f)); break;
					case "offline": EngineHost.SetOnline(false); Output("network: offline"); break;
					case "online": EngineHost.SetOnline(true); Output("network: online"); break;
					case "pause": EngineHost.Pause(true); Output("paused"); break;
					case "resume": EngineHost.Pause(false); Output("resumed"); break;
					// Returns false at once, so the quit check below is not reached.
					case "quit": Quit(); return false;
					case "show": Show(Arg(args, 1)); break;
					case "find": Find(Arg(args, 1)); break;
					case "prefs": Prefs(args.Length > 1 ? args[1] : ""); break;
					case "ads": Ads(args); break;
					case "sdklog": SdkLog(Arg(args, 1)); break;
					case "help": foreach (string h in HELP.Split('\n')) Output(h); break;
					default: Output("unknown command: " + command + " (help lists them)"); break;
				}
			}
			catch (CommandError e)
			{
				// Expected mistakes print only their message.
				Output("error: " + e.Message);
			}
			catch (Exception e)
			{
				// Any other exception prints in full, with its stack, and the start goes on.
				Output("error: " + e);
			}
			// The game may call Application.Quit during any command's frames; the quit then runs
			// here once and the start ends.
			if (EngineHost.QuitRequested && !Quitted)
			{
				Output("the game asked to quit");
				Quit();
				return false;
			}
			return true;
		}

		// What the player does to the game: nothing of it reaches an app in the background.
		static readonly string[] PLAYER_INPUT = { "touch", "drag", "click", "trigger", "collide", "slide", "select", "key", "tilt" };

		/// <summary>
		/// These commands take nothing after their path, so extra words can be checked by count.
		/// </summary>
		static readonly string[] ONE_PATH = { "click", "show", "find" };

		/// <summary>
		/// Thrown for mistakes in a command line; Execute prints only its message.
		/// </summary>
		class CommandError : Exception { public CommandError(string message) : base(message) { } }

		// The line's words; a word in double quotes may hold spaces ("/Main Camera").
		static string[] Words(string line)
		{
			List<string> words = new List<string>();
			// A quoted word gives its inside without quotes, any other run of non-spaces gives
			// itself: show "/Main Camera" gives show and /Main Camera.
			foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|\\S+"))
				words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Value);
			return words.ToArray();
		}

		static string Arg(string[] args, int i)
		{
			// Names the missing position: "drag: missing argument 1".
			if (i >= args.Length) throw new CommandError(args[0] + ": missing argument " + i);
			return args[i];
		}

		static int Int(string[] args, int i, int fallback)
		{
			// An absent argument takes the fallback; a present but malformed one is an error and
			// never falls back.
			if (i >= args.Length) return fallback;
			int v;
			if (!int.TryParse(args[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) throw new CommandError("not a whole number: " + args[i]);
			return v;
		}

		static float Float(string[] args, int i, float fallback)
		{
			if (i >= args.Length) return fallback;
			float v;
			if (!float.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) throw new CommandError("not a number: " + args[i]);
			return v;
		}

		// ---- Time

		void Run(int frames)
		{
			// While the host is away no frame runs, so game time is reported unchanged.
			if (EngineHost.Away) { Output("paused: no frame runs until resume, game time " + GameTime()); return; }
			// Stops early when the game asks to quit during the frames.
			for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) EngineHost.Frame();
			Output("ran " + frames + " frames, game time " + GameTime());
		}

		void Wait(float seconds)
		{
			if (EngineHost.Away) { Output("paused: no game time passes until resume, game time " + GameTime()); return; }
			EngineHost.RunSeconds(seconds);
			Output("waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s, game time " + GameTime());
		}

		static string GameTime() { return Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s"; }

		void Sleep(float seconds)
		{
			// Paces frames to real time: after n frames the target elapsed time is n/rate, and a
			// frame that is ahead sleeps the difference. At 30 fps, 3 frames done at 0.05 s sleep
			// 0.1 - 0.05 = 0.05 s.
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			// An unset (zero or negative) target frame rate counts as 30.
			int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			long frames = 0;
			// No pause check here: frames run in the background too, so the SDK's real-time clocks
			// and server replies move on.
			while (watch.Elapsed.TotalSeconds < seconds && !EngineHost.QuitRequested)
			{
				EngineHost.Frame();
				frames++;
				double ahead = frames / (double)rate - watch.Elapsed.TotalSeconds;
				if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
			Output("slept " + seconds.ToString(CultureInfo.InvariantCulture) + " s of real time" + (EngineHost.Paused ? " in the background" : string.Empty) + ", game time " + GameTime());
		}

		void SdkLog(string level)
		{
			RenleRia.Utility.GCLogging.Levels value;
			// The level name is matched ignoring case.
			if (!Enum.TryParse(level, true, out value)) throw new CommandError("not an SDK log level: " + level);
			RenleRia.Utility.GCLogging.LogLevel = value;
			Output("SDK log level " + value);
		}

		// ---- The player's input

		void Touch(string[] args)
		{
			GameObject go = Resolve(Arg(args, 1));
			Vector3 point = go.transform.position;
			// The point replaces the object's position only when x, y and z are all given; with
			// one or two of them the position is used.
			if (args.Length >= 5) point = new Vector3(Float(args, 2, 0f), Float(args, 3, 0f), Float(args, 4, 0f));
			Finger(go, point, Vector2.zero, 0);
			Output("touched " + PathOf(go) + " at " + Format(point));
		}

		void Drag(string path, float dx, float dy, int frames)
		{
			GameObject go = Resolve(path);
			// The offset is spread evenly over the moves: dx 60 over 6 frames is 10 pixels a
			// frame. Zero or negative frame counts act as 1.
			Finger(go, go.transform.position, new Vector2(dx / Math.Max(frames, 1), dy / Math.Max(frames, 1)), Math.Max(frames, 1));
			Output("dragged " + PathOf(go) + " by " + Format(new Vector2(dx, dy)));
		}

		// A finger down on the object's collider at the point, moved `step` screen pixels in each of `moves` frames, then up.
		static void Finger(GameObject go, Vector3 point, Vector2 step, int moves)
		{
			// A target that is not on screen throws before any touch is set, so a refused tap
			// changes nothing.
			Collider collider = OnScreen(go);
			Vector2 start = ScreenPoint(point);
			// The hovered object is cleared so NGUI picks its target from the touch, and the
			// raycast hit makes the touch land on this collider at the point.
			UICamera.hoveredObject = null;
			Physics.SetRaycastHit(collider, point);
			try
			{
				// Began, each Moved and Ended run in separate frames; the position at move i is
				// start + step * i.
				Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = start, phase = TouchPhase.Began, tapCount = 1 });
				EngineHost.Frame();
				for (int i = 1; i <= moves; i++)
				{
					Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = start + step * i, deltaPosition = step, phase = TouchPhase.Moved, tapCount = 1 });
					EngineHost.Frame();
				}
				Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = start + step * moves, phase = TouchPhase.Ended, tapCount = 1 });
				EngineHost.Frame();
			}
			finally
			{
				// Runs even when a frame throws, so no finger or raycast hit carries over to the
				// next command.
				Input.SetTouches();
				Physics.ClearRaycastHit();
			}
		}

		// Menus slides its screens, 5 apart, along x: the one in view lies within this distance of the camera's x.
		// (The NGUI interface has its own camera: its screens follow the current screen through their bindings.)
		const float VIEW_HALF_WIDTH = 2.5f;

		/// <summary>
		/// The object's collider when a tap on the phone could reach it: active, its collider on, not hidden by a visibility
		/// binding (its own or a parent's), on the screen in view. Otherwise the command says so and nothing happens.
		/// </summary>
		static Collider OnScreen(GameObject go)
		{
			Collider collider = go.GetComponent<Collider>();
			bool hidden = false, slid = false;
			// Walks from the object to its root: any invisible binding on the way hides it, and
			// any Menus on the way puts it on a sliding screen.
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				hidden |= t.GetComponent<NguiVisibilityBinding>() is NguiVisibilityBinding view && !view.Visible;
				slid |= t.GetComponent<Menus>() != null;
			}
			Camera camera = Camera.main;
			// Reasons are checked in this order. A sliding object at x 5 with the camera at x 0 is
			// 5 > 2.5 away, out of view; with no main camera, x 0 is used.
			string why = !go.activeInHierarchy ? "not active" : collider == null ? "no collider" : !collider.enabled || hidden ? "hidden"
				: slid && Mathf.Abs(go.transform.position.x - (camera != null ? camera.transform.position.x : 0f)) > VIEW_HALF_WIDTH ? "its screen is out of view" : null;
			if (why != null) throw new CommandError(PathOf(go) + " is not on screen (" + why + "): a tap can't reach it");
			return collider;
		}

		static Vector2 ScreenPoint(Vector3 world)
		{
			Camera camera = Camera.main;
			if (camera != null)
			{
				Vector3 p = camera.WorldToScreenPoint(world);
				// A point that maps to NaN or infinity falls back to the screen's centre.
				if (!float.IsNaN(p.x) && !float.IsNaN(p.y) && !float.IsInfinity(p.x) && !float.IsInfinity(p.y)) return new Vector2(p.x, p.y);
			}
			return new Vector2(Screen.width / 2f, Screen.height / 2f);
		}

		void Click(string path)
		{
			GameObject go = Resolve(path);
			// Called only to refuse a click on something not on screen; the collider it returns is
			// not needed.
			OnScreen(go);
			// The path is read before the click, which may move or destroy the object.
			string clicked = PathOf(go);
			UICamera.hoveredObject = go;
			try
			{
				// Press, release and click are sent with no frame between them; one frame then
				// runs so their effects settle.
				go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				EngineHost.Frame();
			}
			finally
			{
				UICamera.hoveredObject = null;
			}
			Output("clicked " + clicked);
		}

		void Contact(string path, string other_path, bool collision)
		{
			GameObject go = Resolve(path);
			GameObject other = Resolve(other_path);
			// Only the other object needs a collider, and neither object is checked for being on
			// screen.
			Collider other_collider = other.GetComponent<Collider>();
			if (other_collider == null) throw new CommandError(PathOf(other) + " has no collider");
			string names = PathOf(go) + " with " + PathOf(other);
			// The message needs no receiver, so an object without a handler still reports the
			// contact.
			if (collision) go.SendMessage("OnCollisionEnter", new Collision(other_collider), SendMessageOptions.DontRequireReceiver);
			else go.SendMessage("OnTriggerEnter", other_collider, SendMessageOptions.DontRequireReceiver);
			EngineHost.Frame();
			Output((collision ? "collided " : "triggered ") + names);
		}

		void Slide(string path, float value)
		{
			GameObject go = Resolve(path);
			UISlider slider = go.GetComponent<UISlider>();
			if (slider == null) throw new CommandError(PathOf(go) + " has no slider");
			UICamera.hoveredObject = go;
			try
			{
				// The value is set while the slider counts as hovered, as during a drag; the
				// output reads back the value the slider holds.
				slider.sliderValue = value;
				EngineHost.Frame();
			}
			finally
			{
				UICamera.hoveredObject = null;
			}
			Output("slid " + PathOf(go) + " to " + Format(slider.sliderValue));
		}

		void Select(string path, string item)
		{
			GameObject go = Resolve(path);
			UIMultiPopupList list = go.GetComponent<UIMultiPopupList>();
			if (list == null) throw new CommandError(PathOf(go) + " has no popup list");
			// Only activity is checked here, not whether the list is on screen.
			if (!go.activeInHierarchy) throw new CommandError(PathOf(go) + " is not active, its list can't be opened");
			// The item must match an entry exactly, case included; the error lists the entries.
			if (!list.items.Contains(item)) throw new CommandError("no item \"" + item + "\" in " + PathOf(go) + ": " + string.Join(" | ", list.items));
			// A purchase is made in the store only: the start takes no part in the debug menu's purchase cheat.
			if (item.StartsWith("Purchase")) throw new CommandError("\"" + item + "\" grants a purchase without the store: the start does not select it");
			// The selection setter sends OnSelectionChange only on a change, so picking the
			// current item sends nothing.
			list.selection = item;
			EngineHost.Frame();
			Output("selected " + item + " in " + PathOf(go));
		}

		void Key(string name)
		{
			switch (name.ToLowerInvariant())
			{
				// The back key is sent as Escape released.
				case "back": Input.SetKeyUp(KeyCode.Escape); break;
				case "menu": Input.SetKeyUp(KeyCode.Menu); break;
				default: throw new CommandError("key back or key menu");
			}
			EngineHost.Frame();
			Output("key " + name.ToLowerInvariant());
		}

		void Tilt(float x, float y, float z)
		{
			// The acceleration stays set after this command until the next tilt.
			Input.SetAcceleration(new Vector3(x, y, z));
			EngineHost.Frame();
			Output("acceleration " + Format(new Vector3(x, y, z)));
		}

		// The ad networks' side of the device: their fill, the reward they give, the player's answer to a native prompt.
		void Ads(string[] args)
		{
			string what = Arg(args, 1).ToLowerInvariant();
			string value = Arg(args, 2).ToLowerInvariant();
			if (what == "nofill" && (value == "valnero" || value == "chartboost" || value == "none"))
			{
				// Both flags are set each time, so at most one network is without fill: valnero
				// starves ValneRo, chartboost starves Chartboost, none starves neither.
				ValneRo.ValneRoManager.set_no_fill(value == "valnero");
				ChartBoostAndroid.set_no_fill(value == "chartboost");
			}
			else if (what == "reward" && (value == "coins" || value == "dozer_dollars"))
				ValneRo.ValneRoManager.give_reward_with_next_content(value, Int(args, 3, 1));
			else if (what == "review" && (value == "later" || value == "never" || value == "rate"))
				EtceteraAndroid.answer_next_review(value);
			else
				throw new CommandError("ads nofill valnero|chartboost|none, ads reward coins|dozer_dollars N, ads review later|never|rate");
			// Echoes the command's words after "ads".
			Output("ads: " + string.Join(" ", args, 1, args.Length - 1));
		}

		void Quit()
		{
			// A second call, by the quit command or after the game's own quit, does nothing.
			if (Quitted) return;
			Quitted = true;
			EngineHost.Quit();
			Output("quit: the game is saved in " + EngineHost.DataPath);
		}

		// ---- Looking at the scene

		/// <summary>Every object of the scene, inactive ones too (prefabs left out).</summary>
		public static List<GameObject> AllObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			HashSet<GameObject> seen = new HashSet<GameObject>();
			// Finds roots from active objects first; the seen set keeps each root once, and
			// inactive roots come after them.
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			{
				Transform root = t.root;
				if (seen.Add(root.gameObject)) roots.Add(root.gameObject);
			}
			foreach (GameObject root in InactiveRoots())
				if (seen.Add(root)) roots.Add(root);
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots)
				Collect(root.transform, all);
			return all;
		}

		static List<GameObject> InactiveRoots()
		{
			// The engine keeps every object in one list; inactive roots are only reachable there.
			FieldInfo f = typeof(EngineHost).GetField("s_objects", BindingFlags.Static | BindingFlags.NonPublic);
			List<GameObject> roots = new List<GameObject>();
			if (f == null) return roots;
			foreach (object o in (IEnumerable)f.GetValue(null))
			{
				GameObject go = o as GameObject;
				if (go == null || go.transform.parent != null) continue;
				// Prefab roots are kept out so that only scene objects are listed.
				if (s_prefab_flag != null && (bool)s_prefab_flag.GetValue(go)) continue;
				roots.Add(go);
			}
			return roots;
		}

		static readonly FieldInfo s_prefab_flag = typeof(GameObject).GetField("m_prefab", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// An object counts as a prefab when it or any ancestor carries the prefab flag.
		/// </summary>
		static bool IsPrefab(GameObject go)
		{
			if (s_prefab_flag == null) return false;
			for (Transform t = go.transform; t != null; t = t.parent)
				if ((bool)s_prefab_flag.GetValue(t.gameObject)) return true;
			return false;
		}

		/// <summary>
		/// Depth first, each parent before its children: the scene order that find and #N rely on.
		/// </summary>
		static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform child in t) Collect(child, list);
		}

		public static string PathOf(GameObject go)
		{
			StringBuilder sb = new StringBuilder();
			// Prepends each name up to the root: B under A gives /A/B.
			for (Transform t = go.transform; t != null; t = t.parent) sb.Insert(0, "/" + t.name);
			return sb.ToString();
		}

		/// <summary>
		/// An object by path ("/A/B", "A/B" anywhere, or a name), active ones first, then inactive ones. "PATH#N" is the
		/// N-th object of that path (as find lists them), for copies that share a name.
		/// </summary>
		public static GameObject Resolve(string path)
		{
			int index = 0;
			int hash = path.LastIndexOf('#');
			// Only a number after the last # is taken as an index: Coin#2 is the second Coin,
			// while a name with # followed by other text stays whole, and hash > 0 keeps a leading
			// #.
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out index)) path = path.Substring(0, hash);
			// Without an index the engine's own Find is tried first, then the scan below, which
			// reaches inactive objects.
			if (index == 0)
			{
				GameObject found = GameObject.Find(path);
				if (found != null) return found;
			}
			List<GameObject> matches = Matches(path);
			if (index == 0 && matches.Count > 0) return matches[0];
			// Indexes count from 1 in Matches' order; #0 acts as no index, and an index past the
			// count is an error.
			if (index >= 1 && index <= matches.Count) return matches[index - 1];
			throw new CommandError("no object " + path + (index > 0 ? "#" + index : string.Empty));
		}

		/// <summary>Every object of the scene in scene order, active ones first.</summary>
		static List<GameObject> ActiveFirst()
		{
			List<GameObject> all = AllObjects();
			// Each FindAll keeps the scene order, so actives come first and both groups stay in
			// order.
			List<GameObject> ordered = all.FindAll(go => go.activeInHierarchy);
			ordered.AddRange(all.FindAll(go => !go.activeInHierarchy));
			return ordered;
		}

		/// <summary>The objects at that path, in scene order, active ones first.</summary>
		static List<GameObject> Matches(string path)
		{
			// A path starting with / must equal the full path; any other must end the full path
			// after a slash, so B matches /A/B but not /A/XB.
			return ActiveFirst().FindAll(go => path.StartsWith("/") ? PathOf(go) == path : PathOf(go).EndsWith("/" + path));
		}

		void Find(string name)
		{
			int count = 0;
			Dictionary<string, int> seen = new Dictionary<string, int>();
			List<GameObject> ordered = ActiveFirst();
			Dictionary<string, int> totals = new Dictionary<string, int>();
			foreach (GameObject go in ordered)
			{
				string path = PathOf(go);
				// Counts every object per full path, so the #N shown below numbers copies the same
				// way Resolve does.
				totals[path] = totals.TryGetValue(path, out int n) ? n + 1 : 1;
			}
			foreach (GameObject go in ordered)
			{
				// Matches a case-insensitive substring of the object's own name, not its whole
				// path.
				if (go.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0) continue;
				string path = PathOf(go);
				// Objects sharing a path share a name, so they all match and nth is each one's
				// place among them.
				int nth = seen[path] = seen.TryGetValue(path, out int k) ? k + 1 : 1;
				Output(path + (totals[path] > 1 ? "#" + nth : string.Empty) + "  at " + Format(go.transform.position)
					+ (go.activeInHierarchy ? string.Empty : "  (inactive)"));
				count++;
			}
			if (count == 0) Output("no object named like " + name);
		}

		void Show(string path)
		{
			GameObject go = Resolve(path);
			Output(PathOf(go) + (go.activeInHierarchy ? string.Empty : "  (inactive)") + "  tag=" + go.tag + " layer=" + go.layer
				+ " position=" + Format(go.transform.position) + " children=" + go.transform.childCount);
			foreach (Component c in go.GetComponents<Component>())
			{
				// Null entries (components whose script is missing) and the transform are skipped.
				if (c == null || c is Transform) continue;
				Type type = c.GetType();
				string state = c is Behaviour b ? (b.enabled ? string.Empty : " (disabled)") : string.Empty;
				Output("  " + type.Name + state);
				HashSet<string> done = new HashSet<string>();
				// Walks base types down to the engine's classes, so only the game's own fields are
				// listed, each name once.
				for (Type t = type; t != null && t.Namespace != "UnityEngine" && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(INSTANCE | BindingFlags.DeclaredOnly))
					{
						if (f.IsStatic || f.Name.Contains("<")) continue;
						// Property fields are shown under the name the views bind, private or not.
						if (IsProperty(f.FieldType))
						{
							string bound = BoundName(f.Name);
							if (done.Add(bound)) Output("    " + bound + " = " + Value(() => f.GetValue(c)));
							continue;
						}
						// Other instance fields are shown only when public or marked
						// SerializeField, as the inspector shows them.
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) || !done.Add(f.Name)) continue;
						Output("    " + f.Name + " = " + Value(() => f.GetValue(c)));
					}
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Constants and delegate fields, events included, are left out.
						if (f.IsLiteral || f.Name.Contains("<") || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						if (IsProperty(f.FieldType))
						{
							string bound = BoundName(f.Name);
							if (done.Add(bound)) Output("    static " + bound + " = " + Value(() => f.GetValue(null)));
							continue;
						}
						if (!f.IsPublic || !done.Add(f.Name)) continue;
						Output("    static " + f.Name + " = " + Value(() => f.GetValue(null)));
					}
					foreach (PropertyInfo p in t.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly))
					{
						// Indexers, properties without a getter and property-typed ones are
						// skipped.
						if (p.GetIndexParameters().Length > 0 || p.GetGetMethod() == null || IsProperty(p.PropertyType) || !done.Add(p.Name)) continue;
						Output("    static " + p.Name + " = " + Value(() => p.GetValue(null, null)));
					}
				}
				// Engine components stop the walk above at once, so their public instance fields
				// are listed here instead.
				if (type.Namespace == "UnityEngine" || type.Namespace == null && type.Assembly == typeof(GameObject).Assembly && !(c is MonoBehaviour))
					foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
						Output("    " + f.Name + " = " + Value(() => f.GetValue(c)));
			}
		}

		static bool IsProperty(Type t) { return typeof(EZData.Property).IsAssignableFrom(t); }

		/// <summary>"_privatePlayerCoinsProperty" is shown as PlayerCoins, the name the views bind.</summary>
		static string BoundName(string field)
		{
			// "_privatePlayerCoinsProperty" loses "_private", then "Property", giving PlayerCoins;
			// "_score" just loses its underscore.
			string name = field.StartsWith("_private") ? field.Substring("_private".Length) : field.TrimStart('_');
			return name.EndsWith("Property") ? name.Substring(0, name.Length - "Property".Length) : name;
		}

		static string Value(Func<object> get)
		{
			// A getter that throws is shown as <TypeName>, taking the inner exception when
			// reflection wraps one.
			try { return Format(get()); }
			catch (Exception e) { return "<" + (e.InnerException ?? e).GetType().Name + ">"; }
		}

		/// <summary>A short text for a value: objects by name, numbers invariant, lists by their first items.</summary>
		public static string Format(object v)
		{
			if (v is UnityEngine.Object uo)
			{
				// A destroyed engine object compares equal to null while its reference is not
				// null, which tells the two cases apart.
				if (!uo) return (object)uo == null ? "null" : "null (destroyed)";
				if (uo is Component comp) return PathOf(comp.gameObject) + " (" + uo.GetType().Name + ")";
				if (uo is GameObject g) return PathOf(g) + (IsPrefab(g) ? " (prefab)" : string.Empty);
				return uo.name + " (" + uo.GetType().Name + ")";
			}
			if (v == null) return "null";
			// Strings over 80 characters keep 77 plus "...", 80 in all; newlines show as \n so the
			// value stays on one line.
			if (v is string s) return "\"" + (s.Length > 80 ? s.Substring(0, 77) + "..." : s).Replace("\n", "\\n") + "\"";
			if (v is EZData.Property prop) return Format(prop.GetValueObject());
			if (v is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
			if (v is double d) return d.ToString("0.###", CultureInfo.InvariantCulture);
			if (v is Vector3 v3) return "(" + Format(v3.x) + ", " + Format(v3.y) + ", " + Format(v3.z) + ")";
			if (v is Vector2 v2) return "(" + Format(v2.x) + ", " + Format(v2.y) + ")";
			// Numbers use the invariant culture, so 1.5 never prints as 1,5.
			if (v is IFormattable fo && (v.GetType().IsPrimitive || v.GetType().IsEnum || v is decimal || v is DateTime)) return fo.ToString(null, CultureInfo.InvariantCulture);
			if (v is bool || v.GetType().IsEnum) return v.ToString();
			// Dictionaries show only their count.
			if (v is IDictionary dict) return "{" + dict.Count + " entries}";
			if (v is IEnumerable list)
			{
				List<string> items = new List<string>();
				int n = 0;
				foreach (object item in list)
				{
					// Lists show their full count and their first four items: six items give "[6]
					// a, b, c, d, ...".
					if (n < 4) items.Add(Format(item));
					n++;
				}
				return "[" + n + "] " + string.Join(", ", items) + (n > 4 ? ", ..." : string.Empty);
			}
			Type t = v.GetType();
			// Serializable classes show at most six fields, skipping infinite floats and
			// int.MaxValue.
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive)
			{
				List<string> parts = new List<string>();
				foreach (FieldInfo fi in t.GetFields(INSTANCE))
				{
					object fv = fi.GetValue(v);
					if (fv is float ff && float.IsInfinity(ff) || fv is int fint && fint == int.MaxValue) continue;
					parts.Add(fi.Name + ":" + Format(fv));
					if (parts.Count >= 6) break;
				}
				return t.Name + " {" + string.Join(", ", parts) + "}";
			}
			return v.ToString();
		}

		void Prefs(string prefix)
		{
			SortedDictionary<string, string> all = new SortedDictionary<string, string>(StringComparer.Ordinal);
			// The engine's pref store is read by reflection; if it can't be reached, the command
			// says so and lists nothing.
			PropertyInfo store = typeof(PlayerPrefs).GetProperty("store", BindingFlags.Static | BindingFlags.NonPublic);
			object s = store != null ? store.GetValue(null, null) : null;
			if (s == null) { Output("prefs: the engine's store is not readable"); return; }
			foreach (string kind in new[] { "ints", "floats", "strings" })
			{
				IDictionary dict = s.GetType().GetProperty(kind).GetValue(s, null) as IDictionary;
				if (dict == null) continue;
				// The prefix is matched ordinally and an empty one matches every key; a key
				// present in two kinds keeps the later one's value.
				foreach (DictionaryEntry e in dict) if (((string)e.Key).StartsWith(prefix, StringComparison.Ordinal)) all[(string)e.Key] = Format(e.Value);
			}
			foreach (KeyValuePair<string, string> e in all) Output(e.Key + " = " + e.Value);
			Output("(" + all.Count + " keys)");
		}
	}
}
