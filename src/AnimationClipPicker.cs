using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The animation clips of a character; Next picks one at random among those whose names start
/// with the animation name, e.g. "idle" gives "idle" or "idle2".
/// </summary>
[Serializable]
public class AnimationClipPicker
{
	public List<AnimationClip> m_clips = new List<AnimationClip>();

	public AnimationClip Next(string p_name)
	{
		List<AnimationClip> l_matches = new List<AnimationClip>();
		foreach (AnimationClip l_clip in m_clips)
		{
			if (l_clip != null && l_clip.name.StartsWith(p_name, StringComparison.OrdinalIgnoreCase))
				l_matches.Add(l_clip);
		}
		if (l_matches.Count == 0)
			return null;

		return l_matches[UnityEngine.Random.Range(0, l_matches.Count)];
	}
}
