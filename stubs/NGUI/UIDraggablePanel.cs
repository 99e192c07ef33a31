// Stand-in for the NGUI plug-in (not in the repo): a scroll panel that moves its contents under its UIPanel's clip rectangle.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
	public Vector2 relativePositionOnReset = Vector2.zero;

	// Moves the contents by `relative`; the clip rectangle moves the other way, so it stays put on screen.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 clip = panel.clipRange;
			clip.x -= relative.x;
			clip.y -= relative.y;
			panel.clipRange = clip;
		}
	}

	// Scrolls so that the clip rectangle shows the contents at (x, y): 0 = left/top edge, 1 = right/bottom edge.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null) { return; }
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector4 clip = panel.clipRange;
		float half_w = clip.z * 0.5f;
		float half_h = clip.w * 0.5f;
		float left = b.min.x + half_w;
		float right = Mathf.Max(left, b.max.x - half_w);
		float top = b.max.y - half_h;
		float bottom = Mathf.Min(top, b.min.y + half_h);
		float cx = clip.z > 0f ? Mathf.Lerp(left, right, x) : clip.x;
		float cy = clip.w > 0f ? Mathf.Lerp(top, bottom, y) : clip.y;
		MoveRelative(new Vector3(clip.x - cx, clip.y - cy, 0f));
	}

	// NGUI reports the end of a drag when the press on the panel is released.
	private void OnPress(bool pressed)
	{
		if (!pressed && onDragFinished != null) { onDragFinished(); }
	}
}
