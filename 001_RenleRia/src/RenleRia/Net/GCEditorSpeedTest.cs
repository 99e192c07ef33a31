using System.Diagnostics;
using RenleRia.Utility;

namespace RenleRia.Net
{
	/// <summary>
	/// Class for getting the users internet connection speed, in editor
	/// </summary>
	public class GCEditorSpeedTest
	{
		protected const double KILO_DIVISOR = 1.0 / 1024;
		protected const double MILLI_DIVISOR = 1.0 / 1000.0;
		protected const string SPEED_TEST_DONE = "speedTestDone";
		// Assigned when speed testing fails
		protected const double SPEED_FAILED = -1.0;
		protected const double BITS_MULTI = 8.0;
		
		protected GCHttpCall m_call;
		protected Stopwatch m_timer = new System.Diagnostics.Stopwatch();
		protected double m_results = SPEED_FAILED;
		
		protected static GCEditorSpeedTest s_speed_test = null;

		public GCEditorSpeedTest ()
		{
		}
		
		/// <summary>
		/// Only the request is timed; the stopwatch starts just before connect and stops in the
		/// handler.
		/// </summary>
		protected void start(string url, int max_time)
		{
			GCLogging.log_trace("entered editor start");
			this.m_call = new GCHttpCall(url, HttpMethods.GET);
			this.m_call.Timeout = max_time;
			this.m_call.add_success_listener(speed_test_handler);
			this.m_call.add_failure_listener(speed_test_handler);
			// Start the stopwatch now
			this.m_timer.Start();
			// start the request
			this.m_call.connect();
		}
		
		protected void speed_test_handler(GCHttpCall the_call)
		{
			GCLogging.log_trace("entered speed_test_handler");
			m_timer.Stop();
			// A call with an error whose status is HTTP_FAILED does not take this early return and
			// goes on to be measured.
			if (the_call.Error != null && the_call.ResponseStatus != GCStatus.HTTP_FAILED)
			{
				m_results = SPEED_FAILED;
				Manager.Instance.add_callback(do_enqueue_operation);
				return;
			}
			// We are done calculate the speed
			GCLogging.log_trace("speed_test_handler Calculating speed");
			double elapsed = m_timer.ElapsedMilliseconds;
			GCLogging.log_debug("Elapsed:"+elapsed.ToString());
			if (the_call.ResponseData == null)
			{
				GCLogging.log_debug("ResponseData is null");
				m_results = SPEED_FAILED;
				Manager.Instance.add_callback(do_enqueue_operation);
				return;
			}
			m_results = the_call.ResponseData.Length;
			GCLogging.log_debug("Results:" + m_results.ToString());
			// dividing by 0 doesn't work.
			if (m_results == 0)
			{
				GCLogging.log_debug("speed_test_handler received was 0 length");
			}
			else
			{
				// bytes to kilobytes, ms to s, bytes to bits
				m_results = m_results * KILO_DIVISOR / (elapsed * MILLI_DIVISOR) * BITS_MULTI;
			}
			// The broadcast is handed to Manager.add_callback and not made from inside this
			// handler.
			Manager.Instance.add_callback(do_enqueue_operation);
		}
		
		protected void do_enqueue_operation()
		{
			// we should be on the game now.
			GCLogging.log_trace("Calling KVO");
			KVOCentral.broadcast_message(Manager.Instance.AttachedGameObject, SPEED_TEST_DONE, m_results);
			// Clearing the static instance lets start_speed_test begin another run.
			s_speed_test = null;
		}
		
		// static access point
		public static void start_speed_test(string url, int max_time)
		{
			// Only one test runs at a time; calls made while one is running are ignored.
			if (s_speed_test != null)
				return;
			s_speed_test = new GCEditorSpeedTest();
			s_speed_test.start(url, max_time);	
		}
		
	}// end GCEditorSpeedTest
}
