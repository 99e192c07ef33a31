// Stand-in for the Unity engine (not rebuilt): the Java bridge (AndroidJavaClass/Object, AndroidJNI), dispatched to C# stand-ins marked [JavaClass].
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Marks a C# stand-in for the Java class of that name.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class JavaClassAttribute : Attribute
	{
		public JavaClassAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	public class AndroidJavaObject : IDisposable
	{
		static Dictionary<string, Type> s_classes;
		static readonly object s_lock = new object();

		internal readonly Type m_type;
		public object Target { get; }

		internal AndroidJavaObject(Type type, object target) { m_type = type; Target = target; }
		public AndroidJavaObject(string className, params object[] args)
		{
			m_type = java_class(className);
			// An unknown class name leaves the object with no type, so its later calls give null
			// or default; Unity's constructor throws an AndroidJavaException instead.
			if (m_type == null) return;
			args = args ?? new object[0];
			foreach (ConstructorInfo c in m_type.GetConstructors())
				if (c.GetParameters().Length == args.Length) { Target = c.Invoke(BindingFlags.DoNotWrapExceptions, null, adapt(c.GetParameters(), args), null); break; }
		}

		internal static Type java_class(string name)
		{
			lock (s_lock)
			{
				if (s_classes == null)
				{
					s_classes = new Dictionary<string, Type>();
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					{
						Type[] types;
						try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
						foreach (Type t in types)
							foreach (JavaClassAttribute j in t.GetCustomAttributes(typeof(JavaClassAttribute), false))
								s_classes[j.Name] = t;
					}
				}
				return s_classes.TryGetValue(name, out Type found) ? found : null;
			}
		}

		static object[] adapt(ParameterInfo[] ps, object[] args)
		{
			object[] r = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				object a = args[i];
				Type p = ps[i].ParameterType;
				if (a == null || p.IsInstanceOfType(a)) r[i] = a;
				else if (a is AndroidJavaObject j && (j.Target == null || p.IsInstanceOfType(j.Target))) r[i] = j.Target;
				else r[i] = Convert.ChangeType(a, p, System.Globalization.CultureInfo.InvariantCulture);
			}
			return r;
		}

		static T result<T>(object value)
		{
			if (value == null) return default(T);
			if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value.GetType(), value);
			if (value is T t) return t;
			return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		object call(string name, bool is_static, object[] args)
		{
			if (m_type == null || (!is_static && Target == null)) return null;
			args = args ?? new object[0];
			BindingFlags flags = BindingFlags.Public | (is_static ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in m_type.GetMethods(flags))
				if (m.Name == name && m.GetParameters().Length == args.Length)
					return m.Invoke(is_static ? null : Target, BindingFlags.DoNotWrapExceptions, null, adapt(m.GetParameters(), args), null);
			// A missing method gives a warning and null here, or default for the typed calls;
			// Unity throws an AndroidJavaException when the Java method is not found.
			Debug.LogWarning("Java stand-in " + m_type.Name + " has no method " + name + "/" + args.Length);
			return null;
		}

		object get(string name, bool is_static)
		{
			if (m_type == null || (!is_static && Target == null)) return null;
			BindingFlags flags = BindingFlags.Public | (is_static ? BindingFlags.Static : BindingFlags.Instance);
			FieldInfo f = m_type.GetField(name, flags);
			if (f != null) return f.GetValue(is_static ? null : Target);
			PropertyInfo p = m_type.GetProperty(name, flags);
			return p?.GetValue(is_static ? null : Target);
		}

		void set(string name, bool is_static, object value)
		{
			if (m_type == null || (!is_static && Target == null)) return;
			BindingFlags flags = BindingFlags.Public | (is_static ? BindingFlags.Static : BindingFlags.Instance);
			FieldInfo f = m_type.GetField(name, flags);
			if (f != null) { f.SetValue(is_static ? null : Target, value); return; }
			m_type.GetProperty(name, flags)?.SetValue(is_static ? null : Target, value);
		}

		public void Call(string methodName, params object[] args) { call(methodName, false, args); }
		public T Call<T>(string methodName, params object[] args) { return result<T>(call(methodName, false, args)); }
		public void CallStatic(string methodName, params object[] args) { call(methodName, true, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return result<T>(call(methodName, true, args)); }
		public void Set<T>(string fieldName, T val) { set(fieldName, false, val); }
		public T GetStatic<T>(string fieldName) { return result<T>(get(fieldName, true)); }
		/// <summary>
		/// Empty in this stub; Unity's Dispose deletes the object's global reference to the Java
		/// object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(java_class(className), null) { }
	}

	public static class AndroidJNI
	{
		/// <summary>
		/// This stub always returns 0 and attaches nothing; Unity's attaches the calling thread to
		/// the Java VM, where 0 means success.
		/// </summary>
		public static int AttachCurrentThread() { return 0; }
	}
}
