/*
 * Scales and slides a popup in and out with coroutines that step a fixed fraction of the original
 * scale and of the travel distance each step. init records the original scale. animate_in grows
 * the object from a minimum scale at the start position towards the local origin, and animate_out
 * shrinks it from the end position towards the start position and then destroys the object. One
 * flag marks a running animation, and a second request made while it is set skips straight to that
 * coroutine's final step.
 */
using System.Collections;
using UnityEngine;

public class TransitionAnimation : MonoBehaviour {
    // EDITOR VARIABLES
    [SerializeField] Vector3 m_start_position = Vector3.zero;
    [SerializeField] Vector3 m_end_position = Vector3.zero;
    [SerializeField] Vector3 m_minimum_scale = new Vector3(0.01f, 0.01f, 0.01f);

    [SerializeField] float m_time_modifer = 0.15f;

    // PRIVATE VARIABLES
    Vector3 m_original_scale;
    Vector3 m_original_position;
    bool m_animation_coroutine_active;

	public void init() {
        m_original_scale = this.transform.localScale;
        m_original_position = Vector3.zero;
	}

    public void set_start_position(Vector3 position) {
        m_start_position = position;
    }

    public void set_end_position(Vector3 position)
	{
        m_end_position = position;
    }

    public bool is_popup_animating() {
        return m_animation_coroutine_active;
    }

	// PUBLIC FUNCTIONS
	public void animate_in() {
        StartCoroutine(animate_in_coroutine(m_start_position));
	}

    IEnumerator animate_in_coroutine(Vector3 start_position) {
        if (m_animation_coroutine_active == false) {
            m_animation_coroutine_active = true;

            this.transform.localPosition = start_position;
            this.transform.localScale = m_minimum_scale;

            // Negating the start coordinates gives the x/y offset back to the local origin; z is
            // never moved.
            float distance_to_center_x = this.transform.localPosition.x * -1;
            float distance_to_center_y = this.transform.localPosition.y * -1;

            while (m_animation_coroutine_active) {
                yield return new WaitForSeconds(0.01f);

                if (m_animation_coroutine_active == false) {
                    yield break;
                }

                // Step size follows frame time: with m_time_modifer 0.15 and a 1/60 s frame the
                // ratio is 9, so each step adds a ninth of the original scale and of the distance
                // to the origin, finishing in about nine steps.
                float time_delta_ratio = m_time_modifer / Time.deltaTime;

                Vector3 scale_to_add_this_frame = new Vector3(m_original_scale.x / time_delta_ratio, m_original_scale.y / time_delta_ratio, m_original_scale.z / time_delta_ratio);
                this.transform.localScale += scale_to_add_this_frame;

                Vector3 distance_to_travel_this_frame = new Vector3(distance_to_center_x / time_delta_ratio, distance_to_center_y / time_delta_ratio, 0.0f);
                this.transform.localPosition += distance_to_travel_this_frame;

                // Stopping when any one axis reaches its original size can leave values slightly
                // past the target, so restore_original_size snaps the final scale and position.
                if (this.transform.localScale.x >= m_original_scale.x || this.transform.localScale.y >= m_original_scale.y || this.transform.localScale.z >= m_original_scale.z) {
                    m_animation_coroutine_active = false;
                }
            }
        }

        restore_original_size();
    }

    public void animate_out() {
        StartCoroutine(animate_out_coroutine(m_start_position, m_end_position));
    }

    IEnumerator animate_out_coroutine(Vector3 start_position, Vector3 end_position) {
        // If an animation is already running, the loop is skipped and the object is destroyed at
        // once.
        if (m_animation_coroutine_active == false) {
            this.transform.localPosition = end_position;
            this.transform.localScale = m_original_scale;

            float distance_to_center_x = start_position.x - this.transform.localPosition.x;
            float distance_to_center_y = start_position.y - this.transform.localPosition.y;

            m_animation_coroutine_active = true;
            while (m_animation_coroutine_active) {
                float time_delta_ratio = m_time_modifer / Time.deltaTime;

                Vector3 scale_to_add_this_frame = new Vector3(m_original_scale.x / time_delta_ratio, m_original_scale.y / time_delta_ratio, m_original_scale.z / time_delta_ratio);
                this.transform.localScale -= scale_to_add_this_frame;

                Vector3 distance_to_travel_this_frame = new Vector3(distance_to_center_x / time_delta_ratio, distance_to_center_y / time_delta_ratio, 0.0f);
                this.transform.localPosition += distance_to_travel_this_frame;

                if (this.transform.localScale.x <= m_minimum_scale.x || this.transform.localScale.y <= m_minimum_scale.y || this.transform.localScale.z <= m_minimum_scale.z) {
                    m_animation_coroutine_active = false;
                }
                yield return new WaitForSeconds(0.01f);
            }
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Returns to the local origin, not to the position the object had when init ran.
    /// </summary>
    public void restore_original_size() {
        this.transform.localScale = m_original_scale;
        this.transform.localPosition = m_original_position;
    }
}
