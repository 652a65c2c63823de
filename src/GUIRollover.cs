using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GUI/Rollover")]
[RequireComponent(typeof(GUIHitCheck))]
public class GUIRollover : MonoBehaviour
{
	public List<GUIRolloverSet> m_sets;
	public AudioClip m_soundDown;
	
	public float m_pitchMin = 1f;
	public float m_pitchMax = 1f;
	
	GUIHitCheck m_GUIHitCheck;
	bool m_wasDown = false;

	void Awake()
	{
		m_GUIHitCheck = GetComponent<GUIHitCheck>();
		
		if(m_sets == null)
			m_sets = new List<GUIRolloverSet>();
		
		for(int i = m_sets.Count - 1; i >= 0; --i)
		{
			m_sets[i].Initialize();
			if(m_sets[i].m_invalid)
				m_sets.RemoveAt(i);
		}
		
		if(m_sets.Count == 0 && m_soundDown == null)
		{
			enabled = false;
			return;
		}

	}
	
	void OnEnable()
	{
		DoUp();
	}
	
	void DoUp()
	{
		for(int i = 0; i < m_sets.Count; ++i)
		{
			m_sets[i].DoUp();
		}
	}
	
	void DoDown()
	{
		for(int i = 0; i < m_sets.Count; ++i)
		{
			m_sets[i].DoDown();
		}
		
		if(m_soundDown != null)
		{
#if UNITY_3_5
			AudioSource audioSource = gameObject.GetComponent<AudioSource>();
			audioSource.pitch = UnityEngine.Random.Range(m_pitchMin, m_pitchMax);
			audioSource.Play();
#else
			GUIAudioSource.Play(m_soundDown, 
				UnityEngine.Random.Range(m_pitchMin, m_pitchMax));
#endif
		}
	}
	
	void Update()
	{
		if(!m_wasDown && m_GUIHitCheck.m_wasDown)
		{
			m_wasDown = true;
			DoDown();
		}
		else if(m_wasDown && m_GUIHitCheck.m_released)
		{
			m_wasDown = false;
			DoUp();
		}
	}
}
