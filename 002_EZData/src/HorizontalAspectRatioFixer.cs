/*
 * Scales a serialized horizontal angle by the camera's height-to-width ratio and assigns the
 * result as the vertical field of view whenever the component is enabled.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
[ExecuteInEditMode]
public class HorizontalAspectRatioFixer : MonoBehaviour
{
	Camera m_camera;
	
	[SerializeField] float
		m_desired_horizontal_fov = 40;
	
	void Awake()
	{
		m_camera = GetComponent<Camera>();
	}
	
	void update_aspect_ratio()
	{
		float aspect_ratio = (float) m_camera.pixelHeight / (float) m_camera.pixelWidth;
		
		// For example, 40 at 1920x1080 gives 40 × 0.5625 = 22.5.
		m_camera.fieldOfView = m_desired_horizontal_fov * aspect_ratio;
	}
	
	void OnEnable()
	{
		update_aspect_ratio();
	}
}
