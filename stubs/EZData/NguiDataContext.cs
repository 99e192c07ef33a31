// Stand-in for the EZData data-binding plug-in (not in the repo): the component that holds a data context for the bindings below it.
using System;
using System.Collections.Generic;
using UnityEngine;

// A binding uses the nearest NguiDataContext on its object or above it; a path not found in this context is looked
// up in the next NguiDataContext above. When `_context` is replaced, the bindings that looked something up here bind
// again on the next frame.
public class NguiDataContext : MonoBehaviour
{
	protected EZData.Context _context;

	private EZData.Context m_resolved_context;
	private readonly List<NguiBinding> m_bindings = new List<NguiBinding>();

	public EZData.Property<T> FindProperty<T>(string path, NguiBinding binding)
	{
		return FindProperty(path, binding) as EZData.Property<T>;
	}

	public EZData.Property FindProperty(string path, NguiBinding binding)
	{
		register(binding);
		EZData.Property property = _context != null ? _context.FindProperty(path) : null;
		if (property == null)
		{
			NguiDataContext parent = Nearest(transform.parent);
			if (parent != null) { property = parent.FindProperty(path, binding); }
		}
		return property;
	}

	public Delegate FindCommand(string path, NguiBinding binding)
	{
		register(binding);
		Delegate command = _context != null ? _context.FindCommand(path) : null;
		if (command == null)
		{
			NguiDataContext parent = Nearest(transform.parent);
			if (parent != null) { command = parent.FindCommand(path, binding); }
		}
		return command;
	}

	protected virtual void Update()
	{
		if (_context == m_resolved_context) { return; }
		m_resolved_context = _context;
		foreach (NguiBinding binding in m_bindings.ToArray())
		{
			if (binding != null) { binding.OnContextChange(); }
			else { m_bindings.Remove(binding); }
		}
	}

	private void register(NguiBinding binding)
	{
		m_resolved_context = _context;
		if (binding != null && !m_bindings.Contains(binding)) { m_bindings.Add(binding); }
	}

	// The nearest NguiDataContext on `from` or its parents.
	public static NguiDataContext Nearest(Transform from)
	{
		for (Transform t = from; t != null; t = t.parent)
		{
			NguiDataContext context = t.GetComponent<NguiDataContext>();
			if (context != null) { return context; }
		}
		return null;
	}
}
