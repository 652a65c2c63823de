/*
 * A NavNode that keeps its own static list of fill nodes, plus a cache of them keyed by position,
 * which NavElement.CacheNodes builds. The list and cache serve lookups by grid cell and searches
 * for the nearest node, and nodes marked m_notPathable are left out unless asked for. Register and
 * Unregister do not call the base versions, so fill nodes are kept in this list only.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavFillNode : NavNode
{
	private static List<NavFillNode> s_allFillNodes = null;
	private static Dictionary<int, NavFillNode> s_cachedFillNodes = null;
    
	public override void OnEnable()
	{
		// m_fill is set before base.OnEnable, so the base setup already sees the node as a fill
		// node.
		this.m_fill = true;
		base.OnEnable();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}

    public static List<NavFillNode> AllFillNodes
    {
        get
        {
	        if(s_allFillNodes == null)
	            return null;
 
			return new List<NavFillNode>(s_allFillNodes);
        }
    }

	public override void Register()
	{
		if(this == null)
			return;
		
	    if(s_allFillNodes == null)
	        s_allFillNodes = new List<NavFillNode>();
	    
	    s_allFillNodes.Add(this);
	}
	
	public override void Unregister()
	{
		if(this == null)
			return;
		
		if(s_allFillNodes == null)
		    return;
	    
	    s_allFillNodes.Remove(this);
	}

	public static void ClearFillNodes()
	{
		if(s_allFillNodes == null)
			return;

		// Destroying a node runs its OnDestroy, which removes it from this list, so the loop walks
		// backward to keep the remaining indices valid.
		for(int i = s_allFillNodes.Count - 1; i >= 0; i--)
		{
			NavFillNode node = s_allFillNodes[i];
			
			if(node == null)
				continue;
				
			DestroyImmediate(node);
		}

		s_allFillNodes.Clear();
		s_allFillNodes.TrimExcess();
	    s_allFillNodes = null;
	}

    public static void CacheNodes()
    {
		NavElement.CacheNodes(ref s_allFillNodes, ref s_cachedFillNodes);
    }

    public static void ClearCachedNodes()
    {
        if(s_cachedFillNodes == null)
            return;
        
        s_cachedFillNodes.Clear();
        s_cachedFillNodes = null;
    }

    public static bool HasNodeAtPoint(int p_x, int p_y, bool p_includeNotPathable)
    {
        // The cache is built only when it is missing or empty, so after nodes are added or
        // removed, call CacheNodes or ClearCachedNodes so lookups see the change.
        if(s_cachedFillNodes == null || s_cachedFillNodes.Count == 0)
            CacheNodes();
        
		return GetNodeAtPoint(p_x, p_y, p_includeNotPathable) != null;
    }
    
    public static NavFillNode GetNodeAtPoint(int p_x, int p_y, bool p_includeNotPathable)
    {
        if(s_cachedFillNodes == null || s_cachedFillNodes.Count == 0)
            CacheNodes();
        
        NavFillNode node = NavElement.GetFromCache(ref s_cachedFillNodes, p_x, p_y); 
        
        // A not-pathable node in the cell counts as no node unless p_includeNotPathable is set.
        if(node != null && !p_includeNotPathable && node.m_notPathable)
            return null;
        
        return node;
    }
    
    public static NavFillNode GetNodeAtPoint(Vector3 p_point, bool p_includeNotPathable)
    {
        return GetNodeAtPoint((int)p_point.x, (int)p_point.z, p_includeNotPathable);
    }
	
	public static NavFillNode ClosestNode(Vector3 p_point)
	{
		return ClosestNode(p_point, false);
	}
	
	public static NavFillNode ClosestNode(Vector3 p_point, bool p_includeNotPathable)
	{
		if(s_allFillNodes == null || s_allFillNodes.Count == 0)
			return null;
		
		Vector3 point = NavManager.GridAlign(p_point);
		float dist = float.MaxValue;
		NavFillNode closestNode = null;

		foreach(NavFillNode node in s_allFillNodes)
		{
			if(!p_includeNotPathable && node.m_notPathable)
				continue;
			
			// Distances are compared squared, and the strict less-than keeps the first of equally
			// close nodes in list order.
			float tempDist = node.SqrDistance(point);
			
			if(tempDist >= dist)
				continue;
			
			dist = tempDist;
			closestNode = node;
		}
		
		return closestNode;
	}
}
