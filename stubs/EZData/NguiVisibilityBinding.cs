// Stand-in for the EZData data-binding plug-in (not in the repo): shows or hides an object's widgets and colliders by the property at `Path`.
using System;
using UnityEngine;

// Visible when the bound bool is true, or when the bound number equals Reference (a string: when not empty). Hiding
// disables the UIWidgets, Colliders and Renderers of the object and its children; the objects stay active.
public class NguiVisibilityBinding : NguiBinding
{
	public int Reference = 0;

	private EZData.Property m_property;
	private bool m_visible = true;

	/// <summary>What the bound value says: shown or hidden.</summary>
	public bool Visible { get { return m_visible; } }

	public override void UpdateBinding()
	{
		unbind();
		NguiDataContext context = GetContext(Path);
		if (context == null) { return; }
		m_property = context.FindProperty(Path, this);
		if (m_property == null) { return; }
		m_property.OnChange += on_change;
		on_change();
	}

	public static void SetVisible(GameObject gameObject, bool visible)
	{
		if (gameObject != null) { apply(gameObject.transform, visible); }
	}

	protected override void OnDestroy()
	{
		unbind();
		base.OnDestroy();
	}

	private void on_change()
	{
		object value = m_property.GetValueObject();
		if (value is bool) { m_visible = (bool)value; }
		else if (value is string) { m_visible = ((string)value).Length > 0; }
		else if (value is IConvertible) { m_visible = Convert.ToDouble(value) == Reference; }
		else { m_visible = value != null; }

		bool parents_visible = true;
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			NguiVisibilityBinding parent = t.GetComponent<NguiVisibilityBinding>();
			if (parent != null && !parent.m_visible) { parents_visible = false; }
		}
		SetVisible(gameObject, m_visible && parents_visible);
	}

	private void unbind()
	{
		if (m_property != null) { m_property.OnChange -= on_change; }
		m_property = null;
	}

	// A child with a visibility binding of its own stays hidden while its own value hides it.
	private static void apply(Transform t, bool visible)
	{
		foreach (UIWidget widget in t.GetComponents<UIWidget>()) { widget.enabled = visible; }
		foreach (Collider collider in t.GetComponents<Collider>()) { collider.enabled = visible; }
		foreach (Renderer renderer in t.GetComponents<Renderer>()) { renderer.enabled = visible; }
		foreach (Transform child in t)
		{
			NguiVisibilityBinding binding = child.GetComponent<NguiVisibilityBinding>();
			apply(child, visible && (binding == null || binding.m_visible));
		}
	}
}
