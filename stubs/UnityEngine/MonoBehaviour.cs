// Stand-in for the Unity engine (not rebuilt): MonoBehaviour (scripts), coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine) { return start(routine); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			object r = EngineHost.invoke(this, methodName, value, out bool found);
			if (!found) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return r is IEnumerator e ? start(e) : null;
		}

		internal Coroutine start(IEnumerator routine)
		{
			if (routine == null) return null;
			if (m_destroyed || !m_game_object.activeInHierarchy && !m_game_object.m_constructing)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			EngineHost.s_coroutines.Add(co);
			co.step();
			return co;
		}

	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		// What the coroutine waits for: null (next frame), seconds, fixed update, end of frame, another coroutine, WWW.
		internal object m_wait;
		internal int m_wait_frame;
		internal double m_wait_until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}

		internal bool ready(int phase)
		{
			// phase 0: after Update, 1: after FixedUpdate, 2: end of frame
			object w = m_wait;
			if (w is WaitForFixedUpdate) return phase == 1;
			if (w is WaitForEndOfFrame) return phase == 2;
			if (phase != 0 || Time.frameCount <= m_wait_frame) return false;
			if (w is WaitForSeconds) return Time.s_time >= m_wait_until;
			if (w is Coroutine c) return c.m_done;
			if (w is WWW www) return www.isDone;
			return true;
		}

		internal void step()
		{
			while (!m_done)
			{
				if (m_owner.m_destroyed) { m_done = true; return; }
				IEnumerator top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, m_owner);
					m_done = true;
					return;
				}
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { m_done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
				m_wait = y;
				m_wait_frame = Time.frameCount;
				if (y is WaitForSeconds ws) m_wait_until = Time.s_time + ws.m_seconds;
				return;
			}
		}
	}
}
