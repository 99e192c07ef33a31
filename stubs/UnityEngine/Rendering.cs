// Stand-in for the Unity engine (not rebuilt): rendering and effects that hold their state (Renderer, Material, Shader, Texture, TextMesh, Camera, particles, Animation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			// Any name gives a shader, created and cached on first request, whereas Unity's
			// Shader.Find returns null for a name it does not know.
			if (!s_shaders.TryGetValue(name, out Shader s)) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		int m_render_queue = -1;
		public Shader shader { get; set; }
		public Material() : this(Shader.Find("Diffuse")) { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_render_queue = source.m_render_queue;
			foreach (KeyValuePair<string, object> kv in source.m_props) m_props[kv.Key] = kv.Value;
		}
		internal Material clone() { return new Material(this) { name = name + " (Instance)" }; }

		public Color color { get { return get("_Color", Color.white); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return get<Texture>("_MainTex", null); } set { m_props["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { return get("_MainTex_ST_offset", Vector2.zero); } set { m_props["_MainTex_ST_offset"] = value; } }
		/// <summary>
		/// With no queue set, this reports 2000 whatever the shader, where Unity reports the
		/// shader's own queue.
		/// </summary>
		public int renderQueue { get { return m_render_queue >= 0 ? m_render_queue : 2000; } set { m_render_queue = value; } }

		T get<T>(string key, T fallback) { return m_props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
		public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { m_props[propertyName] = value; }
		public float GetFloat(string propertyName) { return get(propertyName, 0f); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] m_materials = new Material[0];
		[NonSerialized] internal bool m_own_materials;

		// Like Unity, `material` gives this renderer its own copies of the shared materials on first use.
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { m_materials = new[] { value }; m_own_materials = true; }
		}
		public Material[] materials
		{
			get
			{
				if (m_materials.Length == 0) { m_materials = new[] { new Material() }; m_own_materials = true; }
				if (!m_own_materials)
				{
					m_materials = Array.ConvertAll(m_materials, m => m == null ? null : m.clone());
					m_own_materials = true;
				}
				return m_materials;
			}
			set { m_materials = value ?? new Material[0]; m_own_materials = true; }
		}
		/// <summary>
		/// The bounds are the transform's position and lossyScale, not the mesh's extent as in
		/// Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float depth;

		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (GameObject go in EngineHost.s_objects)
				{
					if (go.m_destroyed || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c == null || !c.enabled) continue;
					// A camera lacking the MainCamera tag is still returned when no tagged one
					// exists, whereas Unity's Camera.main then gives null.
					if (go.CompareTag("MainCamera")) return c;
					if (any == null) any = c;
				}
				return any;
			}
		}
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = pixelWidth > 0 ? position.x / pixelWidth * 2f - 1f : 0f;
			float ny = pixelHeight > 0 ? position.y / pixelHeight * 2f - 1f : 0f;
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = new Vector3(nx * t * aspect, ny * t, 1f);
			// The ray starts at the camera's position rather than on its near clip plane as in
			// Unity.
			return new Ray(transform.position, transform.rotation * dir);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Mathf.Abs(d.z) < 1e-6f ? 1e-6f : d.z;
			float sx = d.x / (z * t * aspect), sy = d.y / (z * t);
			return new Vector3((sx + 1f) * 0.5f * pixelWidth, (sy + 1f) * 0.5f * pixelHeight, d.z);
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		[NonSerialized] double m_play_end = -1.0;
		public bool isPlaying { get { return m_play_end >= 0.0 && (loop || Time.s_time < m_play_end); } }
		public void Play(bool withChildren = true)
		{
			m_play_end = Time.s_time + duration;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
		}
		public void Stop(bool withChildren = true)
		{
			m_play_end = -1.0;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public bool useWorldSpace;
		public float minEmission = 10f;
		public float maxEmission = 10f;
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class AnimationState
	{
		internal double m_start;
		internal bool m_playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip.length; } }
		public float time
		{
			get { return m_playing ? (float)((Time.s_time - m_start) * speed) : 0f; }
			set { m_start = Time.s_time - (speed != 0f ? value / speed : 0f); }
		}
		public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
		internal bool running { get { return m_playing && time < length; } }
	}

	public class Animation : Behaviour, IEnumerable<AnimationState>
	{
		public AnimationClip clip;
		[NonSerialized] readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		// Clips are kept as a serialized list so that Instantiate copies them.
		public List<AnimationClip> m_clips = new List<AnimationClip>();

		AnimationState state(string name)
		{
			if (m_states.TryGetValue(name, out AnimationState s)) return s;
			AnimationClip c = GetClip(name);
			if (c == null) return null;
			s = new AnimationState { clip = c, name = name };
			m_states[name] = s;
			return s;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationClip named = clip;
			if (clip.name != newName) { named = new AnimationClip { name = newName, length = clip.length }; }
			m_clips.RemoveAll(c => c != null && c.name == newName);
			m_clips.Add(named);
			m_states.Remove(newName);
			if (this.clip == null) this.clip = named;
		}
		public AnimationClip GetClip(string name)
		{
			foreach (AnimationClip c in m_clips) if (c != null && c.name == name) return c;
			return clip != null && clip.name == name ? clip : null;
		}
		public AnimationState this[string name] { get { return state(name); } }

		public bool Play(string animation)
		{
			AnimationState s = state(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in m_states.Values) o.m_playing = false;
			s.m_playing = true;
			// Play rewinds a state that is already playing, while Unity leaves an already playing
			// animation where it is.
			s.m_start = Time.s_time;
			return true;
		}
		public bool isPlaying { get { foreach (AnimationState s in m_states.Values) if (s.running) return true; return false; } }
		public IEnumerator<AnimationState> GetEnumerator()
		{
			foreach (AnimationClip c in m_clips.ToArray()) if (c != null) yield return state(c.name);
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
