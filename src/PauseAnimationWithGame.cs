/*
 * While BrainsssLevel.Paused is true, every animation state on this object is frozen by saving its
 * speed and setting it to zero; when the pause ends, the saved speeds are restored in the same
 * enumeration order.
 */
using UnityEngine;

public class PauseAnimationWithGame : MonoBehaviour 
{
	Animation m_animation;
	bool m_isPaused;
	float[] m_speeds;
	
	void Awake() 
	{
		m_animation = animation;
		
		if (m_animation == null)
			enabled = false;

		m_isPaused = false;
	}

	void Update() 
	{
		if (!m_isPaused && BrainsssLevel.Paused)
		{
			// Pause

			m_speeds = new float[m_animation.GetClipCount()];
			
			int i = 0;
			foreach (AnimationState state in animation) 
			{
				m_speeds[i] = state.speed;
				state.speed = 0.0f;

				++i;
			}

			m_isPaused = true;
		}
		else if (m_isPaused && !BrainsssLevel.Paused)
		{
			// Unpause
			
			int i = 0;
			foreach (AnimationState state in animation) 
			{
				state.speed = m_speeds[i];

				++i;
			}

			m_isPaused = false;
		}
	}
}
