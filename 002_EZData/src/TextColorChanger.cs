using UnityEngine;

// Sets the color of the (Renderer) on the gameobject
public class TextColorChanger : MonoBehaviour {
    // the color it will be set to
    [SerializeField] private Color m_my_color = Color.white;

    void Start() {
        Renderer r = renderer;
        if (r && r.material) {
            // renderer.material makes a per-object instance, so other objects sharing the material
            // keep their color.
            r.material.color = m_my_color;
        } else {
            Debug.LogError(gameObject.name + ": Can't change text color, NULL reference", this);
        }
    }
}
