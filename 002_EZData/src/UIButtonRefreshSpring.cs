/*
 * On click, enables or disables the target's SpringPanel according to state, if both exist.
 */
using UnityEngine;


[AddComponentMenu("NGUI/Interaction/Button Refresh Spring (GC)")]
public class UIButtonRefreshSpring : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick ()
	{
		if (target != null)
		{
			SpringPanel s = (SpringPanel)target.GetComponent("SpringPanel");
			if (s != null) s.enabled = state;
		}
	}
}
