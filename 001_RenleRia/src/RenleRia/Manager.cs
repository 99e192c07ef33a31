using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.Utility;
using RenleRia.Net;
using RenleRia;
using P31RenleRia = RenleRia.File;

namespace RenleRia
{
/** Manager
 * \~English
 * \brief Manager class for RenleRia. Two corresponding objects with the manager class. First being ManagerCoroutines class. The second is a RenleRiaSettingsComponent object which derives from UnityEngine.MonoBehavior.
 * 
 * The manager class handles the creation and running of all requests seemlessly and should not need to be handled in any other way besides calling the Instance property in a Unity Engine file.
 */
public sealed class Manager
{
	//internal constants
	private const string INTERNAL_SETTING_ID = "gc_internal_id";
	/// <summary>
	/// Appended to the stored internal id to form EKey. Changing it changes the key, so files
	/// previously encrypted with EKey no longer decrypt.
	/// </summary>
	private const string INT_SETTING_ADD = "KEY_SUFFIX_PLACEHOLDER";
	private const string MANAGER_UNITY_OBJECT = "RenleRia Coroutine Starter";
	private const string QUERY_KEY = "query";
	private const string BODY_KEY = "body";
	private const string KEY_KEY = "key";
	private const string AUTH_KEY = "Auth";
	private const string ACCEPTS_HEADER = "Accepts";
	private const string CONTENT_TYPE_HEADER = "Content-type";
	private const string ACCEPTS_TYPE = "application/json";
	private const string CONTENT_TYPE = "application/json";
	/// <summary>
	/// Return codes of GCBaseAction.rerun_action. Any other value keeps the action in the waiting
	/// queue.
	/// </summary>
	private const int ACTION_FINISHED = -1;
	private const int ACTION_RERUNNING = 1;
	private const string WINDOWS_PATH_SEP = "\\";
	private const string UNIX_PATH_SEP = "/";
	private const string RENLERIA_PATH = "renleria";
	private const string RENLERIA_MANAGED_PATH = "managed";
	private const string RENLERIA_PROMO_PATH = "promotion";

	//public const strings
	///! Message notification for KVOCentral that the native initialization has finished
	public const string NATIVE_INIT_FINISHED = "Manager.NativeInitFinished";
	///! Message notification for KVOCentral that the native initialization has been verified that it finished
	public const string FINISH_STARTUP = "Manager.FinishStartup";

	//fields
	private static int s_app_id = 0;
	private static string s_default_server_url = "http://api.sdk-backend.example";
	/// <summary>
	/// Volatile so the unlocked first check in Instance sees a fully published instance.
	/// </summary>
	private static volatile Manager s_instance = null;
	private static object s_lock_object = new object();
	private static string s_encrypt_key = string.Empty;
	private static bool s_native_initialized = false;
	private static string s_renleria_managed_path = null;
	private static string s_renleria_promotion_path = null;
	private static string s_renleria_path = null;
	
	//members
	private ManagerCoroutines m_coroutine_obj = null;
	private RenleRia.File.GCJsonFile m_settings = null;
	private int m_next_call_id = 0;
	private bool m_initialized;
	private string m_device_id = string.Empty;
	private ServerSettings m_server_settings = new ServerSettings();

	private List<GCBaseAction> m_waiting_queue = new List<GCBaseAction>();
	private List<GCBaseAction> m_running_queue = new List<GCBaseAction>();
	private Dictionary<int, GCHttpCall> m_requests_running = new Dictionary<int, GCHttpCall>();
	
	private Queue<Action> m_callbacks = new Queue<System.Action>();
	
	private readonly object m_callback_lock = new object();
	private readonly object m_waiting_lock = new object();
	private readonly object m_running_lock = new object();


