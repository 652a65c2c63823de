/*
 * Edit-mode component that casts its element to NavNode and holds a path-link drawing flag.
 */
using UnityEngine;

[AddComponentMenu("Navigation/NavNodeGUI")]
[ExecuteInEditMode]
public class NavNodeGUI : NavElementGUI
{
    public bool m_drawPathLinks;
    public NavNode GetNode()
    {
        return (NavNode)m_navElement;
    }
}
