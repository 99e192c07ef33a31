/*
 * Forwards Unity's application pause, resume and quit callbacks to static events through a single
 * lazily created instance. Pause and resume listeners also get a flag that says whether a new
 * session should start.
 */
using System;

using UnityEngine;

public class SessionManager : MonoBehaviour 
{
	private static bool s_start_new_session_on_next_resume = true;
	private static SessionManager s_instance;
	
	public static event Action<bool> on_application_pause_event;
	public static event Action<bool> on_application_resume_event;
	public static event Action on_application_quit_event;
	
	
	public static SessionManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GameObject("SessionManager").AddComponent<SessionManager>();
			}
			return s_instance;
		}
	}
	
	public static void set_start_new_session_on_resume(bool on_off)
	{
		s_start_new_session_on_next_resume = on_off;
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			if (on_application_pause_event != null)
			{
				on_application_pause_event(s_start_new_session_on_next_resume);
			}
		}
		else
		{
			// The flag is read and then reset to true, so set_start_new_session_on_resume(false)
			// affects only the next resume; pause events see the value without clearing it.
			bool start_new_session_on_next_resume = s_start_new_session_on_next_resume;
			s_start_new_session_on_next_resume = true;
			
			if (on_application_resume_event != null)
			{
				on_application_resume_event(start_new_session_on_next_resume);
			}
		}
	}
	
	void OnApplicationQuit()
	{
		if (on_application_quit_event != null)
		{
			on_application_quit_event();
		}
		
		if (Platforms.platform == Platform.AMAZON_NEW)
		{
			FlurryData.send_flurry_data();
		}
	}
}
