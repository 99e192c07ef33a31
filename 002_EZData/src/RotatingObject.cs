/*
 * Spins itself about the Y axis and holds one stripped-down display copy of a given object as its
 * child, replacing any earlier copy.
 */
using UnityEngine;

public class RotatingObject : MonoBehaviour {
    const float DEGREES_PER_SECOND = 50f;

    // EDITOR VARIABLES
	[SerializeField] GameObject m_child_3d_object;

    // PRIVATE VARIABLES
    Transform m_transform;

	// MonoBehaviour Functions
    void Awake() {
        m_transform = this.transform;
    }

    void FixedUpdate() {
        // In FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step each call adds 1
        // degree (50 × 0.02).
        Vector3 rot = m_transform.rotation.eulerAngles;
        rot.y += DEGREES_PER_SECOND * Time.deltaTime;
        m_transform.rotation = Quaternion.Euler(rot);
    }

	// PUBLIC FUNCTIONS
    public void create_display_object(GameObject prefab) {
        if (prefab == null) {
            Debug.LogError("prefab is null", this);
            return;
        }

        Destroy(m_child_3d_object);

        m_child_3d_object = Instantiate(prefab) as GameObject;
        if (m_child_3d_object == null) {
            Debug.LogError("Instantiate " + prefab.name + " failed", this);
            return;
        }

        // The copy is parented without changing its scale and centred on this object; its
        // DisplayTransformModifiers are applied before the UnityHelper cleanup calls run on it.
        UnityHelper.set_parent_preserve_scale(m_child_3d_object.transform, m_transform);
        m_child_3d_object.transform.position = m_transform.position;     
           
        DisplayTransformModifiers display_transform = m_child_3d_object.GetComponent<DisplayTransformModifiers>();
        if (display_transform == false) {
            Debug.LogError("no DisplayTransformModifiers component", this);
        } else {
            display_transform.apply_transform_modifiers();
        }
        
        UnityHelper.destroy_non_visual_components(m_child_3d_object);
        UnityHelper.destroy_children(m_child_3d_object);
        m_child_3d_object.tag = "Untagged";
	}
}
