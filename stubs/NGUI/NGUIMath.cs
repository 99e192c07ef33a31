// Stand-in for the NGUI plug-in (not in the repo): widget bounds, each widget a unit quad centred on it and scaled by its transform.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		bool found = false;
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		add_widgets(root, root, ref found, ref bounds);
		return bounds;
	}

	private static void add_widgets(Transform root, Transform t, ref bool found, ref Bounds bounds)
	{
		if (t.GetComponent<UIWidget>() != null)
		{
			for (int i = 0; i < 4; ++i)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, 0f);
				Vector3 p = to_root_space(root, t, corner);
				if (!found) { bounds = new Bounds(p, Vector3.zero); found = true; }
				else { bounds.Encapsulate(p); }
			}
		}
		foreach (Transform child in t)
		{
			add_widgets(root, child, ref found, ref bounds);
		}
	}

	// A point in t's local space, expressed in root's local space.
	private static Vector3 to_root_space(Transform root, Transform t, Vector3 p)
	{
		while (t != null && t != root)
		{
			p = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, p);
			t = t.parent;
		}
		return p;
	}
}
