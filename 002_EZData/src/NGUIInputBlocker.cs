/*
 * Keeps one collider on an NGUI panel switched on while the pointer hovers an object on layer 9,
 * and pauses the spawner's shake system while the collider is on. A screen change to Main,
 * Welcome, Prize, Puzzle or Menu forces it off, and any other screen forces it on.
 * set_ngui_blocker_status lets other code switch it directly.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel), typeof(Collider))]
public class NGUIInputBlocker : MonoBehaviour {

	private static NGUIInputBlocker s_instance = null;
	private const int NGUI_LAYER = 9;

	private Collider m_collider;


	#region Unity Functions
	private void Awake() {
		// Only the first instance registers. Any later one logs an error and keeps a null
		// collider, so its Update does nothing.
		if(s_instance == null) {
			s_instance = this;
			m_collider = s_instance.collider;

			Menus.on_before_screen_change_event += on_before_screen_change_event;
		} else {
			Debug.LogError("There is more than one ngui blocker.", this);
		}
	}


	private void Update() {
		if(m_collider != null) {
			bool empty_area_of_screen = (bool)UICamera.hoveredObject && UICamera.hoveredObject.layer == NGUI_LAYER;
			// Acts only when the state changes, so the shake system is toggled once per transition
			// rather than every frame.
			if(empty_area_of_screen != m_collider.enabled) {
				m_collider.enabled = empty_area_of_screen;
			
				if(empty_area_of_screen) {
					State.s_spawner_script.disable_shake_system();
				} else {
					State.s_spawner_script.enable_shake_system();
				}
			}
		}
	}
	#endregion


	private void on_before_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition) {
		if(	screen_after_change == ScreenType.Main ||
		   	screen_after_change == ScreenType.Welcome ||
			screen_after_change == ScreenType.Prize ||
			screen_after_change == ScreenType.Puzzle ||
		    screen_after_change == ScreenType.Menu) {

			m_collider.enabled = false;
			// Clearing the hover means Update, which reads UICamera.hoveredObject, sees no layer-9
			// object until NGUI sets a new one.
			UICamera.hoveredObject = null;
			State.s_spawner_script.enable_shake_system();
		} else {
			m_collider.enabled = true;
		}
	}


	/// <summary>
	/// Uses the same collider, hover and shake handling as the screen-change handler. It does
	/// nothing before an instance exists or when the collider is already in the requested state.
	/// </summary>
	public static void set_ngui_blocker_status(bool enabled) {
		if(s_instance != null) {
			if(enabled != s_instance.m_collider.enabled) {
				s_instance.m_collider.enabled = enabled;
				
				if(!enabled) {
					UICamera.hoveredObject = null;
					State.s_spawner_script.enable_shake_system();
				}
			}
		}
	}
}
