/*
 * Keeps one persistent instance that links Flurry session tracking to app pause and resume. A
 * pause that ends the session closes the Flurry session; a resume clears the initialized flag so
 * init starts a new session with the device ID as user ID.
 */
using UnityEngine;

public class FlurryData : MonoBehaviour {
	private static FlurryData s_instance;
	
	void Awake()
	{
		// A duplicate destroys itself before subscribing, so only the kept instance handles the
		// events.
		if(s_instance)
		{
			Debug.LogWarning("Flurry: more than one Flurry object in the scene (" + Application.loadedLevel + ")!\n" +
				"Destroying myself, There can only be one!", this);
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);

		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_resume_event += on_application_resume;
	}

	public static FlurryData get_instance()
	{
		return s_instance;
	}

	private static bool s_initialized = false;
	public static void init()
	{
		if(s_initialized)
			return;
		s_initialized = true;
		FlurryAndroid.onStartSession( AppIDs.FlurryApiKey, false, false);
		FlurryAndroid.setUserID(UnityEngine.SystemInfo.deviceUniqueIdentifier);
	}

	private void on_application_pause(bool session_ending)
	{
		if(session_ending)
			send_flurry_data();
	}
	private void on_application_resume(bool start_new_session)
	{
		// Clearing the flag makes init open a new session even though one started earlier.
		s_initialized = false;
		init();
	}

	public static void send_flurry_data()
	{
		if(!s_initialized)
			init();
		FlurryAndroid.onEndSession();
	}
}
