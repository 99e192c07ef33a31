/*
 * When Platforms.isAmazon is true, moves the notification toggle to the position set in the
 * inspector and then destroys this object. On other platforms it does nothing.
 */
using UnityEngine;

public class MoreGamesUIPlacement : MonoBehaviour {

	[SerializeField] private Transform m_notification_toggle = null;
	[SerializeField] private Vector3 m_no_more_games_button_notification_toggle_position = Vector3.zero;


	private void Awake() {
		// amazon has the more games button hacked away, hence the fix
		if(Platforms.isAmazon) {
			// m_notification_toggle must be assigned, because it is dereferenced here without a
			// check.
			m_notification_toggle.localPosition = m_no_more_games_button_notification_toggle_position;

			Destroy(this.gameObject);
		}
	}


	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks() {
		if(m_notification_toggle == null) {
			Debug.LogError("m_notification_toggle not hooked up.", this);
		}
	}

}
