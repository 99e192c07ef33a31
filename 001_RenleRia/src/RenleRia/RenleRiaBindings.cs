/*
 * Bridges Unity code to an Android Java plugin class through AndroidJavaClass static calls. The
 * plugin class is looked up once in the static constructor and shared by the methods below. init
 * passes the Unity object name, API URL, current activity and persistent data path to the plugin,
 * and network_type asks it for a network name. get_renleria_path answers from Unity alone without
 * calling into Java.
 */
using UnityEngine;
using RenleRia.Errors;
using RenleRia.File;
using RenleRia.Utility;

namespace RenleRia
{
	// Class that interacts with platform specific code

	internal class RenleRiaBindings
	{
		#region Private Methods
		private const string DEFAULT_NETWORK_NAME		= "ethernet";
		private const string RENLERIA_FOLDER_NAME			= "/renleria";
		private const string RAW_FOLDER_NAME			= "/raw";
		private const string JAVA_MANAGER_BINDINGS_CLASS= "com.dalratec.renleria.RenleRiaManagerBindings";
		private const string JAVA_UNITY_PLAYER_CLASS	= "com.unity3d.player.UnityPlayer";
		private const string JAVA_FUNC_CURRENT_ACTIVITY	= "currentActivity";
		private const string JAVA_FUNC_INIT				= "renleria_init";
		private const string JAVA_FUNC_NETWORK_TYPE		= "renleria_network_type";
		private const string JAVA_FUNC_RENLERIA_PATH		= "renleria_get_renleria_path";
		#endregion
		
		#region Static Members
		private static AndroidJavaClass s_plugin_class;
		#endregion

		#region Static Construction
		static RenleRiaBindings()
		{
			GCLogging.log_trace( "Fetching plugin binding class" );
			// Runs once, on first use of the class, and later calls reuse this handle.
			s_plugin_class = new AndroidJavaClass( JAVA_MANAGER_BINDINGS_CLASS );
			if( s_plugin_class == null )
				GCLogging.log_debug( "unable to get plugin binding class" );
		}
		#endregion

		#region Public Methods

		public static AndroidJavaClass JavaObject
		{
			get{ return s_plugin_class; }
		}

		public static void init( string unity_obj_name, string api_url )
		{
			GCLogging.log_trace( "Init Entered" );
			if( s_plugin_class == null )
				return;
			
			AndroidJavaClass unityPlayerClass = new AndroidJavaClass( JAVA_UNITY_PLAYER_CLASS );
			// The current activity comes from Unity's player class and goes to the plugin with the
			// other init values.
			AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>(JAVA_FUNC_CURRENT_ACTIVITY);
			s_plugin_class.CallStatic( JAVA_FUNC_INIT, unity_obj_name, api_url, activity, Application.persistentDataPath );
		}
		
		public static string network_type()
		{
			if( s_plugin_class == null )
				return string.Empty;

			// Returns the Java string as is; an empty string comes back only when no plugin class
			// is held.
			return s_plugin_class.CallStatic<string>( JAVA_FUNC_NETWORK_TYPE );
		}

		public static string get_renleria_path()
		{
			return Application.persistentDataPath;
		}
		#endregion

	}
}
