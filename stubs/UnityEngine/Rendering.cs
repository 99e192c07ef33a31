// Stand-in for the Unity engine (not rebuilt): rendering and effects that hold their state (Renderer, Material, Shader, Texture, TextMesh, Camera, particles, Animation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			if (!s_shaders.TryGetValue(name, out Shader s)) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Color GetPixel(int x, int y) { return m_pixels == null ? Color.white : m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color c)
		{
			if (m_pixels == null) { m_pixels = new Color[width * height]; for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = Color.white; }
			if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c;
		}
		public void Apply() { }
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

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return get("_MainTex_ST_offset", Vector2.zero); } set { m_props["_MainTex_ST_offset"] = value; } }
		public Vector2 mainTextureScale { get { return get("_MainTex_ST_scale", Vector2.one); } set { m_props["_MainTex_ST_scale"] = value; } }
		public int renderQueue { get { return m_render_queue >= 0 ? m_render_queue : 2000; } set { m_render_queue = value; } }

		T get<T>(string key, T fallback) { return m_props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
		public bool HasProperty(string propertyName) { return m_props.ContainsKey(propertyName); }
		public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
		public Color GetColor(string propertyName) { return get(propertyName, Color.white); }
		public void SetFloat(string propertyName, float value) { m_props[propertyName] = value; }
		public float GetFloat(string propertyName) { return get(propertyName, 0f); }
		public void SetTexture(string propertyName, Texture texture) { m_props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return get<Texture>(propertyName, null); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] m_materials = new Material[0];
		[NonSerialized] internal bool m_own_materials;
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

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
		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { m_materials = new[] { value }; m_own_materials = false; }
		}
		public Material[] sharedMaterials { get { return m_materials; } set { m_materials = value ?? new Material[0]; m_own_materials = false; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
		public int fontSize;
		public Color color = Color.white;
		public float lineSpacing = 1f;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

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
					if (go.CompareTag("MainCamera")) return c;
					if (any == null) any = c;
				}
				return any;
			}
		}
		public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = pixelWidth > 0 ? position.x / pixelWidth * 2f - 1f : 0f;
			float ny = pixelHeight > 0 ? position.y / pixelHeight * 2f - 1f : 0f;
			if (orthographic)
			{
				Vector3 local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
				return new Ray(transform.TransformPoint(local), transform.forward);
			}
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = new Vector3(nx * t * aspect, ny * t, 1f);
			return new Ray(transform.position, transform.rotation * dir);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float sx, sy;
			if (orthographic) { sx = d.x / (orthographicSize * aspect); sy = d.y / orthographicSize; }
			else
			{
				float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				float z = Mathf.Abs(d.z) < 1e-6f ? 1e-6f : d.z;
				sx = d.x / (z * t * aspect); sy = d.y / (z * t);
			}
			return new Vector3((sx + 1f) * 0.5f * pixelWidth, (sy + 1f) * 0.5f * pixelHeight, d.z);
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		[NonSerialized] double m_play_end = -1.0;
		[NonSerialized] int m_count;
		public bool isPlaying { get { return m_play_end >= 0.0 && (loop || Time.s_time < m_play_end); } }
		public bool isStopped { get { return !isPlaying; } }
		public int particleCount { get { return isPlaying ? m_count : 0; } }
		public void Play(bool withChildren = true)
		{
			m_play_end = Time.s_time + duration;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
		}
		public void Stop(bool withChildren = true)
		{
			m_play_end = -1.0; m_count = 0;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
		}
		public void Pause(bool withChildren = true) { Stop(withChildren); }
		public void Clear(bool withChildren = true) { m_count = 0; }
		public void Emit(int count) { m_count += count; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public bool useWorldSpace;
		public float minEmission = 10f;
		public float maxEmission = 10f;
		public float minEnergy = 3f;
		public float maxEnergy = 3f;
		[NonSerialized] int m_count;
		public int particleCount { get { return m_count; } }
		public void Emit() { m_count += Mathf.RoundToInt(Random.Range(minEmission, maxEmission)); }
		public void Emit(int count) { m_count += count; }
		public void ClearParticles() { m_count = 0; }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal double m_start;
		internal bool m_playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public bool enabled { get { return m_playing; } set { if (value && !m_playing) m_start = Time.s_time; m_playing = value; } }
		public float length { get { return clip.length; } }
		public float time
		{
			get { return m_playing ? (float)((Time.s_time - m_start) * speed) : 0f; }
			set { m_start = Time.s_time - (speed != 0f ? value / speed : 0f); }
		}
		public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
		internal bool running
		{
			get
			{
				if (!m_playing) return false;
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
				return time < length;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable<AnimationState>
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		[NonSerialized] readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		// Clips are kept as a serialized list so that Instantiate copies them.
		public List<AnimationClip> m_clips = new List<AnimationClip>();

		AnimationState state(string name)
		{
			if (m_states.TryGetValue(name, out AnimationState s)) return s;
			AnimationClip c = GetClip(name);
			if (c == null) return null;
			s = new AnimationState { clip = c, name = name, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
			m_states[name] = s;
			return s;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationClip named = clip;
			if (clip.name != newName) { named = new AnimationClip { name = newName, length = clip.length, wrapMode = clip.wrapMode, frameRate = clip.frameRate }; }
			m_clips.RemoveAll(c => c != null && c.name == newName);
			m_clips.Add(named);
			m_states.Remove(newName);
			if (this.clip == null) this.clip = named;
		}
		public void RemoveClip(string clipName) { m_clips.RemoveAll(c => c != null && c.name == clipName); m_states.Remove(clipName); }
		public AnimationClip GetClip(string name)
		{
			foreach (AnimationClip c in m_clips) if (c != null && c.name == name) return c;
			return clip != null && clip.name == name ? clip : null;
		}
		public int GetClipCount() { return m_clips.Count; }
		public AnimationState this[string name] { get { return state(name); } }

		public bool Play(PlayMode mode = PlayMode.StopSameLayer) { return clip != null && Play(clip.name, mode); }
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState s = state(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in m_states.Values) o.m_playing = false;
			s.m_playing = true;
			s.m_start = Time.s_time;
			return true;
		}
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }
		public void Stop() { foreach (AnimationState s in m_states.Values) s.m_playing = false; }
		public void Stop(string name) { AnimationState s = state(name); if (s != null) s.m_playing = false; }
		public bool isPlaying { get { foreach (AnimationState s in m_states.Values) if (s.running) return true; return false; } }
		public bool IsPlaying(string name) { return m_states.TryGetValue(name, out AnimationState s) && s.running; }
		public IEnumerator<AnimationState> GetEnumerator()
		{
			foreach (AnimationClip c in m_clips.ToArray()) if (c != null) yield return state(c.name);
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
