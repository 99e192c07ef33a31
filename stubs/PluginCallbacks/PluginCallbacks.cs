// Stand-in for the native side of the phone plug-ins: delivers their answers to the game on a later frame, as UnitySendMessage does, or once an ad's or offer wall's screen has been up a while; the offer walls' points setting; the parameters as the plug-ins' log lines print them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PluginCallbacks : MonoBehaviour
{
	private static PluginCallbacks s_instance = null;
	private static List<Action> s_waiting = new List<Action>();
	private static List<Action> s_ready = new List<Action>();

	/// Runs the action on the second Update of this helper after the call, so never in the caller's frame.
	public static void later(Action action)
	{
		if (s_instance == null)
		{
			s_waiting.Clear();
			s_ready.Clear();
			GameObject holder = new GameObject("PluginCallbacks");
			DontDestroyOnLoad(holder);
			s_instance = holder.AddComponent<PluginCallbacks>();
		}
		s_waiting.Add(action);
	}

	/// How long a full-screen ad stays up before the viewer closes it, and an offer wall's own screen before the player leaves it (seconds).
	public const float AD_SECONDS = 4f;
	public const float OFFERWALL_SECONDS = 1.5f;

	/// Runs the action as later does, once that many seconds of the frames' real time have passed.
	public static void after(float seconds, Action action)
	{
		float due = Time.realtimeSinceStartup + seconds;
		later(() => { if (Time.realtimeSinceStartup >= due) action(); else after(due - Time.realtimeSinceStartup, action); });
	}

	/// The offer walls' points: the setting GAME_OFFERWALL_POINTS, default 0.
	public static int offerwall_points()
	{
		int points;
		return int.TryParse(Environment.GetEnvironmentVariable("GAME_OFFERWALL_POINTS"), out points) ? Math.Max(points, 0) : 0;
	}

	/// {key=value, ...}, or null.
	public static string describe(Dictionary<string, string> parameters)
	{
		if (parameters == null)
			return "null";
		return "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
	}

	private void Update()
	{
		List<Action> run = s_ready;
		s_ready = s_waiting;
		s_waiting = new List<Action>();
		foreach (Action action in run)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}
	}
}
