// Stand-in for the Unity engine (not rebuilt): sound (AudioSource, AudioClip, AudioListener) that holds its state and plays silently; each one-shot prints a line with its clip and volume.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute;
		public bool loop;
		public bool playOnAwake = true;
		[System.NonSerialized] double m_play_end = -1.0;

		public void Play() { m_play_end = clip == null ? -1.0 : Time.s_time + clip.length; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			EngineHost.Log("sound: " + (clip == null ? "null" : clip.name) + " at volume " + Mathf.f2(mute ? 0f : volume * volumeScale));
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
