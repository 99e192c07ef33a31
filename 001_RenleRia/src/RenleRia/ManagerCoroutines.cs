using UnityEngine;
using System.Collections;
using RenleRia.Utility;
using RenleRia;

namespace RenleRia
{
/** ManagerCoroutines
 * \~English
 * \brief Class used for two purposes. First to house Unities needed Coroutine functionality. Second to house callback functions to do the transitioning from native to mono back to native thread.
 */
public class ManagerCoroutines : MonoBehaviour {

	protected const string APIDEV_URL = "http://apidev.sdk-backend.example";
	protected const string API_URL = "http://api.sdk-backend.example";

	/// <summary>
	/// Runs inside AddComponent during Manager.Instance, before native init reads ServerBaseUrl.
	/// The URL chosen here is therefore the one init receives.
	/// </summary>
	void Awake(){
		//adds his make it so it is not destroyed on object changing
		DontDestroyOnLoad(gameObject);

		//set the url based on the build type
		if(Debug.isDebugBuild)
		{
			Manager.ServerBaseUrl = APIDEV_URL;
			GCLogging.LogLevel = GCLogging.Levels.General_Critical;
		}
		else
		{
			Manager.ServerBaseUrl = API_URL;
			GCLogging.LogLevel = GCLogging.Levels.General_Critical;
		}

		GCLogging.log_debug("APi URL is:" + Manager.ServerBaseUrl);
	}

	/// <summary>
	/// Settings are saved on pause as well as on quit, because a paused mobile app can be
	/// terminated without OnApplicationQuit.
	/// </summary>
	void OnApplicationPause(bool pause){
		if(pause)
		{
			save_manager_settings();
		}
	}

	void OnApplicationQuit(){
		//make sure to write settings file to disk
		save_manager_settings();
	}

	/// <summary>
	/// Saves leaderboards, then server settings, then the manager settings file.
	/// </summary>
	protected void save_manager_settings(){
		if(!Manager.Instance.IsInitialized){
			return;
		}

		Leaderboards.Leaderboards.Instance.save_leaderboards();

		Manager.Instance.ServerSettings.save_settings();

		Manager.Instance.save_settings();
	}

	/** connect_create_failed
	 * \~English
	 * \brief Called by the native thread connector when the an http connection failed to create correctly. This should not happen in normal circumstance.
	 * \param call_id	The request id that failed to connect
	 */
	public void connect_create_failed(string call_id){

		try{
			// int.Parse throws on a non-numeric id. The catch below also takes any exception from
			// the completion handlers, and both are logged only at debug level.
			int id = int.Parse(call_id);

			RenleRia.Net.GCHttpCall hcall = Manager.Instance.dequeue_http_request(id);

			//check if null and return if so
			if(hcall == null){
				GCLogging.log_error("connect_create_failed request was null for call id:" + call_id);
				return;
			}

			// ThreadCallError makes thread_http_call_finish call complete_with_error instead of
			// complete.
			hcall.ThreadCallError = true;

			//finish the call
			thread_http_call_finish(hcall);
		}catch(System.Exception ex){
			GCLogging.log_debug("Exception thrown, " + ex.ToString());
			GCLogging.log_debug("connect_create_failed received an invalid numeric string. Received:" + call_id);
		}

	}

	/** connection_failed
	 * \~English
	 * \brief Called by the native thread connector when the an http connection failed to connect. This does not include when the server is not found.
	 * \param call_id	The request id that failed
	 */
	public void connection_failed(string call_id){

		try{
			// Same parse and catch rules as connect_create_failed.
			int id = int.Parse(call_id);

			RenleRia.Net.GCHttpCall hcall = Manager.Instance.dequeue_http_request(id);

			//check if null and return if so
			if(hcall == null){
				GCLogging.log_error("conection_failed request was null for call id:" + call_id);
				return;
			}

			GCLogging.log_debug("Request connection failed");

			hcall.ThreadCallError = true;

			//finish the call
			thread_http_call_finish(hcall);
		}catch(System.Exception ex){
			GCLogging.log_debug("Exception thrown, " + ex.ToString());
			GCLogging.log_debug("conection_failed received an invalid numeric string. Received:" + call_id);
		}

	}

	/** http_call_finished
	 * \~English
	 * \brief Called by the native thread connector when the an http connection finished successfully.
	 * \param call_id	The request id that finished
	 */
	public void http_call_finished(string call_id){

		try{
			// Same parse and catch rules as connect_create_failed.
			int id = int.Parse(call_id);

			RenleRia.Net.GCHttpCall hcall = Manager.Instance.dequeue_http_request(id);

			//check if null and return if so
			if(hcall == null){
				GCLogging.log_error("http_call_finished request was null for call id:" + call_id);
				return;
			}

			GCLogging.log_debug("Request completed normally");

			hcall.ThreadCallError = false;

			//finish the call
			thread_http_call_finish(hcall);
		}catch(System.Exception ex){
			GCLogging.log_debug("Exception thrown, " + ex.ToString());
			GCLogging.log_debug("http_call_finished received an invalid numeric string. Received:" + call_id);
		}

	}

	//method for finalizing the http call
	private static void thread_http_call_finish(System.Object the_call){

		// Runs synchronously on the caller's thread. The object parameter is cast back to
		// GCHttpCall, and any other type is logged and ignored.
		GCLogging.log_debug("Entered ThreadPool callback therad_http_call_finished");
		RenleRia.Net.GCHttpCall http_call = the_call as RenleRia.Net.GCHttpCall;

		//check if null and return if so
		if(http_call == null){
			GCLogging.log_error("object passed to http thread finisher was not a GCHttpCall");
			return;
		}
		
		//call the finalize method
		if(http_call.ThreadCallError){
			http_call.complete_with_error();
		}else{
			http_call.complete();
		}
	}

	/// <summary>
	/// Expects a JSON object whose keys are message names and whose values are the data. Each entry
	/// becomes a KVOCentral broadcast from this object, and non-string keys are skipped.
	/// </summary>
	public void forward_broadcast(string broadcast){
		GCLogging.log_debug("Entered forward_broadcast");

		//jsonify the data
		Hashtable data_action = MiniJSON.jsonDecode(broadcast) as Hashtable;

		//check if data_action is null
		if(data_action == null){
			GCLogging.log_error("failed to decode json broadcast: " + broadcast);
			return;
		}

		//forward the callback
		foreach(DictionaryEntry entry in data_action)
		{
			string notice = entry.Key as string;
			if(notice == null){
				GCLogging.log_error("Message was null for broadcast:" + broadcast);
				continue;
			}
		
			//send message through KVOCentral
			KVOCentral.broadcast_message(this, notice, entry.Value);
		}
	}

	/// <summary>
	/// Broadcasts from this object, which Manager.native_finished turns into a Manager broadcast,
	/// then starts the update loop. Every call starts another update coroutine.
	/// </summary>
	public void init_finished(string finished){
		GCLogging.log_trace("Native Init finished");

		//send notice through broadcast
		KVOCentral.broadcast_message(this, Manager.NATIVE_INIT_FINISHED);

		//start up the fixedupdate coroutine
		StartCoroutine(Manager.Instance.run_fixed_update());
	}
}
}
