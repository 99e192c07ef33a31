// Stand-in for the NGUI plug-in (not in the repo): a table laying out its active children in rows of `columns` cells.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;

	// The active children, in hierarchy order.
	public List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			foreach (Transform child in transform)
			{
				if (child.gameObject.activeSelf) { list.Add(child); }
			}
			return list;
		}
	}

	// Each column is as wide as its widest cell and each row as tall as its tallest, with padding on every side of a
	// cell; rows go down from the table's origin.
	public void Reposition()
	{
		List<Transform> items = children;
		int count = items.Count;
		if (count == 0) { return; }
		int cols = columns > 0 ? columns : count;
		int rows = (count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[count];
		float[] widths = new float[cols];
		float[] heights = new float[rows];
		for (int i = 0; i < count; ++i)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(items[i]);
			Vector3 scale = items[i].localScale;
			float w = bounds[i].size.x * scale.x;
			float h = bounds[i].size.y * scale.y;
			widths[i % cols] = Mathf.Max(widths[i % cols], w);
			heights[i / cols] = Mathf.Max(heights[i / cols], h);
		}
		for (int i = 0; i < count; ++i)
		{
			int col = i % cols;
			int row = i / cols;
			float x = 0f;
			for (int c = 0; c < col; ++c) { x += widths[c] + padding.x * 2f; }
			float y = 0f;
			for (int r = 0; r < row; ++r) { y += heights[r] + padding.y * 2f; }
			Vector3 scale = items[i].localScale;
			Vector3 pos = items[i].localPosition;
			pos.x = x + padding.x - bounds[i].min.x * scale.x;
			pos.y = -(y + padding.y) - bounds[i].max.y * scale.y;
			items[i].localPosition = pos;
		}
	}

	private void Start()
	{
		Reposition();
	}
}
