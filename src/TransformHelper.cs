using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Transform-hierarchy helpers.
/// </summary>
public static class TransformHelper
{
	/// <summary>
	/// The direct children of p_parent, in order; no object gives an empty list.
	/// </summary>
	public static List<GameObject> GetChildrenGameObjects(GameObject p_parent)
	{
		List<GameObject> l_children = new List<GameObject>();
		if (p_parent == null)
		{
			return l_children;
		}
		foreach (Transform l_child in p_parent.transform)
		{
			l_children.Add(l_child.gameObject);
		}
		return l_children;
	}
}
