/*
 * Keeps m_count copies of a source particle system at random points on a disc of radius m_area in
 * the XZ plane, refilling any slot whose copy has been destroyed. With m_destroyTest on, each copy
 * is destroyed once its random lifetime, from 0 to m_partileLife seconds, has passed, and a later
 * AddMissing respawns it in the same slot. The three lists run in parallel, one index per slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleSystemThrasher : MonoBehaviour 
{
	public ParticleSystem m_source;
	public float m_partileLife = 1.0f;
	public float m_area = 10.0f;
	public int m_count = 10;
	
	public bool m_onAwakeTest;
	public bool m_destroyTest;
	
	public List<ParticleSystem> m_systems;
	public List<float> m_ages;
	public List<float> m_maxAges;
	
	void AddMissing()
	{
		if (m_systems.Count < m_count)
		{
			// The lists only grow toward m_count; lowering m_count later does not shrink them.
			for (int i = m_systems.Count; i < m_count; ++i)
			{
				Vector2 pos = Random.insideUnitCircle;
				Vector3 cylinderPos = new Vector3(pos.x, 0, pos.y);
				
				ParticleSystem ps = (ParticleSystem)Instantiate(m_source, cylinderPos * m_area, Quaternion.identity);
				m_systems.Add(ps);
				m_ages.Add(Time.time);
				m_maxAges.Add(Random.Range(0.0f, m_partileLife));
			}
		}
		
		for (int i = 0; i < m_systems.Count; ++i)
		{
			// Unity's null check is also true for destroyed objects, so slots emptied by
			// DestroyCheck are refilled here with a new start time and lifetime.
			if (m_systems[i] != null)
				continue;
			
			Vector2 pos = Random.insideUnitCircle;
			Vector3 cylinderPos = new Vector3(pos.x, 0, pos.y);
			
			ParticleSystem ps = (ParticleSystem)Instantiate(m_source, cylinderPos * m_area, Quaternion.identity);
			m_systems[i] = ps;
			m_ages[i] = Time.time;
			m_maxAges[i] = Random.Range(0.0f, m_partileLife);
		}
	}
	
	void DestroyCheck()
	{
		for (int i = 0; i < m_systems.Count; ++i)
		{
			if (Time.time - m_ages[i] < m_maxAges[i])
				continue;

			Destroy(m_systems[i].gameObject);
			
			m_ages[i] = -1;
			m_maxAges[i] = -1;
		}
	}
	
	void Update()
	{
		if (m_systems == null)
		{
			m_systems = new List<ParticleSystem>();
			m_ages = new List<float>();
			m_maxAges = new List<float>();
		}
		
		if (m_onAwakeTest)
			m_source.playOnAwake = true;
		
		AddMissing();
		
		if (m_destroyTest)
			DestroyCheck();
	}
}
