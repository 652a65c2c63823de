/*
 * Draws two paths between the m_start and m_end objects for comparison: the path from
 * NavManager.GetSmoothPath and the one from GetPreSmoothPath, each as connected gizmo lines in its
 * own color, raised by m_renderOffset. Both are recomputed every Update, in edit mode as well.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SmoothPathTester : MonoBehaviour 
{
	public GameObject m_start;
	public GameObject m_end;
	private List<NavNode> m_smoothNodes;
	private List<NavNode> m_preSmoothNodes;

	public Vector3 m_renderOffset = new Vector3(0,0.2f,0);
	public Color m_smoothColor = Color.white;
	public Color m_preSmoothColor = Color.red;

	private void OnDrawGizmos()
	{
		if (m_smoothNodes != null)
		{
			Gizmos.color = m_smoothColor;

			// Count-1 bounds the loop so each line joins node i to node i+1; a path with fewer
			// than two nodes draws nothing.
			for(int i = 0; i < m_smoothNodes.Count-1; i++)
			{
				Gizmos.DrawLine( m_smoothNodes[i].Position + m_renderOffset, m_smoothNodes[i+1].Position + m_renderOffset );
			}
		}

		if (m_preSmoothNodes != null)
		{
			Gizmos.color = m_preSmoothColor;
			
			for(int i = 0; i < m_preSmoothNodes.Count-1; i++)
			{
				Gizmos.DrawLine( m_preSmoothNodes[i].Position + m_renderOffset, m_preSmoothNodes[i+1].Position + m_renderOffset );
			}
		}
	}

	private void Update()
	{
		m_smoothNodes = NavManager.GetSmoothPath( m_start.transform.position, Vector3.zero, m_end.transform.position, 1.0f, 1.0f );
		m_preSmoothNodes = NavManager.GetPreSmoothPath( m_start.transform.position, Vector3.zero, m_end.transform.position, 1.0f, 1.0f );
	}
}
