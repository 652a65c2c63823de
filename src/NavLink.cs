/*
 * Serializable link between two nodes with a length, mapping a distance travelled along it to a
 * position.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class NavLink
{
    public NavNode m_startNode;
    public NavNode m_endNode;
    public float m_distance;
    public NavLink(NavNode p_start, NavNode p_end, List<float> p_distances)
    {
        m_startNode = p_start;
        m_endNode = p_end;
        if (p_distances == null ||
            p_distances.Count == 0)
        {
            m_distance = 0;
        }
        else
        {
            // The last entry is taken as the total length.
            m_distance = p_distances[p_distances.Count - 1];
        }
    }
    public NavLink(NavNode p_start, NavNode p_end, float p_distance)
    {
        m_startNode = p_start;
        m_endNode = p_end;
        m_distance = p_distance;
    }

    public virtual Vector3 GetSubPosition(float p_progress)
    {
        if(m_distance == 0)
        {
            return m_endNode.Position;
        }
        // Progress is a distance, not a fraction: length 4 and progress 1 give t = 0.25; Lerp
        // clamps t to 0..1, and zero length returns the end node.
        return Vector3.Lerp(m_startNode.Position, m_endNode.Position, (p_progress / m_distance));
    }
}
