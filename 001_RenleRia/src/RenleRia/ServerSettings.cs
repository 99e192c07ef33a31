/*
 * Holds server-provided settings, falls back to defaults found by reflection and refreshes them
 * from the server on a timer. The constructor looks for a static get_settings method on a
 * ServerDefaults type and copies its dictionary. load_settings and save_settings move values
 * between this object and the manager's settings under one key. run_update does nothing until the
 * interval has passed and no fetch is running. It then starts a GCSSettingsAction, merges the
 * returned values and announces each changed key through KVOCentral. Lookups prefer server values
 * over defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.Utility;

namespace RenleRia
{
	public class ServerSettings
	{
		#region Local Variables
		// Private
		private const string SERVER_SETTINGS_KEY			= "server_settings";
		private const string DEFAULTS_TYPE_NAME				= "RenleRia.ServerDefaults";
		private const string DEFAULTS_METHOD_NAME			= "get_settings";
		private const string SERVER_CHECK_INTERVAL			= "ServerSettings.IntervalCheck";
		private Dictionary<string, object> m_settings		= new Dictionary<string, object>();
		private Dictionary<string, object> m_defaults;
		/// <summary>
		/// Minimum gap between server fetches, added to m_last_check in run_update.
		/// </summary>
		private int m_check_server_interval_sec				= 90;
		private double m_last_check;
		private bool m_running_check						= false;
		#endregion

		#region Public Methods
		public ServerSettings()
		{
			GCLogging.log_trace( "Entered ServerSettings Constructor" );
			// Starting the clock here means the first server fetch waits a full interval after
			// construction.
			m_last_check = DateTimeUtils.get_epoch_utc_timestamp_double();

			// Type.GetType with a name that is not assembly-qualified searches only the calling
			// assembly and mscorlib, so the defaults type must live there.
			try
			{
				// Look for the class
				Type defaults_type = Type.GetType( DEFAULTS_TYPE_NAME );
				if( defaults_type == null )
				{
					GCLogging.log_error( "ServerDefaults not found" );
					return;
				}

				// Get the get setting function
				MethodInfo defaults_method = defaults_type.GetMethod( DEFAULTS_METHOD_NAME );
				if( defaults_method == null )
				{
					GCLogging.log_error( "Couldn't find get_settings" );
					return;
				}
				
				// Run
				Dictionary<string, object> new_defaults = (Dictionary<string, object>)defaults_method.Invoke( null, null );
				// get_settings is invoked with no target and no arguments, so it must be static
				// and parameterless; a non-Dictionary result throws and lands in the catch. The
				// result is copied, so later changes to it don't reach m_defaults.
				if( new_defaults != null )
					m_defaults = new Dictionary<string, object>( new_defaults );
				
				// Log Results
				if( GCLogging.LogLevel == GCLogging.Levels.Trace && m_defaults != null )
				{
					StringBuilder builder = new StringBuilder();
					foreach( KeyValuePair<string, object> item in m_defaults )
					{
						builder.Append( "ServerSetting Default key:" + item.Key + " value:" + item.Value + "\n" );
					}
					
					GCLogging.log_trace( builder.ToString() );
				}
			}
			catch( Exception )
			{
				GCLogging.log_warning( "Failed to find the ServerDefaults or the method get_settings. Not a problem if the game doesn't need them" );
			}
		}

		public void load_settings()
		{
			GCLogging.log_trace( "Entered ServerSettings.load_settings" );
			Hashtable loaded_server_settings = Manager.Instance.Settings.get_setting( SERVER_SETTINGS_KEY, null ) as Hashtable;
			if( loaded_server_settings == null )
			{
				GCLogging.log_error( "No ServerSettings in Manager settings yet." );
				return;
			}

			foreach( DictionaryEntry entry in loaded_server_settings )
			{
				// Add throws on a key already present, so this expects m_settings to be empty, as
				// it is before the first load.
				m_settings.Add( entry.Key.ToString(), entry.Value );
			}
		}

		public void save_settings()
		{
			Hashtable server_settings = new Hashtable();
			// Server values win; defaults are saved only when no server values are held, and
			// nothing is stored when both are absent.
			if( m_settings.Count != GCConstants.ZERO )
			{
				foreach( KeyValuePair<string, object> pair in m_settings )
				{
					server_settings.Add( pair.Key.ToString(), pair.Value );
				}
			}
			else if( m_defaults != null )
			{
				foreach( KeyValuePair<string, object> pair in m_defaults )
				{
					server_settings.Add( pair.Key.ToString(), pair.Value );
				}
			}
			else// Nothing to save
				return;

			Manager.Instance.Settings.set_setting( SERVER_SETTINGS_KEY, server_settings );
		}

		public object get_setting( string key )
		{
			// Example: with "speed" fetched as 5 and defaulted as 3, this returns 5; with neither,
			// null.
			if( m_settings.ContainsKey( key ) )
				return m_settings[key];
			else if( m_defaults != null && m_defaults.ContainsKey( key ) )
				return m_defaults[key];

			return null;
		}

		public string get_setting_str( string key )
		{
			// Non-string values come back as null because of the as cast.
			if( m_settings.ContainsKey( key ) )
				return m_settings[key] as string;
			else if( m_defaults != null && m_defaults.ContainsKey( key ) )
				return m_defaults[key] as string;
			
			return null;
		}

		public bool get_setting_int( string key, out int val )
		{
			val = GCConstants.ZERO;
			// Convert.ToString(null) is an empty string, so a missing key fails the parse and
			// returns false with val 0; a stored 42 becomes "42" and parses, while 3.5 fails.
			string str = Convert.ToString( get_setting( key ) );

			return int.TryParse( str, out val );
		}

		public bool get_setting_double( string key, out double val )
		{
			val = GCConstants.ZERO_DOUBLE;
			string str = Convert.ToString( get_setting( key ) );

			// double.TryParse uses the current culture, so text whose decimal separator differs
			// from the culture's can fail to parse.
			return double.TryParse( str, out val );
		}

		public void run_update()
		{
			// Make sure we don't need to check yet
			double now = DateTimeUtils.get_epoch_utc_timestamp_double();
			// Example: with m_last_check at 1000 and an interval of 90, nothing happens before now
			// reaches 1090, nor while a fetch is still running.
			if( now < m_last_check + m_check_server_interval_sec || m_running_check == true )
				return;

			GCLogging.log_trace( "Getting server config from server" );
			// Set before the request starts and cleared by either listener, so overlapping calls
			// don't start a second fetch.
			m_running_check = true;
			GCSSettingsAction action = new GCSSettingsAction();
			action.add_success_listener( (GCBaseAction obj, object data ) => 
			{
				ArrayList server_settings = data as ArrayList;
				if( server_settings == null )
				{
					GCLogging.log_error( "settings was not a hashtable" );
					m_last_check = DateTimeUtils.get_epoch_utc_timestamp_double();
					m_running_check = false;
					return;
				}

				// Each list element is cast to Hashtable, and its entries are merged key by key.
				foreach( Hashtable hash in server_settings )
				{
					GCLogging.log_debug( HashtableUtils.print_hashtable( hash, null ) );
					foreach( DictionaryEntry entry in hash )
					{
						if( m_settings.ContainsKey( entry.Key.ToString() ) )
						{
							object val = m_settings[entry.Key.ToString()];
							// Values are compared as strings, so 5 and "5" count as unchanged and
							// raise no change notice.
							if( val.ToString() == entry.Value.ToString() )
								continue;
						}
						m_settings[entry.Key.ToString()] = entry.Value;
						// Fired only for new or changed keys, after the new value is stored.
						KVOCentral.did_change_key( this, entry.Key.ToString(), entry.Value );
					}
				}
				
				m_last_check = DateTimeUtils.get_epoch_utc_timestamp_double();
				m_running_check = false;
			});

			action.add_failure_listener( (GCBaseAction response, object error ) => 
			{
				// A failure still restarts the interval, so the next attempt waits another full
				// period.
				m_last_check = DateTimeUtils.get_epoch_utc_timestamp_double();
				m_running_check = false;
			});
			
			action.run_action();
		}
		#endregion
	}
}
