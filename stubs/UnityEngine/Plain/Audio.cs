// Stand-in for UnityEngine.AudioClip and AudioSource (Unity 3.5/4.x API): nothing sounds; a source plays for its clip's length.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float m_length = 1f;

		// made by the resource loader, as Unity makes clips from asset files
		internal AudioClip()
		{
		}

		public float length { get { return m_length; } }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_playing;
		float m_start;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		// sound runs on real time, as in Unity, not on the scaled game time
		public bool isPlaying
		{
			get
			{
				if (m_playing && !loop && clip != null && pitch != 0f && Time.realtimeSinceStartup - m_start >= clip.length / System.Math.Abs(pitch))
				{
					m_playing = false;
				}
				return m_playing;
			}
		}

		public void Play()
		{
			if (clip == null || !enabled || gameObject == null || !gameObject.activeInHierarchy)
			{
				return;
			}
			m_playing = true;
			m_start = Time.realtimeSinceStartup;
		}

		public void PlayOneShot(AudioClip p_clip)
		{
		}

		public void PlayOneShot(AudioClip p_clip, float p_volumeScale)
		{
		}
	}
}
