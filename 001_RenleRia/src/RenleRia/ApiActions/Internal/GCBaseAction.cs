/*
 * Base class for actions that make one HTTP call each and may retry it. run_action asks
 * sub_run_action for a call, sends both its success and failure to handle_callback, then connects.
 * handle_callback removes the action from the Manager's running set. On HTTP_FAILED it moves the
 * action to waiting and stamps m_last_try; on any other status it passes the response to
 * sub_handle_callback. A caller then polls rerun_action, whose returned constant says whether to
 * drop, keep or count a retried action.
 */
using System;
using RenleRia.Net;
using RenleRia.Utility;

namespace RenleRia.ApiActions.Internal
{
	public class GCBaseAction
	{
		// actions need to be able to return an action.
		public const short REMOVE_ACTION = -1;
		/// <summary>
		/// rerun_action returns NO_ACTION while the retry wait has not yet elapsed, and RUN_ACTION
		/// after it starts a new call.
		/// </summary>
		public const short NO_ACTION = 0;
		public const short RUN_ACTION = 1;

		// the retry wait time cannot be longer than WStimeout
		protected const double DEFAULT_RETRY_WAIT_TIME = 20;
		protected const int DEFAULT_MAX_RETRIES = 5;

		private Action<GCBaseAction, object> m_success_listeners;
		private Action<GCBaseAction, object> m_failure_listeners;
		private Action<GCBaseAction, object> m_missing_argument_listeners;
		
		protected string m_server_url = Manager.ServerBaseUrl;
		
		protected int m_max_retries = DEFAULT_MAX_RETRIES;
		protected int m_retry_count;
		/// <summary>
		/// Starts at construction time and is reset by handle_callback on each HTTP failure;
		/// rerun_action measures the wait from this time.
		/// </summary>
		protected DateTime m_last_try = DateTime.Now;
		protected double m_retry_wait_time = DEFAULT_RETRY_WAIT_TIME;
		
		protected bool m_requeued;
		
		public GCBaseAction()
		{
		}

		public string ServerBaseUrl
		{
      get { return m_server_url;}
      set 
	    { 
				if (!string.IsNullOrEmpty(value)) {
					m_server_url = value;
					// A trailing slash is added, so "api" becomes "api/"; null or empty values
					// leave the URL unchanged.
					if (!m_server_url.EndsWith("/")) {
						m_server_url += "/"; 
					}
				}
      }
		}

		public void add_success_listener(Action<GCBaseAction, object> the_listener)
		{
			m_success_listeners += the_listener;
		}

		public void remove_success_listener(Action<GCBaseAction, object> the_listener)
		{
			m_success_listeners -= the_listener;
		}

		public void notify_success_listeners(object the_object)
		{
			// The delegate is null when no listener has been added or all have been removed.
			if (m_success_listeners != null) {
				m_success_listeners(this, the_object);
			}
		}

		public void add_failure_listener(Action<GCBaseAction, object> the_listener)
		{
			m_failure_listeners += the_listener;
		}
		
		public void remove_failure_listener(Action<GCBaseAction, object> the_listener)
		{
			m_failure_listeners -= the_listener;
		}

		public void notify_failure_listeners(object the_object)
		{
			if (m_failure_listeners != null) {
				m_failure_listeners(this, the_object);
			}
		}

		public void add_missing_argument_listener(Action<GCBaseAction, object> the_listener)
		{
			m_missing_argument_listeners += the_listener;
		}
		
		public void remove_missing_argument_listener(Action<GCBaseAction, object> the_listener)
		{
			m_missing_argument_listeners -= the_listener;
		}

		public void notify_missing_argument_listeners(object the_object)
		{
			if (m_missing_argument_listeners != null) {
				m_missing_argument_listeners(this, the_object);
			}
		}
		
		protected void handle_callback(GCHttpCall response)
		{
		  	Manager.Instance.remove_request_from_running(this);
		  	
		  	m_requeued = false;
				if (response.ResponseStatus == GCStatus.HTTP_FAILED) {
					m_last_try = DateTime.Now;
					Manager.Instance.add_request_to_waiting(this);
					
					// indicate that we're sub handling the requeue
					m_requeued = true;
					
					return;
				}
			// Every status other than HTTP_FAILED, including HTTP error codes, arrives here with
			// status_error 0, so subclasses must check ResponseStatus themselves.
			sub_handle_callback(response,0); // everything goes ok
		}
		
		public void run_action()
		{
			GCHttpCall httpCall = sub_run_action();
		  
			// A null call means sub_run_action refused to run, so nothing is connected.
			if (httpCall == null) {
				return;
			}
		  
			httpCall.add_failure_listener(handle_callback);
			httpCall.add_success_listener(handle_callback);
			httpCall.connect();
		}

		protected void queue_notification() {
			Manager.Instance.add_callback(do_queue_notification);
		}
		
		public virtual short rerun_action()
		{
			// Once m_retry_count reaches m_max_retries (5 by default), the subclass gets a null
			// response with HTTP_FAILED, and the caller is told to remove the action.
			if( m_retry_count >= m_max_retries ) {
				sub_handle_callback(null, GCStatus.HTTP_FAILED);
		    	return REMOVE_ACTION;
			}

			DateTime now = DateTime.Now;
			double wait_time = now.Subtract(m_last_try).TotalSeconds;
		    
			// With the default wait of 20 seconds, a check made 12 seconds after m_last_try
			// returns NO_ACTION.
			if (wait_time < m_retry_wait_time) {
				return NO_ACTION;
			}
		    
			run_action();
			// The count rises after each started retry, so the default allows five reruns before
			// removal.
			m_retry_count += 1;
			return RUN_ACTION;
		}

		/// <summary>
		/// These defaults only log a critical message; subclasses override them.
		/// </summary>
		protected virtual void do_queue_notification() {
			GCLogging.log_critical("Action didn't override do_queue_notification. Action=" + this.GetType().Name, null);
		}

		protected virtual void sub_handle_callback(GCHttpCall response, int status_error) {
			GCLogging.log_critical("Action didn't override sub_handle_callback. Action=" + this.GetType().Name, null);
		}

		protected virtual GCHttpCall sub_run_action() {
			GCLogging.log_critical("Action didn't override sub_run_action. Action=" + this.GetType().Name, null);
			return null;
		}
	}
}
