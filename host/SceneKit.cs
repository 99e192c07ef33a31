// The start's scene tools: objects, components and the values a scene file would give them (Unity's serializer defaults).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>The data a script's view binds: the script's own properties, as "Script.Name".</summary>
	public class ScriptContext : EZData.Context
	{
		public readonly MonoBehaviour Script;

		public ScriptContext(MonoBehaviour script) { Script = script; }
	}

	/// <summary>
	/// Small helpers the scene builders use. The engine holds Awake back while a scene is built (Application.LoadLevel),
	/// so every Awake sees the values a scene file would have given its component.
	/// </summary>
	public static class SceneKit
	{
		const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>A scene root.</summary>
		public static GameObject Root(string name, Vector3 position = default(Vector3))
		{
			GameObject go = new GameObject(name);
			go.transform.position = position;
			return go;
		}

		/// <summary>A child object at a local position.</summary>
		public static GameObject Child(GameObject parent, string name, Vector3 local_position = default(Vector3), bool active = true)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = local_position;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			if (!active) go.SetActive(false);
			return go;
		}

		/// <summary>A prefab: an asset the game instantiates, never itself part of the scene.</summary>
		public static GameObject Prefab(string name)
		{
			return EngineHost.NewPrefab(name);
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			T c = go.GetComponent<T>();
			return c != null && typeof(T) == c.GetType() && !(c is MonoBehaviour) ? c : go.AddComponent<T>();
		}

		/// <summary>A box collider (a trigger when asked).</summary>
		public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
		{
			BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return box;
		}

		/// <summary>A renderer with its own material, as every visible object in the scene has.</summary>
		public static Renderer Renderer(GameObject go)
		{
			Renderer r = go.GetComponent<Renderer>();
			if (r == null) r = (Renderer)go.AddComponent(EngineType("MeshRenderer", typeof(Renderer)));
			return r;
		}

		/// <summary>The engine's concrete type of that name (Unity 4's concrete kinds), else the given base type.</summary>
		public static Type EngineType(string name, Type fallback)
		{
			return typeof(GameObject).Assembly.GetType("UnityEngine." + name) ?? fallback;
		}

		/// <summary>A text mesh (with its renderer).</summary>
		public static TextMesh Text(GameObject go, string text = "")
		{
			Renderer(go);
			TextMesh t = go.GetComponent<TextMesh>() ?? go.AddComponent<TextMesh>();
			t.text = text;
			return t;
		}

		public static TextMesh TextChild(GameObject parent, string name, string text = "", Vector3 local_position = default(Vector3))
		{
			return Text(Child(parent, name, local_position), text);
		}

		/// <summary>Sets a field of any visibility, declared on the type or a base type.</summary>
		public static void Set(object target, string field, object value)
		{
			FieldInfo f = FindField(target.GetType(), field);
			if (f == null) throw new MissingFieldException(target.GetType().Name, field);
			if (value is GameObject go && typeof(Component).IsAssignableFrom(f.FieldType))
			{
				value = go.GetComponent(f.FieldType);
				if (value == null) throw new ArgumentException(go.name + " has no " + f.FieldType.Name + " for " + target.GetType().Name + "." + field);
			}
			else if (value is Component c && f.FieldType == typeof(GameObject)) value = c.gameObject;
			if (value != null && f.FieldType.IsArray && value is Array src && src.GetType() != f.FieldType)
			{
				Array arr = Array.CreateInstance(f.FieldType.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) arr.SetValue(src.GetValue(i), i);
				value = arr;
			}
			f.SetValue(target, value);
		}

		public static object Get(object target, string field)
		{
			FieldInfo f = FindField(target.GetType(), field);
			if (f == null) throw new MissingFieldException(target.GetType().Name, field);
			return f.GetValue(target);
		}

		public static FieldInfo FindField(Type type, string field)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, ANY | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			return null;
		}

		/// <summary>A [Serializable] value (PlatformFloat, PlatformInt, ...) with the named fields set.</summary>
		public static object Value(Type type, params object[] name_value)
		{
			object v = Activator.CreateInstance(type, true);
			for (int i = 0; i + 1 < name_value.Length; i += 2) Set(v, (string)name_value[i], name_value[i + 1]);
			return v;
		}

		public static T Value<T>(params object[] name_value) { return (T)Value(typeof(T), name_value); }

		/// <summary>A view shown while the value at the path is true (a number: equal to the reference).</summary>
		public static GameObject View(GameObject go, string path, int reference = 0)
		{
			NguiVisibilityBinding binding = Add<NguiVisibilityBinding>(go);
			binding.Path = path;
			binding.Reference = reference;
			return go;
		}

		/// <summary>An array of T from the given elements.</summary>
		public static T[] Arr<T>(params T[] items) { return items; }

		/// <summary>A list of T from the given elements.</summary>
		public static List<T> List<T>(params T[] items) { return new List<T>(items); }
	}
}
