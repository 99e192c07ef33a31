/*
 * Runs one-time startup for the RenleRia Manager: the first instance of this component to wake
 * loads or creates the encrypted settings file, then loads server settings and leaderboard data;
 * any later instance returns at once.
 */
using UnityEngine;
using P31RenleRia = RenleRia.File;
using RenleRia.Utility;
using RenleRia;
using RenleRia.ApiActions.Internal;

//this class init the Manager instance
public class RenleRiaManagerComponent : MonoBehaviour {
	
	protected string m_settings_file_name = "renleria_manager.json";
	
	protected static bool s_initialized = false;
	
	// Use this for initialization
	void Awake () {
		if(s_initialized){
			return;
		}
		
		GCLogging.log_trace("Entering Awake for RenleRiaManagerComponent");
		
		// Set before loading, so a failed load is not retried by later instances.
		s_initialized = true;
		
		if(Manager.AppId == 0){
			Debug.LogError("AppId is 0. Perhaps the AppId hasn't been set yet.");
		}
		
		if(!Manager.Instance.load_settings(Application.persistentDataPath + Manager.system_dir_seperator() + m_settings_file_name, true, Manager.Instance.EKey))
		{
			GCLogging.log_error("Failed to load or create the settings file for the RenleRia.Manager instance.");
			// On failure, server settings and leaderboards stay unloaded.
			return;
		}
		
		Manager.Instance.ServerSettings.load_settings();

		RenleRia.Leaderboards.Leaderboards.Instance.load_leaderboards();
		RenleRia.Leaderboards.Leaderboards.Instance.load_server_settings();
		
		GCLogging.log_trace("Leaving Awake");
	}
}
