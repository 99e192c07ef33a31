/*
 * After other updates each frame, if the event has subscribers, a touch exists and the UI camera
 * hovers nothing, this casts a ray up to 100 units from the main camera through the first touch.
 * It then raises the event with the hit object, hit point, screen position and touch phase.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public static event System.Action<GameObject, Vector3, Vector2, TouchPhase> on_game_object_touched_event;

	private const float RAY_CAST_DISTANCE = 100.0f;

	private void LateUpdate()
	{
		if (on_game_object_touched_event != null && get_touch_count() > 0 && UICamera.hoveredObject == null)
		{
			UnityEngine.GameObject touched_object = null;
			Vector3 touched_world_pos = UnityEngine.Vector3.zero;
			Vector2 touched_screen_pos = get_touch_position();

			Ray ray = UnityEngine.Camera.main.ScreenPointToRay(touched_screen_pos);
			RaycastHit hit;
			// On a miss the event still fires, with a null object and a zero world position.
			if (UnityEngine.Physics.Raycast(ray, out hit, RAY_CAST_DISTANCE))
			{
				touched_world_pos = hit.point;
				touched_object = hit.collider.gameObject;
			}

			on_game_object_touched_event(touched_object, touched_world_pos, touched_screen_pos, get_touch_phase());
		}
	}

	private Vector2 get_touch_position(int touch_index = 0)
	{
		return UnityEngine.Input.GetTouch(touch_index).position;
	}

	private TouchPhase get_touch_phase(int touch_index = 0)
	{
		return UnityEngine.Input.GetTouch(touch_index).phase;
	}

	private int get_touch_count()
	{
		return UnityEngine.Input.touchCount;
	}
}
