using UnityEngine;
using System.Collections.Generic;
using MitaRa.IO;

/// <summary>
/// A named set of audio clips from "data/audioClipPickers", handing out one clip a call by its
/// mode. UIDs are kept lower case; voice rows ("uid.expression") are registered with VoiceBox.
/// </summary>
public class AudioClipPicker : MitaRa.DataDef
{
	public bool m_voiceBox;
	public AudioClipPickerMode m_mode;
	public float m_minTimeBetween;
	public List<AudioClip> m_clips;

	private int m_lastIndex = -1;
	private float m_nextTime = float.MinValue;

	static bool s_parsedData;
	public static List<AudioClipPicker> s_instancedDefs;
	static Dictionary<string, AudioClipPicker> s_cache = new Dictionary<string, AudioClipPicker>();

	public static void ParseGameData()
	{
		if (s_parsedData)
			return;

		s_parsedData = true;
		ParseGameData<AudioClipPicker>("audioClipPickers", out s_instancedDefs);

		foreach (AudioClipPicker def in s_instancedDefs)
		{
			if (def.m_voiceBox)
				VoiceBox.Add(def.UID);
		}
	}

	public static AudioClipPicker Get(string p_UID)
	{
		if (!s_parsedData)
			ParseGameData();

		return Get<AudioClipPicker>(p_UID.ToLower(), ref s_instancedDefs);
	}

	/// <summary>
	/// The next clip of the picker p_UID; an unknown UID gives null. The lookup is kept, misses
	/// too, until Clear.
	/// </summary>
	public static AudioClip GetNextCached(string p_UID)
	{
		AudioClipPicker l_picker;
		if (!s_cache.TryGetValue(p_UID, out l_picker))
		{
			l_picker = Get(p_UID);
			s_cache[p_UID] = l_picker;
		}
		return l_picker == null ? null : l_picker.GetNext();
	}

	public static void Clear()
	{
		s_instancedDefs = null;
		s_parsedData = false;
		s_cache.Clear();
	}

	/// <summary>
	/// Null when the picker has no clip, or when called again sooner than m_minTimeBetween
	/// seconds (Time.time) after the last clip it gave.
	/// </summary>
	public AudioClip GetNext()
	{
		if (m_clips.Count == 0 || Time.time < m_nextTime)
			return null;

		m_nextTime = Time.time + m_minTimeBetween;
		int l_index = 0;
		if (m_mode == AudioClipPickerMode.SEQUENTIAL)
		{
			l_index = (m_lastIndex + 1) % m_clips.Count;
		}
		else if (m_mode == AudioClipPickerMode.NO_REPEAT && m_clips.Count > 1 && m_lastIndex >= 0)
		{
			// Picks among the others by skipping over the last index.
			l_index = Random.Range(0, m_clips.Count - 1);
			if (l_index >= m_lastIndex)
				l_index++;
		}
		else
		{
			l_index = Random.Range(0, m_clips.Count);
		}
		m_lastIndex = l_index;
		return m_clips[l_index];
	}

	public override void Set(List<string> inData)
	{
		if (inData == null || inData.Count < (int)CSV_AudioClipPicker.ENUM_SIZE)
			return;

		UID = CSVHelper.CleanString(inData[(int)CSV_AudioClipPicker.UID]).ToLower();

		if (UID.Length == 0)
			return;

		IsValid = true;

		m_voiceBox = CSVHelper.ParseBool(inData[(int)CSV_AudioClipPicker.VoiceBox]);
		m_mode = CSVHelper.StringToEnum(CSVHelper.CleanString(inData[(int)CSV_AudioClipPicker.Mode]), true, AudioClipPickerMode.RANDOM);
		m_minTimeBetween = CSVHelper.ParseFloat(inData[(int)CSV_AudioClipPicker.MinTimeBetween]);
		// Clip paths are split on commas or semicolons; a path with no clip is left out.
		m_clips = new List<AudioClip>();
		foreach (string l_path in inData[(int)CSV_AudioClipPicker.AudioClips].Split(',', ';'))
		{
			string l_clean = CSVHelper.CleanString(l_path);
			AudioClip l_clip = l_clean.Length == 0 ? null : PrefabLoader.Get<AudioClip>(l_clean);
			if (l_clip != null)
				m_clips.Add(l_clip);
		}
	}
}
