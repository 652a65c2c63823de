using System.Collections.Generic;
using UnityEngine;

public static class GUIAudioSource
{
	public static List<AudioSource> m_AudioSources;
	private static int m_lastIndex = -1;

	public static void Play(AudioClip pClip, float pPitch)
	{
		if (m_AudioSources == null || m_AudioSources.Count == 0)
		{
			return;
		}

		// Each call moves to the next source in the list and wraps to the first, so rapid sounds
		// do not cut each other off.
		m_lastIndex++;
		if (m_lastIndex >= m_AudioSources.Count)
		{
			m_lastIndex = 0;
		}
		m_AudioSources[m_lastIndex].pitch = pPitch;
		m_AudioSources[m_lastIndex].PlayOneShot(pClip);		
	}
}