	/// <summary>
	/// s_instance is assigned first, so anything reached from this constructor that reads Instance
	/// gets this object instead of building a second one.
	/// </summary>
	private Manager (ManagerCoroutines go){
		s_instance = this;
		m_coroutine_obj = go;

		m_device_id = SystemInfoUtils.get_vendor_id();

		string internal_id = string.Empty;

		// The internal id is an MD5 of the vendor id, stored once in PlayerPrefs. EKey then stays
		// the same on later launches even if the vendor id changes.
		if(PlayerPrefs.HasKey(INTERNAL_SETTING_ID))
		{
			internal_id = PlayerPrefs.GetString(INTERNAL_SETTING_ID);
		}
		else
		{
			internal_id = Crypto.gc_md5(SystemInfoUtils.get_vendor_id());
			PlayerPrefs.SetString(INTERNAL_SETTING_ID,internal_id);
			PlayerPrefs.Save();
		}

		// Each path ends with a separator: root/renleria/, root/renleria/managed/ and
		// root/renleria/promotion/.
		s_renleria_path = RenleRiaBindings.get_renleria_path() + system_dir_seperator() + RENLERIA_PATH + system_dir_seperator();
		s_renleria_managed_path = s_renleria_path + RENLERIA_MANAGED_PATH + system_dir_seperator();
		s_renleria_promotion_path = s_renleria_path + RENLERIA_PROMO_PATH + system_dir_seperator();

		//set the observer for the native init to be finished
		KVOCentral.add_observer(go, NATIVE_INIT_FINISHED, KVOCentral.NotificationTypes.MessageBroadcast, native_finished);

		// The NATIVE_INIT_FINISHED observer is registered before RenleRiaBindings.init below, so
		// the finish broadcast from the coroutine object cannot arrive before it exists.
		s_encrypt_key = internal_id + INT_SETTING_ADD;

		//init the native binding
		RenleRiaBindings.init(go.name, s_default_server_url);

		m_initialized = true;

	}

	/// <summary>
	/// Handles the coroutine object's NATIVE_INIT_FINISHED once. It unsubscribes, sets the flag,
	/// and rebroadcasts from the Manager so listeners can observe Manager.Instance.
	/// </summary>
	void native_finished(string message, object obj){
		if(message != NATIVE_INIT_FINISHED){
			return;
		}

		//remove observer
		KVOCentral.remove_observer(AttachedGameObject, NATIVE_INIT_FINISHED, native_finished);
		
		s_native_initialized = true;

		//resend the native finished notification for anyone who is listening for it
		//this message will be sent form another object
		KVOCentral.broadcast_message(this, NATIVE_INIT_FINISHED);

	}

	//properties

	/** IsInitialized
	 * \~English
	 * \brief Returns if the manager class is initalized, i.e. Instance was accain called at some point.
	 */
	public bool IsInitialized { 
		get
		{ 
			return m_initialized; 
		} 
	}

	/** IsNativeInitialized
	 * \~English
	 * \brief Returns if the native initialization finished.
	 */
	public bool IsNativeInitialized {
		get
		{
			return s_native_initialized;
		}
	}

	/** Instance
	 * \~English
	 * \brief Gets the instance of the manager class.
	 */
	public static Manager Instance{
		// Double-checked lock, so the hidden GameObject and the Manager are created once. This
		// creates a GameObject, so the first call must come from Unity's main thread.
		get{
			if(s_instance == null){
				lock(s_lock_object){
					if(s_instance == null){
						//create unity object
						ManagerCoroutines go = new GameObject().AddComponent<ManagerCoroutines>();
						go.name = MANAGER_UNITY_OBJECT;
						// AddComponent runs ManagerCoroutines.Awake immediately. That sets
						// ServerBaseUrl by build type before this constructor passes it to
						// RenleRiaBindings.init.
						s_instance = new Manager(go);
					}
				}
			}
			return s_instance;
		}
	}

	/** ServerBaseUrl
	 * \~English
	 * \brief Gets or sets the base url for the server RENLERIA. Defaults to the production API url. Empty values are ignored.
	 */
	public static string ServerBaseUrl {
		get { return s_default_server_url;}
		set { 
			if(!string.IsNullOrEmpty(value))
			{
				s_default_server_url = value;	
			}
		}
	}

