/*
 * Keeps a static registry of live instances, joined in OnEnable and left in OnDestroy, and draws
 * an instance as a small cube at m_position with lines to its linked instances. Link adds each
 * target once and ignores duplicates; OnDrawGizmos prunes links to destroyed instances while
 * drawing.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ScriptableObjectTest : ScriptableObject 
{
	public static List<ScriptableObjectTest> all;
	[HideInInspector][SerializeField] public Vector3 m_position;
	public List<ScriptableObjectTest> m_links;

	private static void Add(ScriptableObjectTest p_obj)
	{
		if (all == null)
		{
			all = new List<ScriptableObjectTest>();
		}
		if (!all.Contains(p_obj))
		{
			all.Add( p_obj );
		}
	}

	private static void Remove(ScriptableObjectTest p_obj)
	{
		if (all == null)
		{
			return;
		}
		all.Remove( p_obj );
	}

	public void Link(ScriptableObjectTest p_obj)
	{
		if (m_links == null)
		{
			m_links = new List<ScriptableObjectTest>();
		}
		if (m_links.Contains( p_obj ))
		{
			return;
		}
		m_links.Add( p_obj );
	}

	private void OnEnable()
	{
		Add( this );
	}

	private void OnDestroy()
	{
		Remove( this );
	}

	public void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 1, 0.5f, 0.2f);
		Gizmos.DrawCube( m_position, Vector3.one * 0.2f );
		if (m_links != null)
		{
			// Iterating backward keeps RemoveAt from skipping the next entry; the null test is
			// also true for destroyed Unity objects.
			for(int i = m_links.Count-1; i >= 0; i--)
			{
				if (m_links[i] == null)
				{
					m_links.RemoveAt( i );
					continue;
				}
				Gizmos.DrawLine( m_position, m_links[i].m_position );
			}
		}
	}
}
