/*
 * Ties an analytics session to the application lifecycle. On wake it subscribes to the session
 * manager's resume, pause and quit events, starts a session with the QA key in debug builds or the
 * production key otherwise, turns off the binding's debug output and reports the game version. A
 * resume that begins a new session repeats the start and the version report. A pause that ends the
 * session first raises a static event and then stops the session, while quit stops it directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class Kontagent : MonoBehaviour
{
	public const int DATA_PARAMETER_CHARACTER_LIMIT = 2000;

	public static event System.Action s_on_before_stop_session;

	void Awake()
	{
		SessionManager.on_application_resume_event += on_application_resume;
		SessionManager.on_application_pause_event  += on_application_pause;
		SessionManager.on_application_quit_event   += on_application_quit;

		init_kontagent();

		disable_debug();

		send_version_number();
	}

	void init_kontagent()
	{
		string kontagent_key;
		if (Debug.isDebugBuild)
		{
			kontagent_key = AppIDs.KontagentQaId;
		}
		else
		{
			kontagent_key = AppIDs.KontagentProductionID;
		}
		
		start_session(kontagent_key, false, SystemInfoHelper.get_kontagent_id());
	}

	void on_application_resume(bool new_session)
	{
		if (new_session)
		{
			init_kontagent();
			send_version_number();
		}
	}

	void send_version_number()
	{
		send_device_information(sGame.get_current_version().ToString());
	}

	void on_application_pause(bool session_ending)
	{
		if (session_ending)
		{
			if (s_on_before_stop_session != null)
			{
				s_on_before_stop_session();
			}

			stop_session();
		}
	}

	void on_application_quit()
	{
		stop_session();
	}

	static void stop_session()
	{
		KontagentBinding.stopSession();
	}

	static void start_session(string kontagent_id, bool test_mode, string device_id)
	{
		KontagentBinding.startSession(kontagent_id, test_mode, null, true, null, null, device_id);
	}

	public static void custom_event(string event_name, Dictionary<string, string> optional_params)
	{
		KontagentBinding.customEvent(event_name, optional_params);
	}

	static void send_device_information(string version_number)
	{
		Dictionary<string, string> optional_params = new Dictionary<string, string>();
		// The version string is sent under the key v_maj.
		optional_params.Add("v_maj", version_number);
		KontagentBinding.sendDeviceInformation(optional_params);
	}

	static void disable_debug()
	{
		KontagentBinding.disableDebug();
	}
}