	/** ServerSettings
	 * \~English
	 * \brief Gets the ServerSettings instance for requesting the server settings file and determining which spoofs are available to call on the server.
	 */
	public ServerSettings ServerSettings{
		get{ return m_server_settings;}
	}

	/** DeviceId
	 * \~English
	 * \brief Gets the device id for the current mobile device. If on a platform that doesn't support device id then it is the unity graphic device name
	 */
	public string DeviceId{
		get{ return m_device_id;}
	}

	/** AppId
	 * \~English
	 * \brief Gets or sets the application id of the game using the RenleRia. The value is set internally by RenleRiaSettingsComponent object.
	 */
	public static int AppId{
		get{ return s_app_id;}
		set{ s_app_id = value;}
	}

	/** EKey
	 * \~English
	 * \brief Gets the generated encryption key. This value is initialized when the Manager instance is created.
	 */
	public string EKey{
		get { return s_encrypt_key;}
	}

	/** AttachedGameObject
	 * \~English
	 * \brief Gets the ManagerCoroutine GameObject that is currently being used by unity for calling coroutines on, broadcasting messages, and receiving callbacks from the native bindings.
	 */
	public ManagerCoroutines AttachedGameObject{
		get { return m_coroutine_obj;}
	}

	/** Settings
	 * \~English
	 * \brief Gets the GCJsonFile settings object created by load_settings.
	 */
	public RenleRia.File.GCJsonFile Settings {
		get {return m_settings;}
	}

	/** RenleRiaManagedPath
	 * \~English
	 * \brief Gets the path to save managed files such as json files.
	 */
	public static string RenleRiaManagedPath {
		get {return s_renleria_managed_path; }
	}

	/** RenleRiaPromotionPath
	 * \~English
	 * \brief Gets the path to save the promotion files.
	 */
	public static string RenleRiaPromotionPath {
		get { return s_renleria_promotion_path; }
	}

	/** RenleRiaPath
	 * \~English
	 * \brief Gets the path to RENLERIA system data on the target device.
	 */
	public static string RenleRiaPath {
		get { return s_renleria_path; }
	}


	//public methods

	/** add_callback
	 * \~English
	 * \brief Used by internal RenleRia classes to add a method to be run on the main thread.
	 * \param handler	The action to be called
	 */
	public void add_callback(Action handler){

		// Handlers may be queued from any thread. run_fixed_update drains them on the main thread.
		lock(m_callback_lock){
			m_callbacks.Enqueue(handler);
		}
	}

	/** add_request_to_waiting
	 * \~English
	 * \brief Used by internal RenleRia classes to add a GCBaseAction to the waiting queue
	 * \param request	A base action derived from GCBaseAction
	 */
	public void add_request_to_waiting(GCBaseAction request){

		lock(m_waiting_lock){
			m_waiting_queue.Add(request);
		}
	}

	/** add_request_to_running
	 * \~English
	 * \brief Used by internal RenleRia classes to add a GCBaseAction to the running queue
	 * \param request	A base action derived from GCBaseAction
	 */
	public void add_request_to_running(GCBaseAction request){

		lock(m_running_lock){
			m_running_queue.Add(request);	
		}
	}

	/** remove_request_from_running
	 * \~English
	 * \brief Used by internal RenleRia classes to remove a GCBaseAction from the running queue
	 * \param request	A base action derived from GCBaseAction
	 */
	public void remove_request_from_running(GCBaseAction request){
		lock(m_running_lock){
			if(m_running_queue.Contains(request)){
				m_running_queue.Remove(request);
			}
		}
	}


