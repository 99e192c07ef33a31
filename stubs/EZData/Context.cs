// Stand-in for the EZData data-binding plug-in (not in the repo): a data context whose properties and commands are found by path.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace EZData
{
	// A path "A.B.Name" walks the fields/properties A then B (instance or static, on any object), then names the
	// property member "NameProperty" or the parameterless method "Name" (a command) on the object reached.
	public class Context
	{
		private const BindingFlags MEMBER_FLAGS = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

		public Property FindProperty(string path)
		{
			string name;
			object owner = walk(this, path, out name);
			return owner == null ? null : get_member(owner, name + "Property") as Property;
		}

		public Delegate FindCommand(string path)
		{
			string name;
			object owner = walk(this, path, out name);
			if (owner == null) { return null; }
			foreach (MethodInfo method in owner.GetType().GetMethods(MEMBER_FLAGS))
			{
				if (method.Name != name || method.GetParameters().Length != 0 || method.IsGenericMethodDefinition) { continue; }
				// A void method becomes the project's Command; one that returns a value, a Func of that value.
				Type delegate_type = method.ReturnType == typeof(void) ? typeof(Command) : Expression.GetFuncType(method.ReturnType);
				return method.IsStatic ? Delegate.CreateDelegate(delegate_type, method) : Delegate.CreateDelegate(delegate_type, owner, method);
			}
			return null;
		}

		// Follows every segment but the last; returns the object reached (null when a segment is missing or null).
		private static object walk(object root, string path, out string last)
		{
			last = null;
			if (string.IsNullOrEmpty(path)) { return null; }
			string[] parts = path.Split('.');
			object current = root;
			for (int i = 0; i < parts.Length - 1 && current != null; ++i)
			{
				current = get_member(current, parts[i]);
			}
			last = parts[parts.Length - 1];
			return current;
		}

		// The most derived public field or property of that name (instance or static); null when there is none.
		private static object get_member(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				const BindingFlags DECLARED = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
				foreach (PropertyInfo property in type.GetProperties(DECLARED))
				{
					MethodInfo getter = property.GetGetMethod();
					if (property.Name != name || getter == null || property.GetIndexParameters().Length != 0) { continue; }
					return property.GetValue(getter.IsStatic ? null : owner, null);
				}
				FieldInfo field = type.GetField(name, DECLARED);
				if (field != null)
				{
					return field.GetValue(field.IsStatic ? null : owner);
				}
			}
			return null;
		}
	}
}
