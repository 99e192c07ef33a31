/*
 * Adjusts a freshly spawned display object's local transform with optional position and rotation
 * overrides, then a scale multiplier.
 */
using UnityEngine;

public class DisplayTransformModifiers : MonoBehaviour {
    static float s_default_scale = 0.1f;

    // EDITOR VARIABLES
    [SerializeField] Vector3 m_position_override;
    [SerializeField] Vector3 m_rotation_override;
    [SerializeField] float m_scale_modifier = s_default_scale;

	// Public functions
    public void apply_transform_modifiers() {
        // A zero vector means no override, so neither override can target exactly zero.
        if (m_position_override != Vector3.zero)
            this.transform.localPosition = m_position_override;
        // The rotation override is added to the current Euler angles rather than replacing them.
        if (m_rotation_override != Vector3.zero)
            this.transform.localRotation = Quaternion.Euler(m_rotation_override + this.transform.localRotation.eulerAngles);

        // Applied on every call: with the 0.1 default, two calls turn a scale of 1 into 0.01.
        this.transform.localScale *= m_scale_modifier;
    }
}
