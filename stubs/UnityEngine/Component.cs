// Stand-in for the Unity engine (not rebuilt): Component and Behaviour (the parts of a GameObject, enabled state).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_game_object;
		internal bool m_awoken;   // Awake sent
		internal bool m_running;  // OnEnable sent, OnDisable not yet
		internal bool m_filled;   // serialized-reference placeholders done

		public GameObject gameObject { get { return m_game_object; } }
		public Transform transform { get { return m_game_object?.transform; } }
		public override string name { get { return m_game_object != null ? m_game_object.name : base.name; } set { if (m_game_object != null) m_game_object.name = value; else base.name = value; } }
		public string tag { get { return m_game_object.tag; } set { m_game_object.tag = value; } }
		public bool CompareTag(string tag) { return m_game_object.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_game_object.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_game_object.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_game_object.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_game_object.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return m_game_object.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return m_game_object.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_game_object.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_game_object.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_game_object.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return m_game_object.renderer; } }
		public Rigidbody rigidbody { get { return m_game_object.rigidbody; } }
		public Collider collider { get { return m_game_object.collider; } }
		public ParticleEmitter particleEmitter { get { return m_game_object.particleEmitter; } }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_game_object.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_game_object.SendMessage(methodName, null, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_destroyed || m_game_object == null || !m_awoken) return;
				if (value) EngineHost.wake(this);
				else EngineHost.sleep(this);
			}
		}
	}
}
