using UnityEngine;

// Scales the text mesh character size on ipad, then removes itself
public class ScaleTextMeshCharacterSize : MonoBehaviour {
	// by how much we want to change the ipad/iphone
	[SerializeField] private float scale_factor = 0.5f;
	
	private void Start() {
		if (Platforms.platform == Platform.IPAD) {
			TextMesh text_mesh = gameObject.GetComponent<TextMesh>();
			if (text_mesh) {
				text_mesh.characterSize *= scale_factor;
			}
			
			// Only this component is removed, so the scaling happens once. On other platforms it
			// stays but does nothing.
			Destroy(this);
		}
	}
}
