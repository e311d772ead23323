// Stand-in for Unity's audio (AudioSource, AudioMixer, AudioMixerGroup): no sound; the state is kept
// so it can be read back. Own code written from this project's callers, not Unity's.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		[SerializeField] float m_Volume = 1;
		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public bool isPlaying { get; private set; }
		// Host side: raised by every Play(), so the host can report what would be heard.
		public static event System.Action<AudioSource> Played;
		public void Play() { isPlaying = true; Played?.Invoke(this); }
		public void Stop() => isPlaying = false;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Values = new();
		public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
		public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);
	}

	public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
}