	/** run_fixed_update
	 * \~English
	 * \brief Coroutine method that is used to run actions on every fixed update
	 */
	public IEnumerator run_fixed_update(){

		int act = 0;

		// Seconds of Time.time allowed per batch of work before waiting for the next fixed update.
		var max_run_time = 0.5f;
		var current_start = 0.0f;

		while(IsInitialized){

			yield return new WaitForFixedUpdate();

			current_start = Time.time;

			//run each request in the waiting queue, remove from waiting if completed, if running state is true move to running queue
			for(int x = 0; x < m_waiting_queue.Count; ++x){

				if(current_start + max_run_time < Time.time){
					yield return new WaitForFixedUpdate();
					current_start = Time.time;
				}

				GCBaseAction baction = m_waiting_queue[x];
				// ACTION_RERUNNING moves the action to the running queue, and ACTION_FINISHED
				// drops it. Any other result keeps it waiting for the next pass.
				act = baction.rerun_action();

				if(act == ACTION_RERUNNING){
					m_waiting_queue.Remove(baction);
					m_running_queue.Add(baction);
				}else if(act == ACTION_FINISHED){
					m_waiting_queue.Remove(baction);

				}

			}


			lock(m_callback_lock){

				//run stored callbacks for main thread to run
				while(m_callbacks.Count != 0){

					if(current_start + max_run_time < Time.time){
						yield return new WaitForFixedUpdate();
						current_start = Time.time;
					}

					//get the callback
					Action handler = m_callbacks.Dequeue();
					
					//run the callback
					handler();
				}

			}

			
			//run actions on the server settings
			m_server_settings.run_update();

			if(current_start + max_run_time < Time.time){
				yield return new WaitForFixedUpdate();
				current_start = Time.time;
			}

			//run updated on the leaderboards component
			if(Leaderboards.Leaderboards.Instance != null){
				Leaderboards.Leaderboards.Instance.run_update();
			}

		}

	}

	/** load_settings
	 * \~English
	 * \brief Sets the settings managed file that the system will use to load data from the server and store data in the form of settings
	 * \param file_path The path to the settings file to use
	 * \param encrypted Should the settings file be saved in an encrypted manner.
	 * \param key	The key to use for encrypting/ decrypting
	 * \returns true on successfully setting the new settings file
	 */
	public bool load_settings(string file_path, bool encrypted = false, string key = null){

		//check if settings already created and then save the file
		if(m_settings != null){
			// The current settings are written out before being replaced so their data is kept.
			m_settings.save_file();
		}

		//create the settings file
		m_settings = new RenleRia.File.GCJsonFile();

		// If loading fails, a new file is created at the same path. The result then reports
		// whether creation succeeded.
		if(!m_settings.load_file(file_path, encrypted, key))
		{
			return m_settings.create_file(file_path, encrypted, key);
		}

		return true;
	}

	/** save_settings
	 * \~English
	 * \brief Saves the settings to the managed file.
	 * \return true on success.
	 */
	public bool save_settings(){
		if(m_settings == null){
			return false;
		}

		return m_settings.save_file();
	}

	/** system_dir_seperator
	 * \~English
	 * \brief Returns the directory seperator for the target device
	 */
	public static string system_dir_seperator(){
		// Always returns "/", on every platform.
		return UNIX_PATH_SEP;
	}

	//internal methods

	//RenleRia internal method done for error catching and deque logic
	public void enqueue_http_call(GCHttpCall call){
		// Ids start at 1 and increase with each call. The native side reports completion by this
		// id.
		call.CallId = ++m_next_call_id;
		m_requests_running.Add(call.CallId, call);
	}

	//RenleRia internal method done for error catching and deque logic
	public GCHttpCall dequeue_http_request(int call_id){

		GCHttpCall call = null;

		// An unknown or already dequeued id returns null. Callers log it and ignore a second
		// report for the same call.
		if(m_requests_running.ContainsKey(call_id)){

			call = m_requests_running[call_id];

			//remove the call from the dictionary
			m_requests_running.Remove(call_id);
		}

		return call;
	}

}
}
