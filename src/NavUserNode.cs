/*
 * Sets m_dontRegister, m_dontGrid and an index of -1 before the base NavNode enable runs.
 */
using UnityEngine;

public class NavUserNode : NavNode
{
    public override void OnEnable()
    {
        m_dontRegister = true;
        m_dontGrid = true;
        m_index = -1;
        base.OnEnable();
    }
}
