// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener, AudioRolloffMode (nothing audible; play state timed on game time).
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	// Missing art: a blank clip, 1 second long.
	public sealed class AudioClip : Object
	{
		internal float m_Length = 1f;

		public float length { get { return m_Length; } }
		/// <summary>
		/// Always 44100 here; Unity reports the clip's own sample rate.
		/// </summary>
		public int frequency { get { return 44100; } }
		public int samples { get { return (int)(m_Length * frequency); } }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		// Playback position is m_Time at m_Since (game time) while playing.
		double m_Since;
		float m_Time;

		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public bool playOnAwake = true;
		public bool bypassEffects;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

		float Elapsed() { return m_Time + (float)(Time.s_Time - m_Since) * pitch; }

		public bool isPlaying
		{
			get
			{
				if (m_Playing && (clip == null || (!loop && Elapsed() >= clip.length)))
				{
					m_Playing = false;
					m_Time = 0f;
				}
				return m_Playing;
			}
		}

		public float time
		{
			get { return isPlaying ? (clip.length > 0f ? Elapsed() % clip.length : 0f) : m_Time; }
			set { m_Time = value; m_Since = Time.s_Time; }
		}

		public void Play()
		{
			if (clip == null)
				return;
			if (m_Playing)
				m_Time = 0f;
			m_Since = Time.s_Time;
			m_Playing = true;
		}

		public void Pause()
		{
			if (isPlaying)
				m_Time = Elapsed();
			m_Playing = false;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Time = 0f;
		}

		/// <summary>
		/// Plays nothing and leaves isPlaying as it was; Unity plays the clip once over the current
		/// sound.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }

		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public sealed class AudioListener : Behaviour
	{
	}
}
