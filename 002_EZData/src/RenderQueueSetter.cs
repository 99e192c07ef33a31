using UnityEngine;

public class RenderQueueSetter : MonoBehaviour {
	// queue that the user wants to have the material set to
	[SerializeField] private int m_my_renderqueue = 2000;

	// Use this for initialization
	void Start () {
		// renderer.material gives this renderer its own material instance, so only this object's
		// queue changes.
		if (renderer && renderer.material) {
			renderer.material.renderQueue = m_my_renderqueue;
		} else {
			Debug.LogError(gameObject.name + " no renderer or material to set renderqueue", this);
		}
	}
}
