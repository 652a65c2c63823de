/*
 * Plays GUI clips round-robin over the shared s_audioSources list, setting each chosen source's
 * pitch first; it does nothing until that list has entries.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GUIAudioSource
{
	public static List<AudioSource> s_audioSources;
	private static int s_lastIndex = -1;

	public static void Play(AudioClip pClip, float pPitch)
	{
		if (s_audioSources == null || s_audioSources.Count == 0)
		{
			return;
		}

		s_lastIndex++;
		if (s_lastIndex >= s_audioSources.Count)
		{
			s_lastIndex = 0;
		}
		s_audioSources[s_lastIndex].pitch = pPitch;
		s_audioSources[s_lastIndex].PlayOneShot(pClip);		
	}
}
