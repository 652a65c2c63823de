using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Walks a Character along m_nodeSteps through its MoveTo and LookAt; the Character's own update
/// moves it at its speed. Height is left to the Character, only x and z follow the nodes.
/// </summary>
public class NavAgent
{
	public List<NavNode> m_nodeSteps = new List<NavNode>();
	public NavNode m_lastNode = null;
	public bool m_complete = false;
	public bool m_delaying = false;

	private Character m_character;
	// The list the step index belongs to; a newly assigned list starts again.
	private List<NavNode> m_walkedSteps = null;
	private int m_stepIndex = 0;
	private Vector3 m_fromPos;
	private bool m_skipPrePath = false;

	/// <summary>
	/// A node counts as reached this close, or within one frame's travel.
	/// </summary>
	private static float s_reachDistance = 0.2f;

	public NavAgent(Character p_character)
	{
		m_character = p_character;
	}

	/// <summary>
	/// The first node of the next path (where the character stands) is not walked to.
	/// </summary>
	public void SkipPrePath()
	{
		m_skipPrePath = true;

		if(m_walkedSteps != null && m_walkedSteps == m_nodeSteps && m_stepIndex == 0 && m_nodeSteps.Count > 1)
		{
			m_stepIndex = 1;
			m_skipPrePath = false;
		}
	}

	public void Clear()
	{
		m_nodeSteps = new List<NavNode>();
		m_walkedSteps = null;
		m_stepIndex = 0;
		m_complete = false;
	}

	public IEnumerator DelayWhileAttacking(float p_seconds)
	{
		m_delaying = true;
		if(m_character != null)
			m_character.StopMove();

		yield return new WaitForSeconds(p_seconds);

		m_delaying = false;
	}

	public void Update()
	{
		if(m_character == null)
			return;

		if(m_nodeSteps == null || m_nodeSteps.Count == 0)
		{
			m_complete = true;
			return;
		}

		Vector3 pos = m_character.Position;

		if(m_nodeSteps != m_walkedSteps)
			StartSteps(pos);

		float reach = Mathf.Max(m_character.GetSpeed() * Time.deltaTime, s_reachDistance);

		// Passes every node already reached, or overshot along the line walked toward it.
		while(m_stepIndex < m_nodeSteps.Count)
		{
			NavNode node = m_nodeSteps[m_stepIndex];

			if(node != null)
			{
				Vector3 target = Flat(node.Position, pos.y);
				Vector3 offset = pos - target;

				if(offset.sqrMagnitude > reach * reach &&
					(target - m_fromPos).sqrMagnitude > 0.0001f &&
					Vector3.Dot(offset, target - m_fromPos) <= 0)
				{
					break;
				}

				m_lastNode = node;
				m_fromPos = target;
			}

			m_stepIndex++;
		}

		if(m_stepIndex >= m_nodeSteps.Count)
		{
			// Arrival settles the character on the last node and stops it there.
			if(!m_complete && m_lastNode != null)
				m_character.MoveTo(Flat(m_lastNode.Position, pos.y), true);

			m_complete = true;
			return;
		}

		m_complete = false;
		Vector3 next = Flat(m_nodeSteps[m_stepIndex].Position, pos.y);
		m_character.MoveTo(next);
		m_character.LookAt(next);
	}

	/// <summary>
	/// The first node is the closest grid node to the start, so it is skipped when the character
	/// already stands past it toward the second one, or when SkipPrePath asked for it.
	/// </summary>
	private void StartSteps(Vector3 p_pos)
	{
		m_walkedSteps = m_nodeSteps;
		m_stepIndex = 0;
		m_fromPos = p_pos;

		if(m_nodeSteps.Count > 1 && m_nodeSteps[0] != null && m_nodeSteps[1] != null)
		{
			Vector3 first = Flat(m_nodeSteps[0].Position, p_pos.y);
			Vector3 second = Flat(m_nodeSteps[1].Position, p_pos.y);

			if(m_skipPrePath || Vector3.Dot(p_pos - first, second - first) > 0)
			{
				m_lastNode = m_nodeSteps[0];
				m_stepIndex = 1;
			}
		}

		m_skipPrePath = false;
	}

	private static Vector3 Flat(Vector3 p_point, float p_y)
	{
		return new Vector3(p_point.x, p_y, p_point.z);
	}
}
