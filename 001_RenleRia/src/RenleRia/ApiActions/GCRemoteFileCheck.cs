/*
 * Decides whether a remote file is newer than a local copy and reports "true" or "false" to
 * success listeners. sub_run_action checks the inputs, stores the local file's last-write time and
 * returns a HEAD request. sub_handle_callback reads that response's Last-Modified header as the
 * remote time and queues do_queue_notification through Manager.Instance, which compares the two
 * stored times. With no local file the request is skipped and "true" is reported at once, while a
 * failed request or unparseable header gives "false". Missing or bad arguments go to the
 * missing-argument or failure listeners as the numeric codes below.
 */
using System;
using System.IO;
using System.Globalization;
using RenleRia.ApiActions.Internal;
using RenleRia.Net;
using RenleRia.Utility;

namespace RenleRia.ApiActions
{
	using File = System.IO.File;
	public class GCRemoteFileCheck : GCBaseAction
	{
		public GCRemoteFileCheck() {}

		#region Static Members
		/// <summary>
		/// Codes handed to the missing-argument or failure listeners; the two strings below are the
		/// only success payloads.
		/// </summary>
		public const int MISSING_REMOTE		 = 1;
		public const int MISSING_LOCAL		 = 2;
		public const int MISSING_LOCAL_FILE	 = 3;
		public const int PATH_IS_DIRECTORY	 = 4;
		public const int INVALID_LOCAL_PATH	 = 5;
		public const string MODIFIED		 = "true";
		public const string NOT_MODIFIED	 = "false";
		#endregion
		
		#region Protected Members
		protected const string LAST_MOD_HEADER = "Last-Modified";
		#endregion

		#region Private Members
		private string m_remote_url = string.Empty;
		private string m_local_path = string.Empty;
		/// <summary>
		/// Both times are epoch-based doubles; do_queue_notification reports modified only when the
		/// local one is strictly smaller.
		/// </summary>
		private double m_local_mod_time;
		private double m_remote_mod_time;
		#endregion

		#region Public Methods
		public string RemoteUrl
		{
			get
			{
				return m_remote_url;
			}

			// Null or empty values are ignored, so once set the URL can be replaced but not
			// cleared.
			set
			{
				if( !string.IsNullOrEmpty( value ) )
					m_remote_url = value;
			}
		}

		public string LocalPath
		{
			get
			{
				return m_local_path;
			}

			set
			{
				if( !string.IsNullOrEmpty( value ) )
					m_local_path = value;
			}
		}
		#endregion

		protected override GCHttpCall sub_run_action()
		{
			if( String.IsNullOrEmpty( m_remote_url ) )
			{
				GCLogging.log_debug("Missing remote url");
				notify_missing_argument_listeners( MISSING_REMOTE );
				return null;
			}

			if( String.IsNullOrEmpty( m_local_path ) )
			{
				GCLogging.log_debug( "Missing local path" );
				notify_missing_argument_listeners( MISSING_LOCAL );
				return null;
			}

			// Make sure is valid path
			try
			{
				Path.GetFullPath( m_local_path );
			}
			catch( Exception ) 
			{
				notify_failure_listeners( INVALID_LOCAL_PATH );
				return null;
			}

			// Check if file exists
			if( !File.Exists( m_local_path ) )
			{
				// Nothing to compare on the end so download
				GCLogging.log_debug("No file so direct download for path:" + m_local_path );
				// Forcing 0 < 1 makes do_queue_notification report MODIFIED, and returning null
				// means no HTTP call is made.
				m_local_mod_time = 0;
				m_remote_mod_time = 1;
				do_queue_notification();

				return null;
			}

			// Check that path isn't a directory
			FileAttributes attrib = File.GetAttributes( m_local_path );
			if( (attrib & FileAttributes.Directory ) == FileAttributes.Directory )
			{
				GCLogging.log_debug("Path is to directory");
				notify_failure_listeners( PATH_IS_DIRECTORY );
				return null;
			}

			// Find local time stamp
			DateTime local_time = File.GetLastWriteTimeUtc( m_local_path );
			// Stored now so sub_handle_callback can compare it once the HEAD response arrives.
			m_local_mod_time = DateTimeUtils.get_timestamp_from_epoch_double( local_time );
			
			return new GCHttpCall( m_remote_url, HttpMethods.HEAD, null );
		}

		protected override void sub_handle_callback(GCHttpCall response, int status_error)
		{
			GCLogging.log_debug( "Entered sub_handle_callback for GCRemoteFileCheck with response:" + response + " Status:" + status_error );

			// Zeroing both times makes them equal, so the comparison reports NOT_MODIFIED rather
			// than forcing a download.
			if( response == null || status_error != 0 )
			{
				// Can't get the info so treat it as not modified
				m_local_mod_time = 0;
				m_remote_mod_time = 0;
			}
			else
			{
				// Get Remote Time stamp
				GCLogging.log_debug( "Checking mod times" );
				String last_mod = null;
				last_mod = response.ResponseHeader( LAST_MOD_HEADER );
				GCLogging.log_debug( "Modified Header:" + last_mod );

				DateTime dt_remote;
				if( DateTime.TryParse( last_mod, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt_remote ) )
					m_remote_mod_time = DateTimeUtils.get_timestamp_from_epoch_double( dt_remote );
				else
				{
					// Can't read the header so treat it as not modified
					m_local_mod_time = 0;
					m_remote_mod_time = 0;
				}
			}
			
			GCLogging.log_debug( "Queueing callback" );
			// The result is delivered through the manager's callback queue instead of directly
			// from this response handler.
			Manager.Instance.add_callback( do_queue_notification );
		}

		protected override void do_queue_notification()
		{
			GCLogging.log_debug("Entered do_queue_notification");
			
			GCLogging.log_debug( "Local:" + m_local_mod_time + " Remote:" + m_remote_mod_time );
			
			// Example: local 1000.5 and remote 1200.0 give "true"; equal times give "false".
			if( m_local_mod_time < m_remote_mod_time )
				notify_success_listeners( MODIFIED );
			else
				notify_success_listeners( NOT_MODIFIED );
		}
	}
}
