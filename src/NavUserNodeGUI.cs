using UnityEngine;

/// <summary>
/// Scene marker for a user-drawn path node; its element is a NavUserNode.
/// </summary>
public class NavUserNodeGUI : NavNodeGUI
{
}
