// Stand-in for the Unity engine (not rebuilt): the player loop, scenes, serialized-reference placeholders and the host's controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// A MonoBehaviour stand-in of an outside plug-in (not one of the project's own scripts): the placeholders give each
	// field of such a type its own new object instead of sharing the scene's only instance.
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class StandInAttribute : Attribute { }

	public static class EngineHost
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();

		static readonly List<Object> s_destroy_queue = new List<Object>();
		static readonly List<KeyValuePair<double, Object>> s_destroy_later = new List<KeyValuePair<double, Object>>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly List<string> s_scene_order = new List<string>();
		static readonly Queue<string[]> s_messages = new Queue<string[]>();
		static readonly List<Component> s_pending = new List<Component>();
		static int s_defer;
		static string s_pending_level;
		internal static bool s_in_frame, s_in_fixed;
		internal static string s_level_name = "";
		internal static int s_level_index = -1;

		public static Action<string> Log = Console.WriteLine;
		public static bool QuitRequested { get; set; }
		static string s_data_path;
		public static string DataPath
		{
			get
			{
				if (s_data_path == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					s_data_path = System.IO.Path.GetFullPath(string.IsNullOrEmpty(env) ? "data" : env);
				}
				System.IO.Directory.CreateDirectory(s_data_path);
				return s_data_path;
			}
			set { s_data_path = value == null ? null : System.IO.Path.GetFullPath(value); PlayerPrefs.forget(); }
		}

		// ---- Host controls
		public static void RegisterScene(string name, Action build)
		{
			// Scenes are code that builds objects, not files. The level index is the order of
			// first registration, where Unity takes it from the build settings list.
			if (!s_scenes.ContainsKey(name)) s_scene_order.Add(name);
			s_scenes[name] = build;
		}

		// A prefab: an object the scene holds as an asset to copy. It gets no messages and is not found; its copies are
		// active (Awake runs on the copies only).
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_prefab = true;
			return go;
		}

		public static void LoadLevel(string name)
		{
			if (!s_scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_keep) destroy_now(go);
			compact();
			foreach (GameObject go in s_objects)
				foreach (Component c in go.m_components) c.m_filled = true;
			s_level_name = name;
			s_level_index = s_scene_order.IndexOf(name);
			s_defer++;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_defer--; }
			FillPlaceholders();
		}

		public static void Frame()
		{
			if (s_in_frame) throw new InvalidOperationException("EngineHost.Frame called inside a frame");
			// Each frame advances game time by exactly timeScale divided by the rate, which is 30
			// when targetFrameRate is unset. Unity measures real elapsed time instead. At 30 with
			// timeScale 1, a frame is about 0.0333 seconds.
			int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			if (Paused)
			{
				// In the background the app runs no frame; a screen of another app's closes after its time.
				if (s_background_left < 0.0 || (s_background_left -= 1.0 / rate) > 1e-7) return;
				Pause(false);
			}
			s_in_frame = true;
			try
			{
				Time.s_delta = Time.timeScale / rate;
				Time.s_time += Time.s_delta;
				// Real time also advances by one frame's length, not by the wall clock as in
				// Unity.
				Time.s_real += 1.0 / rate;
				Time.s_frame++;
				Input.begin_frame();
				deliver_messages();
				run_starts();
				// Catch-up steps run without Unity's cap on time per frame. With the default 0.02
				// step and 0.0333-second frames, frames get one, two, two FixedUpdate calls in
				// turn, five steps per three frames.
				while (Time.s_fixed_time + Time.fixedDeltaTime <= Time.s_time + 1e-7)
				{
					Time.s_fixed_time += Time.fixedDeltaTime;
					run_starts();
					s_in_fixed = true;
					try
					{
						broadcast("FixedUpdate");
						resume(1);
					}
					finally { s_in_fixed = false; }
				}
				run_starts();
				broadcast("Update");
				resume(0);
				broadcast("LateUpdate");
				resume(2);
				process_destroys();
				Input.end_frame();
			}
			finally { s_in_frame = false; }
			if (s_pending_level != null)
			{
				string level = s_pending_level;
				s_pending_level = null;
				LoadLevel(level);
			}
		}
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void RunSeconds(float gameSeconds)
		{
			double end = Time.s_time + gameSeconds - 1e-7;
			int guard = 0;
			while (Time.s_time < end && !Away && guard++ < 10000000)
			{
				if (Time.timeScale <= 0f) { Frame(); break; }
				Frame();
			}
		}

		/// <summary>True from OnApplicationPause(true) to OnApplicationPause(false): the app is in the background.</summary>
		public static bool Paused { get; private set; }
		/// <summary>In the background until resumed (not behind another app's screen that closes by itself).</summary>
		public static bool Away { get { return Paused && s_background_left < 0.0; } }
		// The frames' time left before the other app's screen that paused this one (an offer wall) closes; -1: none.
		static double s_background_left = -1.0;

		/// <summary>Another app's screen comes up (pauses the app) and closes after that many seconds of frames.</summary>
		public static void PauseFor(float seconds)
		{
			Pause(true);
			s_background_left = seconds;
		}

		public static void Pause(bool paused)
		{
			Paused = paused;
			s_background_left = -1.0;
			foreach (MonoBehaviour mb in live_behaviours()) send(mb, "OnApplicationPause", paused, true);
			if (paused) PlayerPrefs.Save();
		}
		public static void Quit()
		{
			foreach (MonoBehaviour mb in live_behaviours()) send(mb, "OnApplicationQuit", null, false);
			PlayerPrefs.Save();
		}

		/// <summary>Counts the Resets: work a worker thread started before the last one belongs to an ended process.</summary>
		public static int Generation { get; private set; }

		public static void Reset()
		{
			Generation++;
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null) destroy_now(go);
			s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear();
			s_destroy_queue.Clear(); s_destroy_later.Clear(); s_scenes.Clear(); s_scene_order.Clear(); s_pending.Clear();
			lock (s_messages) s_messages.Clear();
			s_defer = 0; s_pending_level = null; s_level_name = ""; s_level_index = -1;
			s_placeholder_root = null;
			QuitRequested = false;
			Paused = false; s_background_left = -1.0;
			Time.reset();
			Input.reset();
			Physics.reset();
			Application.reset();
			Screen.reset();
			PlayerPrefs.forget();
			Resources.reset();
			Debug.s_debug_build = Debug.env_debug_build();
		}

		public static void UnitySendMessage(string objectName, string method, string message)
		{
			lock (s_messages) s_messages.Enqueue(new[] { objectName, method, message });
		}
		static void deliver_messages()
		{
			while (true)
			{
				string[] m;
				lock (s_messages) { if (s_messages.Count == 0) return; m = s_messages.Dequeue(); }
				GameObject go = GameObject.Find(m[0]);
				if (go == null) Debug.LogWarning("SendMessage: object " + m[0] + " not found!");
				else go.SendMessage(m[1], m[2]);
			}
		}

		public static void SetOnline(bool online) { Application.s_reachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		public static void SetDebugBuild(bool debug) { Debug.s_debug_build = debug; }

		// ---- Player loop internals
		internal static void request_level(string name)
		{
			if (s_in_frame) s_pending_level = name;
			else LoadLevel(name);
		}

		static IEnumerable<MonoBehaviour> live_behaviours()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && mb.m_game_object.activeInHierarchy) yield return mb;
		}

		static void run_starts()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_started && mb.m_running && !mb.m_destroyed)
				{
					mb.m_started = true;
					send(mb, "Start", null, false);
				}
		}

		static void broadcast(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.m_running && !mb.m_destroyed && has(mb.GetType(), message))
					send(mb, message, null, false);
		}

		static void resume(int phase)
		{
			if (s_coroutines.Count == 0) return;
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				if (co.m_owner.m_destroyed || !co.m_owner.m_game_object.activeInHierarchy) { co.m_done = true; continue; }
				if (co.ready(phase)) co.step();
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void stop_coroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_coroutines)
				if (co.m_owner == owner) co.m_done = true;
		}

		// ---- Life cycle
		internal static void wake(Component c)
		{
			if (c.m_destroyed || !c.m_game_object.activeInHierarchy) return;
			// While a scene is built or placeholders are filled, Awake and OnEnable wait in a list
			// until all objects exist. That way a script's Awake can find objects made later in
			// the same build, as Unity wakes a scene only after loading it.
			if (s_defer > 0) { s_pending.Add(c); return; }
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				if (c is MonoBehaviour) send(c, "Awake", null, false);
				if (c.m_destroyed || !c.m_game_object.activeInHierarchy) return;
			}
			if (c is Behaviour b && b.m_enabled && !c.m_running)
			{
				c.m_running = true;
				if (c is MonoBehaviour) send(c, "OnEnable", null, false);
			}
		}

		internal static void sleep(Component c)
		{
			if (!c.m_running) return;
			c.m_running = false;
			if (c is MonoBehaviour) send(c, "OnDisable", null, false);
		}

		internal static void activate_tree(GameObject go)
		{
			if (go.m_destroyed || !go.m_active_self) return;
			foreach (Component c in go.m_components.ToArray()) wake(c);
			foreach (Transform t in go.transform.m_children.ToArray()) activate_tree(t.m_game_object);
		}

		internal static void deactivate_tree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				sleep(c);
				if (c is MonoBehaviour mb) stop_coroutines(mb);
			}
			foreach (Transform t in go.transform.m_children.ToArray()) deactivate_tree(t.m_game_object);
		}

		static void flush_pending()
		{
			if (s_defer > 0) return;
			for (int i = 0; i < s_pending.Count; i++) wake(s_pending[i]);
			s_pending.Clear();
		}

		internal static void schedule_destroy(Object obj, float t)
		{
			if (t > 0f) s_destroy_later.Add(new KeyValuePair<double, Object>(Time.s_time + t, obj));
			else s_destroy_queue.Add(obj);
		}

		static void process_destroys()
		{
			for (int i = s_destroy_later.Count - 1; i >= 0; i--)
				if (s_destroy_later[i].Key <= Time.s_time + 1e-7)
				{
					s_destroy_queue.Add(s_destroy_later[i].Value);
					s_destroy_later.RemoveAt(i);
				}
			for (int i = 0; i < s_destroy_queue.Count; i++) destroy_now(s_destroy_queue[i]);
			s_destroy_queue.Clear();
			compact();
		}

		static void compact()
		{
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done || c.m_owner.m_destroyed);
		}

		internal static void destroy_now(Object obj)
		{
			if (obj == null || obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = new List<GameObject>();
				collect_tree(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray()) sleep(c);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						end_component(c);
				foreach (GameObject g in tree) g.m_destroyed = true;
				go.transform.m_parent?.m_children.Remove(go.transform);
				go.transform.m_parent = null;
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				sleep(c);
				end_component(c);
				c.m_game_object.m_components.Remove(c);
			}
			else obj.m_destroyed = true;
		}

		static void end_component(Component c)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour mb)
			{
				stop_coroutines(mb);
				if (c.m_awoken) send(c, "OnDestroy", null, false);
			}
			c.m_destroyed = true;
		}

		static void collect_tree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.m_children) collect_tree(t.m_game_object, list);
		}

		// ---- Messages by reflection (any visibility, 0 or 1 parameter)
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] methods(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition() || same_signature(o, m)))
						list.Add(m);
			found = list.ToArray();
			s_methods[(type, name)] = found;
			return found;
		}
		static bool same_signature(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			return pa.Length == pb.Length && (pa.Length == 0 || pa[0].ParameterType == pb[0].ParameterType);
		}
		static bool has(Type type, string name) { return methods(type, name).Length > 0; }

		internal static object invoke(Object target, string name, object value, out bool found)
		{
			MethodInfo[] ms = methods(target.GetType(), name);
			MethodInfo pick = null;
			if (value == null)
				pick = Array.Find(ms, m => m.GetParameters().Length == 0) ?? Array.Find(ms, m => !m.GetParameters()[0].ParameterType.IsValueType) ?? (ms.Length > 0 ? ms[0] : null);
			else
				pick = Array.Find(ms, m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) ?? Array.Find(ms, m => m.GetParameters().Length == 0);
			found = pick != null;
			if (pick == null) return null;
			ParameterInfo[] pars = pick.GetParameters();
			object[] args = pars.Length == 0 ? null : new[] { value ?? (pars[0].ParameterType.IsValueType ? Activator.CreateInstance(pars[0].ParameterType) : null) };
			return pick.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// Sends a message; true when the target has a method of that name. Exceptions are logged, as Unity does.
		internal static bool send(Object target, string name, object value, bool with_value)
		{
			if (!has(target.GetType(), name)) return false;
			try
			{
				object r = invoke(target, name, with_value ? value : null, out bool found);
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.start(e);
				return found;
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
				// A throwing handler still counts as found. Its exception is logged and not passed
				// on.
				return true;
			}
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		internal static Type find_type(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (s_types.TryGetValue(name, out Type t)) return t;
			foreach (Assembly a in new[] { typeof(EngineHost).Assembly, Assembly.GetEntryAssembly() })
				if (a != null)
					foreach (Type c in a.GetTypes())
						if ((c.Name == name || c.FullName == name) && typeof(Object).IsAssignableFrom(c)) { t = c; break; }
			s_types[name] = t;
			return t;
		}

		// ---- Serialized-reference placeholders
		static GameObject s_placeholder_root;

		/// <summary>
		/// Unity leaves an unassigned reference field null. Here each null serialized reference of
		/// a live MonoBehaviour gets a placeholder object instead. Other null fields get the
		/// serializer's defaults.
		/// </summary>
		public static void FillPlaceholders()
		{
			s_defer++;
			try
			{
				List<Component> todo = new List<Component>();
				foreach (GameObject go in s_objects)
					if (!go.m_destroyed)
						foreach (Component c in go.m_components)
							if (!c.m_filled && c is MonoBehaviour) todo.Add(c);
				// Scripts added by the first pass's placeholders get their own fields filled in a
				// second pass. Scripts created in that second pass are only marked filled, so a
				// chain of placeholders stops after two levels.
				for (int pass = 0; pass < 2 && todo.Count > 0; pass++)
				{
					List<Component> created = new List<Component>();
					foreach (Component c in todo)
					{
						c.m_filled = true;
						if (!c.m_destroyed) fill(c, created);
					}
					todo = created;
				}
				foreach (Component c in todo) c.m_filled = true;
			}
			finally { s_defer--; }
			flush_pending();
		}

		static void fill(Component c, List<Component> created)
		{
			foreach (FieldInfo f in Cloner.serialized_fields(c.GetType(), typeof(MonoBehaviour)))
			{
				Type t = f.FieldType;
				if (f.GetValue(c) != null) continue;
				if (typeof(Object).IsAssignableFrom(t))
				{
					Object v = placeholder(t, f.Name, created);
					if (v != null) f.SetValue(c, v);
				}
				else f.SetValue(c, serialized_default(t, 0));
			}
		}

		// What Unity's serializer gives a field the scene file doesn't fill: never a null string, array, list or
		// [Serializable] object (their own null fields get the same, references stay null).
		static object serialized_default(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (depth > 6 || !t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || !t.IsDefined(typeof(SerializableAttribute), false)) return null;
			object o;
			try { o = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
			foreach (FieldInfo f in Cloner.serialized_fields(t, typeof(object)))
				if (f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
					f.SetValue(o, serialized_default(f.FieldType, depth + 1));
			return o;
		}

		static bool is_own_script(Type t)
		{
			return typeof(MonoBehaviour).IsAssignableFrom(t) && t.Namespace != "UnityEngine" && !t.IsDefined(typeof(StandInAttribute), false);
		}

		static Object placeholder(Type t, string field, List<Component> created)
		{
			if (t == typeof(GameObject)) return placeholder_object(field);
			if (t == typeof(Transform)) return placeholder_object(field).transform;
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (is_own_script(t))
				{
					Component only = null;
					int count = 0;
					foreach (GameObject go in s_objects)
					{
						if (go.m_destroyed || in_prefab(go)) continue;
						foreach (Component c in go.m_components)
							if (!c.m_destroyed && t.IsInstanceOfType(c)) { only = c; count++; }
					}
					// A field of one of the project's scripts takes the scene's single live
					// instance outside prefabs. With none or several, a new one is added under the
					// placeholder root unless the type is abstract.
					if (count == 1) return only;
				}
				if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
				Component added = placeholder_object(field).AddComponent(t);
				if (added != null)
					foreach (Component c in added.m_game_object.m_components)
						if (c is MonoBehaviour) created.Add(c);
				return added;
			}
			if (t.IsAbstract || t == typeof(Object)) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(t))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(t);
				so.name = field;
				return so;
			}
			Object asset = (Object)Activator.CreateInstance(t, true);
			asset.name = field;
			return asset;
		}

		static bool in_prefab(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.m_parent)
				if (t.m_game_object.m_prefab) return true;
			return false;
		}

		/// <summary>
		/// Placeholder objects sit under one root object named __placeholders, made on first use
		/// and dropped by Reset.
		/// </summary>
		static GameObject placeholder_object(string field)
		{
			if (!s_placeholder_root)
			{
				s_placeholder_root = new GameObject("__placeholders");
				s_placeholder_root.m_placeholder_root = true;
			}
			GameObject go = new GameObject(field);
			go.transform.SetParent(s_placeholder_root.transform, false);
			return go;
		}
	}
}
