// Stand-in for UnityEngine.ParticleSystem (Unity 3.5/4.x API): keeps its settings and play state; no particles exist.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool m_played;
		bool m_playing;
		float m_stopTime = float.NegativeInfinity;

		public struct Particle
		{
			public Vector3 position { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		public bool enableEmission { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public bool playOnAwake { get; set; } = true;

		// untouched, it plays when it is set to play on awake
		public bool isPlaying
		{
			get { return m_played ? m_playing : playOnAwake; }
		}

		// stopped, its last particles live on for startLifetime
		public bool IsAlive(bool p_withChildren)
		{
			if (isPlaying || Time.time < m_stopTime + startLifetime)
			{
				return true;
			}
			if (p_withChildren && gameObject != null)
			{
				foreach (ParticleSystem l_child in gameObject.GetComponentsInChildren<ParticleSystem>())
				{
					if (l_child != this && l_child.IsAlive(false))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool p_withChildren)
		{
			foreach (ParticleSystem l_system in Systems(p_withChildren))
			{
				l_system.m_played = true;
				l_system.m_playing = true;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem l_system in Systems(true))
			{
				if (l_system.isPlaying)
				{
					l_system.m_stopTime = Time.time;
				}
				l_system.m_played = true;
				l_system.m_playing = false;
			}
		}

		ParticleSystem[] Systems(bool p_withChildren)
		{
			return p_withChildren && gameObject != null ? gameObject.GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}

		/// <summary>
		/// Always 0 in this stub, and the array is left untouched because no particles exist; Unity
		/// copies the live particles into the array and returns how many it copied.
		/// </summary>
		public int GetParticles(ParticleSystem.Particle[] p_particles)
		{
			return 0;
		}
	}
}
