/*
 * Shows a temporary status line, optionally with animated dots, through one scene instance whose
 * text is published as an EZData string property. Awake registers the instance and hides its
 * object, and the static show_message calls then activate it and start a coroutine. Only one
 * coroutine drives the display at a time. A later call replaces the text and restarts the timer
 * through shared static fields, and the running loop picks these up before it clears the text and
 * hides the object.
 */
using System;
using System.Collections;
using UnityEngine;

public class StatusMessage : MonoBehaviour
{
	private const float DEFAULT_MESSAGE_DURATION		= 3.0f;
	
	private const float IAP_CONNECTING_MESSAGE_DURATION	= 5.0f;
	
	private const float TIME_BETWEEN_ELLIPSIS			= 0.2f;
	
	private const string CONNECTING_TEXT				= "Connecting...";
	
	public const string NO_INTERNET_MESSAGE				= "Internet Connection Required";
	
	public const string BILLING_NOT_SUPPORTED_TEXT		= "Billing is not supported on this device.";
	
	public const string VALNERO_NOT_SUPPORTED_TEXT	= "This feature is not supported.";
	
	public const string PURCHASED_CANCELLED_TEXT		= "Purchase Canceled";

	public const string IAP_VALIDATION_FAILED_TEXT		= "The product receipt was invalid.";

	public const string GAME_CENTER_TOGGLE_TEXT			= "Restart for this setting to take effect.";

	public const string STORE_IS_BUSY_TEXT				= "The store is busy. Please try again.";
	public const float STORE_IS_BUSY_MESSAGE_DURATION	= 5f;

	public const float BILLING_NOT_SUPPORTED_DURATION	= 5f;
	
	private const string PERIOD_TEXT					= ".";
	
	private GameObject m_game_object;
	
	//--------------------------------------------------------------------
	private static StatusMessage 	s_instance						= null;
	
	/// <summary>
	/// Shared with any running coroutine so that later calls can retarget it.
	/// </summary>
	private static bool				s_show_message_coroutine_active	= false;
	private static float			s_show_message_start_time		= 0f;
	private static float			s_message_duration				= 0f;
	private static bool				s_animate_ellipsis				= false;
	/// <summary>
	/// Dots are added while the count is at most this value, so six dots appear before the text
	/// resets.
	/// </summary>
	private static int				MAX_ELLIPSIS_MARKS				= 5;
	//--------------------------------------------------------------------

	private static readonly EZData.Property<string> _privateTextProperty = new EZData.Property<string>();
	public static EZData.Property<string> TextProperty {
		get { return _privateTextProperty; }
	}
	public static string Text {
		get { return TextProperty.GetValue(); }
		set { TextProperty.SetValue(value); }
	}
	
    /// <summary>
    /// Hides the object at startup; only show_message_instance shows it again.
    /// </summary>
    void Awake() {
        
        s_instance = this;
        
        m_game_object 	= gameObject;
        UIPanel panel 	= GetComponent<UIPanel>();
		
		m_game_object.SetActive(false);
        
        if (panel != null) {
            panel.enabled       = true;
        }
	}
	
	/// <summary>
	/// Calls to this method are compiled only in editor builds.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks() {
		if (m_game_object == null) {
			Debug.LogError("m_game_object is null", this);
		}
	}
	
	
	public static void show_connecting_message() {
		// Either flag animates the dots.
		show_message(CONNECTING_TEXT, message_duration:IAP_CONNECTING_MESSAGE_DURATION, ellipsis_animation:true, animate_ellipsis:false);
	}

	/// <summary>
	/// Returns silently if no instance has run Awake yet. The two ellipsis flags are combined, so
	/// either one turns the dots on.
	/// </summary>
	public static void show_message(string message, float message_duration = DEFAULT_MESSAGE_DURATION, bool ellipsis_animation = false, bool animate_ellipsis = false) {
		if(s_instance == null) {
			return;						
		}
		
		s_instance.show_message_instance(message, message_duration, ellipsis_animation || animate_ellipsis);
	}
	
	private void show_message_instance(string message, float message_duration, bool animate_ellipsis) {
		m_game_object.SetActive(true);
		StartCoroutine(show_message_coroutine(message, message_duration, animate_ellipsis));
	}
	
	private IEnumerator show_message_coroutine(string message, float message_duration, bool animate_ellipsis) {
		if (String.IsNullOrEmpty(message) || message_duration <= 0) {
			yield break;
		}
		
		Text = message;

		s_show_message_start_time		= Time.time;
		s_message_duration				= message_duration;
		s_animate_ellipsis				= animate_ellipsis;
		
		// A loop is already running and will read the new start time and duration, so this
		// coroutine just ends.
		if (s_show_message_coroutine_active) {
			yield break;
		}
		
		float	time_of_last_ellipsis		= 0;
		int		num_of_ellipsis_periods		= 0;
		
		s_show_message_coroutine_active	= true;
		
		while (Time.time - s_show_message_start_time < s_message_duration) {
			yield return new WaitForEndOfFrame();
			
			// time_of_last_ellipsis starts at 0, so the first dot appears on the first frame and
			// then one more every 0.2 seconds. For example, Connecting... gains up to six extra
			// dots and then returns to the plain message.
			if (s_animate_ellipsis &&
				time_of_last_ellipsis + TIME_BETWEEN_ELLIPSIS < Time.time) {
				
				if (num_of_ellipsis_periods > MAX_ELLIPSIS_MARKS) {
					Text						= message;
					num_of_ellipsis_periods		= 0;
				}
				else {
					Text						= Text + PERIOD_TEXT;
					++num_of_ellipsis_periods;
				}
				
				time_of_last_ellipsis		= Time.time;
			}
		}
		
		// Cleared and hidden only once the duration from the latest call has passed since that
		// call.
		Text							= String.Empty;
		s_show_message_coroutine_active	= false;
		
		m_game_object.SetActive(false);
	}
}
