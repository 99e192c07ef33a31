// Stand-in for the Unity engine (not rebuilt): GameObject (components, active state, tag, layer, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active_self = true;
		internal string m_tag = "Untagged";
		internal bool m_keep;          // DontDestroyOnLoad
		internal bool m_prefab;        // EngineHost.NewPrefab: an asset, never active in the scene
		internal bool m_constructing;  // being copied by Instantiate
		internal bool m_placeholder_root;
		readonly Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_game_object = this;
			m_components.Add(m_transform);
			EngineHost.s_objects.Add(this);
			if (components != null)
				foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored as the layer here, whereas Unity rejects a layer outside 0 to 31 with
		/// an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, and null becomes "Untagged"; Unity throws for a
		/// tag that is not defined in the project.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		/// <summary>
		/// A tag that is not defined simply fails to match here, whereas Unity reports an error for
		/// it.
		/// </summary>
		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeSelf { get { return m_active_self; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					GameObject g = t.m_game_object;
					if (!g.m_active_self || g.m_prefab || g.m_constructing || g.m_destroyed) return false;
				}
				return true;
			}
		}
		// Active as far as the object's own tree says (a prefab's tree counts as active for lookups).
		internal bool active_chain
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_game_object.m_active_self) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_destroyed || m_active_self == value) return;
			bool was = activeInHierarchy;
			m_active_self = value;
			bool now = activeInHierarchy;
			if (was == now) return;
			if (now) EngineHost.activate_tree(this);
			else EngineHost.deactivate_tree(this);
		}

		// ---- Components
		internal Component add_component_raw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_game_object = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) EngineHost.s_behaviours.Add(mb);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent: can't add a " + componentType);
				return null;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = add_component_raw(componentType);
			EngineHost.wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(string type) { return GetComponent(EngineHost.find_type(type)); }

		public Component[] GetComponents(Type type) { return collect(type, false, true); }
		public T[] GetComponents<T>() where T : Component { return (T[])GetComponents(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = collect(type, true, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return collect(type, true, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return (T[])collect(typeof(T), true, includeInactive); }

		internal Component[] collect(Type type, bool children, bool include_inactive)
		{
			List<Component> list = new List<Component>();
			collect_into(this, type, children, include_inactive, list);
			Array arr = Array.CreateInstance(typeof(Component).IsAssignableFrom(type) ? type : typeof(Component), list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Component[])arr;
		}
		static void collect_into(GameObject go, Type type, bool children, bool include_inactive, List<Component> list)
		{
			if (go.m_destroyed) return;
			if (children && !include_inactive && !go.active_chain) return;
			foreach (Component c in go.m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			if (children)
				foreach (Transform t in go.m_transform.m_children)
					collect_into(t.m_game_object, type, true, include_inactive, list);
		}

		// ---- Unity 4 shortcuts
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		// ---- Messages
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in m_components.ToArray())
					if (c is MonoBehaviour && !c.m_destroyed)
						received |= EngineHost.send(c, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// ---- Finding
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0)
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject go in EngineHost.s_objects.ToArray())
				{
					if (go.m_destroyed || go.name != parts[0] || (rooted && go.m_transform.m_parent != null)) continue;
					Transform t = parts.Length > 1 ? go.m_transform.Find(string.Join("/", parts, 1, parts.Length - 1)) : go.m_transform;
					if (t != null && t.m_game_object.activeInHierarchy) return t.m_game_object;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.s_objects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that matches nothing gives null here, whereas Unity throws for a tag that is not
		/// defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.s_objects)
				if (go.m_tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineHost.s_objects)
				if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
