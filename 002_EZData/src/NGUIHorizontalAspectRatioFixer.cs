/*
 * Sets the UIRoot's manualHeight from the camera's pixel size whenever the object is enabled.
 * Because of ExecuteInEditMode, this also happens in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
[ExecuteInEditMode]
public class NGUIHorizontalAspectRatioFixer : MonoBehaviour {

	[SerializeField] private int m_base_height = 1024;
	[SerializeField] private float m_base_aspect_ratio = 1.77777777777f;

	[SerializeField] private Camera m_camera = null;

	private UIRoot m_ui_root = null;


	private void Awake() {
		m_ui_root = GetComponent<UIRoot>();

		if(m_camera == null) {
			Debug.LogError("m_camera is null.", this);
			return;
		}

		// Guarded here because update_aspect_ratio divides by this value.
		if(Mathf.Approximately(m_base_aspect_ratio, 0.0f)) {
			Debug.LogError("m_base_aspect_ratio cannot be 0.", this);
			return;
		}
	}


	private void update_aspect_ratio() {
		if(m_camera == null) {
			return;
		}

		if(Mathf.Approximately(m_base_aspect_ratio, 0.0f)) {
			return;
		}

		// Example: a 1080x1920 camera gives 1920/1080 ≈ 1.7778, which divided by the base ratio is
		// 1, so manualHeight stays 1024. A 1536x2048 camera gives 1.3333/1.7778 = 0.75, so
		// manualHeight becomes 768.
		float aspect_ratio = (float)m_camera.pixelHeight / (float)m_camera.pixelWidth;
		float base_height_ratio = aspect_ratio / m_base_aspect_ratio;

		m_ui_root.manualHeight = Mathf.RoundToInt((float)m_base_height * base_height_ratio);
	}


	private void OnEnable() {
		update_aspect_ratio();
	}
}
