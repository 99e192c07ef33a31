/*
 * Downloads a remote resource with an HTTP GET and writes its bytes to a local path.
 * sub_run_action checks the URL and the path before building the call; a missing value goes to the
 * missing-argument listeners, and a malformed path goes to the failure listeners. In both cases it
 * returns null, so no request is sent. sub_handle_callback saves the data, then queues
 * do_queue_notification, which reports success or failure from m_downloaded.
 */
using System;
using RenleRia.ApiActions.Internal;
using RenleRia.Net;
using RenleRia.Utility;

namespace RenleRia.ApiActions
{
	public class GCDownloadFile : GCBaseAction
	{
		public const int MISSING_REMOTE = 1;
		public const int MISSING_LOCAL = 2;
		public const int INVALID_LOCAL_PATH = 3;
		
		protected const string TEMP_PREFIX = "_temp";
		
		protected string m_remote_url;
		protected string m_local_path;
		protected bool m_downloaded;
		
		public GCDownloadFile()
		{
		}
		
		public string RemoteUrl
		{
      get { return m_remote_url;}
      set 
	    { 
				// Null or empty values are ignored, so the previous URL stays in place.
				if (!string.IsNullOrEmpty(value)) {
					m_remote_url = value;
				}
      }
		}
		
		public string LocalPath
		{
      get { return m_local_path;}
      set 
	    { 
				if (!string.IsNullOrEmpty(value)) {
					m_local_path = value;
				}
      }
		}

		protected override GCHttpCall sub_run_action() {
			if (string.IsNullOrEmpty(m_remote_url)) {
				notify_missing_argument_listeners(MISSING_REMOTE);
				return null;
			}
      		if (string.IsNullOrEmpty(m_local_path)) {
				notify_missing_argument_listeners(MISSING_LOCAL);
				return null;
			}
			try {
				// The resolved path is discarded; the call only proves the path is well-formed,
				// since a malformed one throws.
				System.IO.Path.GetFullPath(m_local_path);
			} catch (Exception) {
				notify_failure_listeners(INVALID_LOCAL_PATH);
				return null;
			}
			return new GCHttpCall(m_remote_url, HttpMethods.GET, null);
		}

		protected override void sub_handle_callback(GCHttpCall response, int status_error) {
			
			GCLogging.log_debug("Enter sub_handle_callback for GCDownloadFile with repsonse:" + (response != null ? response.ToString() : "null") + " Status:" + status_error.ToString());
			
			// A file is saved only for a non-null response with zero status_error and an HTTP
			// status below 400.
			if ((response != null) && (status_error == 0) && (response.ResponseStatus < 400)) {
				byte[] data = response.ResponseData;
				if (data != null) {
					// save out file
					GCLogging.log_debug("Saving data");
					if (FileUtils.safe_save(m_local_path, data)) {
						m_downloaded = true;
					}
				}
			}
			
			// The notification is queued on every path, whether or not the save succeeded.
			Manager.Instance.add_callback(do_queue_notification);
		}
		
		protected override void do_queue_notification() {
			if (m_downloaded) {
				notify_success_listeners(null);
			} else {
				notify_failure_listeners(null);
			}
		}
	}
}
