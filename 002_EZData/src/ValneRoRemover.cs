using UnityEngine;

/// <summary>
/// Destroys its GameObject at Awake when AdSystem reports ValneRo unsupported.
/// </summary>
public class ValneRoRemover : MonoBehaviour {
	private void Awake() {
		if (!AdSystem.is_valnero_supported()) {
			// kill me
			Destroy(gameObject);
		}
	}
}
