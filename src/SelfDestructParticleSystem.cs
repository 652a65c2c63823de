/*
 * Destroys the GameObject once its particle system has played and no particles, children's
 * included, remain alive.
 */
using UnityEngine;

public class SelfDestructParticleSystem : MonoBehaviour
{
	private bool m_hasPlayed = false;

	void LateUpdate()
	{
		if (m_hasPlayed)
		{
			if(m_hasPlayed && !particleSystem.IsAlive(true))
			{
				Destroy( base.gameObject);
			}
		}
		else
		{
			if (particleSystem.isPlaying)
			{
				m_hasPlayed = true;
			}
		}
	}
}
