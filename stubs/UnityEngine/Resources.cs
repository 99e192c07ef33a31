// Stand-in for the Unity engine (not rebuilt): Resources.Load of data assets kept as JSON files in Resources/ beside the binaries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		internal static void reset() { s_loaded.Clear(); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file)) return null;
			Type type = systemTypeInstance;
			if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
				type = EngineHost.find_type(Path.GetFileName(path));
			// Only ScriptableObject types load here; for any other type, such as a prefab or
			// texture, this returns null.
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			string key = file + "|" + type.FullName;
			if (s_loaded.TryGetValue(key, out Object cached) && cached) return cached;
			ScriptableObject asset = ScriptableObject.CreateInstance(type);
			asset.name = Path.GetFileName(path);
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				fill(asset, doc.RootElement);
			s_loaded[key] = asset;
			return asset;
		}

		static void fill(object target, JsonElement json)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			Type stop = target is ScriptableObject ? typeof(ScriptableObject) : typeof(object);
			foreach (FieldInfo f in Cloner.serialized_fields(target.GetType(), stop))
				if (json.TryGetProperty(f.Name, out JsonElement v))
					f.SetValue(target, convert(v, f.FieldType));
		}

		static object convert(JsonElement v, Type t)
		{
			// A field referring to a Unity Object is always set to null, since the JSON holds no
			// such reference.
			if (v.ValueKind == JsonValueKind.Null || typeof(Object).IsAssignableFrom(t)) return null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				Array a = Array.CreateInstance(e, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray()) a.SetValue(convert(item, e), i++);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in v.EnumerateArray()) list.Add(convert(item, t.GetGenericArguments()[0]));
				return list;
			}
			object o = Activator.CreateInstance(t, true);
			if (t.IsValueType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (v.TryGetProperty(f.Name, out JsonElement fv)) f.SetValue(o, convert(fv, f.FieldType));
				return o;
			}
			fill(o, v);
			return o;
		}
	}
}
