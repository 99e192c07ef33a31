/*
 * Hands the given texture to UnityHelper to be applied to this game object.
 */
using UnityEngine;

public class DisplayTextureArea : MonoBehaviour {
	// Public Functions
	public void create_display_texture(Texture2D texture) {
        UnityHelper.set_texture(this.gameObject, texture);
	}
}
