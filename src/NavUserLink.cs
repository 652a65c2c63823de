/*
 * Link that follows a list of step points instead of a straight line. m_distances holds the
 * running distance to each step, its last value also being the base length, and GetSubPosition
 * turns a distance travelled into a fractional step index, then interpolates between the two
 * neighbouring steps. Without steps it falls back to the straight base interpolation.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NavUserLink : NavLink
{
    public List<Vector3> m_steps;
    public List<float> m_distances;
    public NavUserLink(NavNode p_start, NavNode p_end, List<float> p_distances) : base(p_start, p_end, p_distances)
    {
        m_distances = p_distances;
    }
    /// <summary>
    /// Distances [0,2,5] with 3 travelled: the first entry not below 3 is 5 at index 2, that
    /// segment is 3 long with 1 covered, giving index 1.333.
    /// </summary>
    private float GetIndexForDistance(float p_distance)
    {
        if (p_distance <= 0)
        {
            return 0;
        }

        if (m_distances == null ||
            m_distances.Count <= 1)
        {
            return m_steps.Count - 1;
        }
        float maxDistance = m_distances[m_distances.Count - 1];
        if (p_distance >= maxDistance)
        {
            return m_steps.Count - 1;
        }

        for (int i = 0; i < m_distances.Count; i++)
        {
            float cDistance = m_distances[i];
            if (cDistance < p_distance)
            {
                continue;
            }
            float stepDistance = cDistance - m_distances[i - 1];
            float dif = stepDistance - (cDistance - p_distance);
            float progress = dif / stepDistance;
            return progress + (i - 1);
        }
        return m_steps.Count - 1;
    }

    public override Vector3 GetSubPosition(float p_progress)
    {
        if (m_steps == null ||
            m_steps.Count == 0)
        {
            return base.GetSubPosition(p_progress);
        }

        float index = GetIndexForDistance(p_progress);
        int lowerBound = Mathf.FloorToInt(index);
        int upperBound = lowerBound + 1;
        if (lowerBound < 0)
        {
            return m_steps[0];
        }
        if (upperBound >= m_steps.Count)
        {
            return m_steps[m_steps.Count - 1];
        }

        float within = index - lowerBound;
        Vector3 lower = m_steps[lowerBound];
        Vector3 upper = m_steps[upperBound];
        return Vector3.Lerp(lower, upper, within);
    }
}
