// Stand-in for the Unity engine (not Unity's code): audio as data. Nothing is heard; what was played is
// kept so that the host can read it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		float sourceVolume = 1f;

		public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
		public bool isPlaying { get; private set; }

		/// <summary>Stand-in only: every clip played, with its volume scale (Play gives the source's own clip at 1).</summary>
		public readonly List<(AudioClip clip, float volumeScale)> played = new List<(AudioClip, float)>();

		public void Play()
		{
			isPlaying = true;
			played.Add((clip, 1f));
		}

		public void Stop() { isPlaying = false; }

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { played.Add((clip, volumeScale)); }
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
