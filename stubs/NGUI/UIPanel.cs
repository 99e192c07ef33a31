// Stand-in for the NGUI plug-in (not in the repo): panel, root, camera and spring components that hold their state.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Clip rectangle in the panel's local space: x, y = centre, z, w = width, height.
	[SerializeField] private Vector4 mClipRange = Vector4.zero;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UICamera : MonoBehaviour
{
	// The widget under the pointer; the host's click sets it while it sends OnPress/OnClick.
	public static GameObject hoveredObject;
}

public class SpringPanel : MonoBehaviour
{
}
