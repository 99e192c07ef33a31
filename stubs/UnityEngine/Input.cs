// Stand-in for the Unity engine (not rebuilt): Input (touches, keys, acceleration) as the host sets them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static HashSet<KeyCode> s_next_up = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static Vector3 s_acceleration = new Vector3(0f, 0f, -1f);

		// ---- Host side
		public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }
		public static void SetKeyUp(KeyCode key) { s_next_up.Add(key); }
		public static void SetAcceleration(Vector3 acceleration) { s_acceleration = acceleration; }

		internal static void begin_frame()
		{
			s_up.Clear();
			foreach (KeyCode k in s_next_up) s_up.Add(k);
			s_next_up.Clear();
		}
		internal static void end_frame() { s_up.Clear(); }
		internal static void reset()
		{
			s_touches = new Touch[0];
			s_next_up.Clear(); s_up.Clear();
			s_acceleration = new Vector3(0f, 0f, -1f);
		}

		// ---- Game side
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
		/// <summary>
		/// No keyboard is read in this stub: a release is seen only if the host passed it to
		/// SetKeyUp, and only between the next begin_frame and end_frame.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static Vector3 acceleration { get { return s_acceleration; } }
	}
}
