// Test helper: each test's game starts as a new app process would, with the game's statics as they first were.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The game keeps loaded-once flags, caches, singletons and event lists in static fields, which a phone clears by
/// ending the process. The tests run many games in one process: the values of every static field of the game, the
/// stand-ins and the start are taken once, before any test, and <see cref="Fresh"/> puts them back (collections with
/// their first contents, EZData properties with their first value and no listeners) after resetting the engine.
/// </summary>
public static class GameProcess
{
	const BindingFlags STATIC = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	struct Saved
	{
		public FieldInfo field;
		public object value;
		public object[] items;
	}

	static readonly List<Saved> s_saved = new List<Saved>();

	[ModuleInitializer]
	internal static void take_first_values()
	{
		foreach (Assembly assembly in new[] { typeof(State).Assembly, typeof(Host.Commands).Assembly })
			foreach (Type t in assembly.GetTypes())
			{
				if (t.IsGenericTypeDefinition || t.Namespace == "UnityEngine" || t.IsEnum) continue;
				try { RuntimeHelpers.RunClassConstructor(t.TypeHandle); }
				catch (TypeInitializationException) { continue; }
				foreach (FieldInfo f in t.GetFields(STATIC))
				{
					if (f.IsLiteral) continue;
					object v = f.GetValue(null);
					Saved s = new Saved { field = f, value = v };
					if (v is EZData.Property p) s.items = new[] { p.GetValueObject() };
					else if (v is IDictionary d) { s.items = new object[d.Count * 2]; int i = 0; foreach (DictionaryEntry e in d) { s.items[i++] = e.Key; s.items[i++] = e.Value; } }
					else if (v is IList l && !(v is Array)) { s.items = new object[l.Count]; l.CopyTo(s.items, 0); }
					else if (v is Array a && a.Rank == 1) s.items = new ArrayList(a).ToArray();
					s_saved.Add(s);
				}
			}
	}

	/// <summary>Resets the engine and the statics, and points the data folder at <paramref name="data_dir"/>.</summary>
	public static void Fresh(string data_dir)
	{
		EngineHost.Reset();
		foreach (Saved s in s_saved)
		{
			if (s.value is EZData.Property p)
			{
				FieldInfo listeners = typeof(EZData.Property).GetField("OnChange", BindingFlags.Instance | BindingFlags.NonPublic);
				listeners.SetValue(p, null);
				p.SetValueObject(s.items[0]);
				listeners.SetValue(p, null);
				continue;
			}
			object v = s.value;
			if (s.items != null && v is IDictionary d)
			{
				IDictionary copy = s.field.IsInitOnly ? d : (IDictionary)Activator.CreateInstance(v.GetType());
				copy.Clear();
				for (int i = 0; i < s.items.Length; i += 2) copy[s.items[i]] = s.items[i + 1];
				v = copy;
			}
			else if (s.items != null && v is Array a)
			{
				Array.Copy(s.items, a, s.items.Length);
			}
			else if (s.items != null && v is IList l)
			{
				IList copy = s.field.IsInitOnly ? l : (IList)Activator.CreateInstance(v.GetType());
				copy.Clear();
				foreach (object item in s.items) copy.Add(item);
				v = copy;
			}
			if (!s.field.IsInitOnly) s.field.SetValue(null, v);
		}
		EngineHost.DataPath = data_dir;
	}

	/// <summary>A saved logoff time far ahead: an existing player with no offline coins due.</summary>
	public const string LOGOFF_LATER = "662380416000000000";

	/// <summary>A new data folder (not made yet) for one test's game.</summary>
	public static string NewDataDir(string name) { return Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N")); }

	/// <summary>A test's end: the engine reset and the test's data folder deleted.</summary>
	public static void End(string data_dir)
	{
		EngineHost.Reset();
		try { Directory.Delete(data_dir, true); } catch (IOException) { }
	}

	/// <summary>Sets these key, value pairs as player prefs (int, float or string; null deletes the key).</summary>
	public static void SetPrefs(params object[] key_value)
	{
		for (int i = 0; i < key_value.Length; i += 2)
			if (key_value[i + 1] is int n) PlayerPrefs.SetInt((string)key_value[i], n);
			else if (key_value[i + 1] is float f) PlayerPrefs.SetFloat((string)key_value[i], f);
			else if (key_value[i + 1] == null) PlayerPrefs.DeleteKey((string)key_value[i]);
			else PlayerPrefs.SetString((string)key_value[i], (string)key_value[i + 1]);
	}

	/// <summary>The first moments of a started game: an existing player passes the welcome screen.</summary>
	public static void PassWelcome(Commands commands, bool existing_player)
	{
		commands.Execute(existing_player ? "wait 2" : "run 3");
		if (existing_player) commands.Execute("touch /Menus/WelcomeScreen/B_Continue");
	}

	/// <summary>Frames of the player loop (the HTTP calls run on their own threads) until done; fails after 15 s of real time.</summary>
	public static void RunUntil(Func<bool> done, Func<string> timeout_message)
	{
		DateTime deadline = DateTime.UtcNow.AddSeconds(15);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < deadline, timeout_message());
			EngineHost.Frame();
			Thread.Sleep(2);
		}
	}
}
