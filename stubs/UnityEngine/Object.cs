// Stand-in for the Unity engine (not rebuilt): Object (name, instance id, Unity's null test, Instantiate, Destroy, Find) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_next_id;
		readonly int m_id = System.Threading.Interlocked.Increment(ref s_next_id);
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
		public int GetInstanceID() { return m_id; }
		public override int GetHashCode() { return m_id; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_destroyed); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool is_null(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = is_null(a), bn = is_null(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !is_null(o); }

		// ---- Lifetime
		public static Object Instantiate(Object original) { return Cloner.clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.clone(original, null, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (is_null(obj)) return;
			EngineHost.schedule_destroy(obj, t);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			if (is_null(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			// Asked for Object itself, this gives only the active GameObjects, not their
			// components or any other live object, whereas Unity returns every loaded Object of
			// that type.
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				foreach (GameObject go in EngineHost.s_objects)
					if (go.activeInHierarchy) list.Add(go);
			}
			else
			{
				foreach (GameObject go in EngineHost.s_objects)
				{
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.m_components)
						if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
				}
			}
			Array arr = Array.CreateInstance(type.IsSubclassOf(typeof(Object)) || type == typeof(Object) ? type : typeof(Object), list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Object[])arr;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			EngineHost.send(so, "Awake", null, false);
			EngineHost.send(so, "OnEnable", null, false);
			return so;
		}
		public static ScriptableObject CreateInstance(string className)
		{
			Type t = EngineHost.find_type(className);
			return t == null ? null : CreateInstance(t);
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	// Instantiate: a copy of the object tree; serialized fields are copied and references into the copied tree
	// point at the copies.
	static class Cloner
	{
		internal static Object clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject src_go = original as GameObject ?? (original as Component)?.gameObject;
			// A Material clone comes back named with " (Instance)", the way renderer.material
			// names its copies, not with the "(Clone)" suffix that Unity's Instantiate gives; its
			// shader, queue and properties come from the Material copy constructor, and no fields
			// go through copy_fields.
			if (original is Material mat) return mat.clone();
			if (src_go == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				copy_fields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			List<Component> new_components = new List<Component>();
			GameObject root = copy_tree(src_go, null, map, new_components);
			root.name = src_go.name + "(Clone)";
			root.transform.m_local_position = position ?? src_go.transform.position;
			root.transform.m_local_rotation = rotation ?? src_go.transform.rotation;
			root.transform.m_local_scale = src_go.transform.m_local_scale;
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform))
					copy_fields(kv.Key, kv.Value, map, 0);
			root.m_constructing = false;
			foreach (Component c in new_components) EngineHost.wake(c);
			return map[original];
		}

		static GameObject copy_tree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> new_components)
		{
			GameObject go = new GameObject(src.name);
			if (parent == null) go.m_constructing = true;
			map[src] = go;
			map[src.transform] = go.transform;
			go.m_active_self = src.m_active_self;
			go.m_tag = src.m_tag;
			go.layer = src.layer;
			if (parent != null)
			{
				go.transform.m_parent = parent;
				parent.m_children.Add(go.transform);
				go.transform.m_local_position = src.transform.m_local_position;
				go.transform.m_local_rotation = src.transform.m_local_rotation;
				go.transform.m_local_scale = src.transform.m_local_scale;
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component nc = go.add_component_raw(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
				map[c] = nc;
				new_components.Add(nc);
			}
			foreach (Transform child in src.transform.m_children.ToArray())
				if (!child.gameObject.m_destroyed) copy_tree(child.gameObject, go.transform, map, new_components);
			return go;
		}

		internal static bool is_serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		internal static IEnumerable<FieldInfo> serialized_fields(Type t, Type stop)
		{
			for (; t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (is_serialized(f)) yield return f;
		}

		static Type stop_type(Type t)
		{
			for (Type b = t; b != null; b = b.BaseType)
				if (b.Namespace == "UnityEngine" && (b == typeof(MonoBehaviour) || b == typeof(ScriptableObject))) return b;
			return null;
		}

		static void copy_fields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			Type t = src.GetType();
			if (src is Object && t.Namespace == "UnityEngine" && !(src is MonoBehaviour) && !(src is ScriptableObject))
			{
				// An engine component or asset: every field holds state worth copying.
				for (Type b = t; b != null && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsNotSerialized)
							f.SetValue(dst, copy_value(f.GetValue(src), map, depth, true));
				return;
			}
			foreach (FieldInfo f in serialized_fields(t, stop_type(t) ?? typeof(Object)))
			{
				object v = f.GetValue(src);
				if (!can_copy(f.FieldType)) continue;
				f.SetValue(dst, copy_value(v, map, depth, false));
			}
		}

		static bool can_copy(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return can_copy(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return can_copy(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t);
		}

		static object copy_value(object v, Dictionary<Object, Object> map, int depth, bool engine)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (depth > 8) return v;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(copy_value(a.GetValue(i), map, depth + 1, engine), i);
				return na;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(copy_value(e, map, depth + 1, engine));
				return nl;
			}
			if (engine) return v;
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
			{
				object n;
				try { n = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
				copy_fields(v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}
}
