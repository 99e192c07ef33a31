// Stand-in for the Unity engine (not rebuilt): Transform (parent/child tree, local and world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_local_position = Vector3.zero;
		internal Quaternion m_local_rotation = Quaternion.identity;
		internal Vector3 m_local_scale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_local_position; } set { m_local_position = value; } }
		public Quaternion localRotation { get { return m_local_rotation; } set { m_local_rotation = value; } }
		public Vector3 localScale { get { return m_local_scale; } set { m_local_scale = value; } }
		public Vector3 localEulerAngles { get { return m_local_rotation.eulerAngles; } set { m_local_rotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position); }
			set { m_local_position = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation; }
			set { m_local_rotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Parent scales are multiplied axis by axis with rotations ignored, so under a rotated,
		/// non-uniformly scaled parent this differs from Unity's lossyScale, which takes the
		/// rotation into account.
		/// </summary>
		public Vector3 lossyScale { get { return m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); } }


		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = m_local_rotation * Vector3.Scale(m_local_scale, p) + m_local_position;
			return m_parent == null ? w : m_parent.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			l = Quaternion.Inverse(m_local_rotation) * (l - m_local_position);
			return new Vector3(div(l.x, m_local_scale.x), div(l.y, m_local_scale.y), div(l.z, m_local_scale.z));
		}
		static float div(float a, float b) { return b == 0f ? 0f : a / b; }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			for (Transform t = p; t != null; t = t.m_parent)
				if (t == this) { Debug.LogError("Can't make a transform its own child"); return; }
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool was_active = m_game_object.activeInHierarchy;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_local_scale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
			bool now_active = m_game_object.activeInHierarchy;
			if (was_active != now_active)
			{
				if (now_active) EngineHost.activate_tree(m_game_object);
				else EngineHost.deactivate_tree(m_game_object);
			}
		}
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children)
					if (!c.m_game_object.m_destroyed && c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) m_local_rotation = m_local_rotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) m_local_rotation = m_local_rotation * q;
			else rotation = q * rotation;
		}
		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}
	}
}
