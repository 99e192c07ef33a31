/*
 * Options menu that shows and changes volume, notification and game-center settings, opens the
 * privacy and terms links, navigates to other screens and rate-limits Facebook logout. Start fills
 * the controls from the current settings, subscribes the volume handler at once and the checkbox
 * handlers only at the end of the frame. Because the checkbox handlers toggle settings without
 * reading the new state, attaching them after the initial values are set keeps that setup from
 * flipping anything.
 */
using UnityEngine;
using System.Collections;

public class OptionsScreen : MonoBehaviour
{
	/// <summary>
	/// Logout requests are accepted at most once per 15-second window, measured with Time.time.
	/// </summary>
	private const float LOGOUT_REQUEST_TIMEOUT_IN_SECONDS = 15.0f;
	private const float LOGOUT_REQUEST_TIMEOUT_COROUTINE_YIELD_TIME = 0.5f;
	private const int NUM_OF_VOLUME_STEPS = 11;
	[SerializeField] private UISlider m_volume_slider = null;
	[SerializeField] private UICheckbox m_notification_checkbox = null;
	[SerializeField] private UICheckbox m_game_center_checkbox = null;
	[SerializeField] private GameObject m_facebook_logout_button = null;
	/// <summary>
	/// Starts at 0, so a press before 15 seconds of play time is ignored.
	/// </summary>
	private float m_facebook_logout_requests_time;

	private void Awake()
	{
		GCFacebook.add_logout_event(on_facebook_logout);
	}

	/// <summary>
	/// Start gets called when the script is enabled / loaded
	/// Validity checking is done in here, because in the inspector/editor the ref is null
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if(m_volume_slider == null)
		{
			Debug.LogError("s_volume_slider is null", this);
		}
		
		if(m_facebook_logout_button == null)
		{
			Debug.LogError("m_facebook_logout_button is null", this);
		}
	}
	
	// This should be the first time all of the objects are loaded after the referenced objects were instantiated.
	void Start()
	{
		validity_checks();
		
		m_volume_slider.numberOfSteps = NUM_OF_VOLUME_STEPS;
		
		/// initializing volume slider from soundscript volume value.. (from playerprefs)
		update_volume_slider_value(Sound.Volume);
		m_volume_slider.onValueChange += on_volume_slider_changed;
		// The box is checked when notifications are off, so its meaning is inverted.
		m_notification_checkbox.isChecked = !NotificationsManager.NotificationsEnabled;

		if(m_game_center_checkbox != null)
		{
			m_game_center_checkbox.isChecked = GameCenterScript.GameCenterEnabled;
		}

		StartCoroutine(add_checkbox_listeners_next_frame());
	}

	private IEnumerator add_checkbox_listeners_next_frame()
	{
		// The handlers are attached only after the initial isChecked values from Start have been
		// set.
		yield return new WaitForEndOfFrame();

		m_notification_checkbox.onStateChange += on_notification_checkbox_changed;
		if(m_game_center_checkbox != null)
		{
			m_game_center_checkbox.onStateChange += on_game_center_checkbox_changed;
		}
	}

	public void on_more_games_button_click()
	{
		AdSystem.show_more_games(AdSystem.MoreGamesPlacement.Menu);
	}

	public void on_back_button_click()
	{
		Menus.set_screen(ScreenType.Main);
	}

	public void on_privacy_button_click()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required");
		}
		else
		{
			// Leaving the app for the browser makes the next resume start a new session.
			SessionManager.set_start_new_session_on_resume(true);
			Application.OpenURL(URLData.PrivacyPolicyURL);
		}
	}

	public void on_terms_of_service_button_click()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required");
		}
		else
		{
			SessionManager.set_start_new_session_on_resume(true);
			Application.OpenURL(URLData.TermsOfServiceURL);
		}
	}

	public void on_social_button_click()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required");
			return;
		}
		
		Menus.set_screen(ScreenType.Social);
	}

	public void on_special_coins_button_click()
	{
		Menus.set_screen(ScreenType.Info);
	}

	/// <summary>
	/// Volume slider was changed
	/// </summary>
	/// <param name="slider_value">Slider_value.</param>
	private void on_volume_slider_changed( float slider_value  )
	{
		Sound.Volume = slider_value;
		update_volume_slider_value(slider_value);
	}

	private void update_volume_slider_value(float slider_value)
	{
		m_volume_slider.sliderValue = slider_value;
	}

	private void on_facebook_logout()
	{
		// A completed logout moves the last request time back a full window, so the next press
		// passes at once: requested at 100 and logged out at 103 gives 85, and a press at 104 is
		// accepted.
		m_facebook_logout_requests_time -= LOGOUT_REQUEST_TIMEOUT_IN_SECONDS;
	}

	public void on_facebook_logout_button_up()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required");
			return;
		}
		if(Time.time > (m_facebook_logout_requests_time + LOGOUT_REQUEST_TIMEOUT_IN_SECONDS))
		{
			m_facebook_logout_requests_time = Time.time;
			GCFacebook.logout();
		}
	}

	public void on_notification_checkbox_changed(bool check_box_state)
	{
		// The state argument is ignored and the setting is flipped, which relies on the box
		// starting in step with the setting.
		NotificationsManager.toggle_notifications();
	}

	public void on_game_center_checkbox_changed(bool check_box_state)
	{
		State.s_game_center_script.toggle_game_center_enabled_state();
	}
}
