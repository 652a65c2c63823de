using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a GameObject and its Transform so an Entity reads and writes its transform data without
/// looking them up. Every cache joins a static list until unregistered.
/// </summary>
public class UnityCache
{
	private static List<UnityCache> s_allCaches = new List<UnityCache>();

	private GameObject m_gameObject;
	private Transform m_transform;

	public UnityCache(GameObject p_gameObject)
	{
		m_gameObject = p_gameObject;
		m_transform = p_gameObject.transform;
		s_allCaches.Add(this);
	}

	public static void UnregisterCache(UnityCache p_cache)
	{
		s_allCaches.Remove(p_cache);
	}

	public static void Clear()
	{
		s_allCaches.Clear();
	}

	public GameObject GameObject
	{
		get { return m_gameObject; }
	}

	public Vector3 Position
	{
		get { return m_transform.position; }
		set { m_transform.position = value; }
	}

	public Quaternion Rotation
	{
		get { return m_transform.rotation; }
		set { m_transform.rotation = value; }
	}

	public Vector3 Forward
	{
		get { return m_transform.forward; }
	}

	public Vector3 Right
	{
		get { return m_transform.right; }
	}

	/// <summary>
	/// The distance between the two positions, or -1 when the other has no cache.
	/// </summary>
	public void GetDistance(IUnityCache p_other, out float o_distance)
	{
		if(p_other == null || p_other.UnityCache == null)
		{
			o_distance = -1;
			return;
		}

		o_distance = Vector3.Distance(Position, p_other.UnityCache.Position);
	}
}
