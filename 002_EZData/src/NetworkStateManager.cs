/*
 * Tracks whether the device can reach the network by pinging a configured address, and exposes the
 * result statically. Start launches a loop that pings every m_continous_test_interval_seconds, and
 * resuming the app pings too. Each ping fails at once when Unity reports no reachability;
 * otherwise ping_coroutine runs until the ping is done or times out. ping_complete sets
 * s_is_connected and fires the one-shot s_ping_event callbacks on every result, but fires
 * s_connected_event listeners only when the state flips, and after a failure it schedules retries.
 * Only one ping runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkStateManager : MonoBehaviour
{
	private const float TIME_BETWEEN_CONNECTION_LOST_PINGS = 5f;
	
	private int m_lost_connection_ping_check_count = 0;
	private static bool s_is_connected = false;
	private static Action<bool> s_connected_event;	// only fired on ping attempts
	private static Action<bool> s_ping_event;		// fired on every ping event
	/// <summary>
	/// This is a static guard shared by all callers, and it is cleared only in ping_complete.
	/// </summary>
	private static bool s_ping_in_progress;
	
	[SerializeField] private string m_address = "8.8.8.8";
	[SerializeField] private float m_continous_test_interval_seconds = 600;
	[SerializeField] private float m_timeout_seconds = 1;
	[SerializeField] private int m_max_lost_connection_ping_checks = 3;

	private static NetworkStateManager s_instance;

	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
            SessionManager.on_application_resume_event += on_application_resume;
		}
		else
		{
			Debug.LogError("more than one NetworkStateManager in scene", this);
		}
	}

	public static NetworkStateManager get_instance()
	{
		return s_instance;
	}
	
	private void Start()
	{
		StartCoroutine(continuous_connection_test_coroutine());
	}
	
	public static bool is_connected()
	{
		return s_is_connected;
	}
	
	public static void ping_static(Action<bool> ping_event)
	{
		if (s_instance != null)
		{
			s_instance.ping(ping_event);
		}
		else
		{
			// With no instance in the scene no ping can run, so a connected state is reported lost
			// and the caller is answered false at once.
			if (s_connected_event != null && s_is_connected)
			{
				s_connected_event(false);
			}
			s_is_connected = false;
			
			s_ping_event += ping_event;
			if (s_ping_event != null)
			{
				s_ping_event(false);
				s_ping_event = null;
			}
		}
	}
	
	public void ping(Action<bool> ping_event)
	{
		if (ping_event != null)
		{
			s_ping_event += ping_event;
		}

		// The callback is queued before this check, so a caller that arrives during a ping is
		// answered by the ping already running.
		if (s_ping_in_progress)
		{
			return;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (s_connected_event != null && s_is_connected)
			{
				s_connected_event(false);
			}
			
			s_is_connected = false;
			
			if (s_ping_event != null)
			{
				s_ping_event(false);
				s_ping_event = null;
			}
			
			return;
		}
		
		StartCoroutine(ping_coroutine());
	}
	
	private IEnumerator ping_coroutine()
	{
		s_ping_in_progress = true;
		
		float timer = 0;

		Ping ping = new Ping(m_address);

		while (!ping.isDone)
		{
			timer += Time.deltaTime;

            // The timer adds up frame deltas, so with the default of 1 second a ping still pending
            // after about a second counts as failed with time -1.
            if (timer > m_timeout_seconds)
            {
                ping_complete(-1);
                yield break;
            }
			
			yield return new WaitForEndOfFrame();
        }

        ping_complete(ping.time);
	}
	
	// this coroutine waits a certain amount of seconds and pings again
	private IEnumerator connection_lost_ping()
	{
		// Each failure starts this. With the default of 3 checks there are up to three retries 5
		// seconds apart; after that the counter resets instead of retrying, so the next failure
		// starts a new chain.
		if (m_lost_connection_ping_check_count < m_max_lost_connection_ping_checks)
		{
			m_lost_connection_ping_check_count++;
			yield return new WaitForSeconds(TIME_BETWEEN_CONNECTION_LOST_PINGS);
		
			if (!s_is_connected)
			{
				ping(null);
			}
		}
		else
		{
			m_lost_connection_ping_check_count = 0;
		}
	}
	
	private void ping_complete(int time)
	{
		s_ping_in_progress = false;

		if (time >= 0)
		{
			if (s_ping_event != null)
			{
				s_ping_event(true);
				s_ping_event = null;
			}

            if (s_connected_event != null && s_is_connected == false)
            {
                s_connected_event(true);
            }

            s_is_connected = true;
		}
		else
		{		
			if (s_ping_event != null)
			{
				s_ping_event(false);
				s_ping_event = null;
			}
			
			if (s_connected_event != null && s_is_connected)
            {
                s_connected_event(false);
            }
			
			s_is_connected = false;
			
			StartCoroutine(connection_lost_ping());
		}
		
	}
	
	public static void add_connected_event(Action<bool> connected_event)
	{
		s_connected_event += connected_event;
	}
	
	public static void remove_connected_event(Action<bool> connected_event)
	{
		s_connected_event -= connected_event;
	}
	
	public static void clear_connected_event()
	{
		s_connected_event = null;
	}
	
	private IEnumerator continuous_connection_test_coroutine()
	{
		while (true)
		{
			ping(null);
			yield return new WaitForSeconds(m_continous_test_interval_seconds);
		}
	}
	
	private void on_application_resume(bool start_new_session)
	{
        ping(null);
    }
}
