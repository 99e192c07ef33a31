/*
 * Asks the server for the game settings and passes only the settings list on to success listeners.
 * prep_action adds a timestamped config object to the request body and points the request at the
 * settings path. sub_callback_success walks the reply down from its config object to its settings
 * array, and any break in that shape becomes a MalformedJSON failure.
 */
using System.Collections;
using RenleRia.Errors;
using RenleRia.Net;
using RenleRia.Utility;

namespace RenleRia.ApiActions.Internal
{
	public class GCSSettingsAction : GCBaseApiRequestAction
	{
		#region Private Members
		private const string TIMESTAMP_KEY		= "timestamp";
		private const string CONFIG_KEY			= "config";
		private const string SETTINGS_KEY		= "settings";
		private const string CONFIG_PATH		= "/game";
		#endregion

		public GCSSettingsAction ( ) { }

		#region Base Overrides

		protected override void prep_action()
		{
			Hashtable timestamp = new Hashtable();
			timestamp.Add( TIMESTAMP_KEY, DateTimeUtils.get_epoch_utc_timestamp() );

			// The body sent has the form { config: { timestamp: <current epoch timestamp> } }.
			m_body.Add( CONFIG_KEY, timestamp );

			// Appends the path to the base URL already held in m_server_url.
			m_server_url += CONFIG_PATH;
			GCLogging.log_debug("Settings URL:" + m_server_url );
		}

		protected override void sub_callback_success(object data, GCHttpCall response)
		{
			Hashtable test_data = data as Hashtable;

			// Not a hashtable
			if( test_data == null )
			{
				GCLogging.log_error( "data was not a hashtable for SSettingsAction" );
				// Shape failures call the base failure handler directly, so this class's own
				// sub_callback_failure override and its log line are skipped.
				base.sub_callback_failure( GCErrorCodes.MalformedJSON, response );
				return;
			}

			if( !test_data.ContainsKey( CONFIG_KEY ) )
			{
				GCLogging.log_error( "config key missing for SSettingsAction" );
				base.sub_callback_failure( GCErrorCodes.MalformedJSON, response );
				return;
			}

			test_data = test_data[CONFIG_KEY] as Hashtable;
			if( test_data == null )
			{
				GCLogging.log_error( "cData was not a hashtable for SSettingsAction" );
				base.sub_callback_failure( GCErrorCodes.MalformedJSON, response );
				return;
			}

			// Pass back the settings
			if( !test_data.ContainsKey( SETTINGS_KEY ) )
			{
				GCLogging.log_error( "settings key missing for SSettingsAction" );
				base.sub_callback_failure( GCErrorCodes.MalformedJSON, response );
				return;
			}

			ArrayList new_data = test_data[SETTINGS_KEY] as ArrayList;
			if( new_data == null )
			{
				GCLogging.log_error( "lsettings was not a ArrayList for SSettingsAction" );
				base.sub_callback_failure( GCErrorCodes.MalformedJSON, response );
				return;
			}

			// Success listeners receive the bare ArrayList, which is what
			// ServerSettings.run_update expects.
			base.sub_callback_success( new_data, response );
		}

		protected override void sub_callback_failure(object error, GCHttpCall response)
		{
			GCLogging.log_debug("Hit failure for GCSettingsAction");
			base.sub_callback_failure(error, response);
		}
		#endregion
	}
}
