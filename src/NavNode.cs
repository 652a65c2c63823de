using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A regular grid node: its own registry and position cache, its groups, and the shortest paths
/// from it to the other regular nodes, found over nodes that share a group.
/// </summary>
public class NavNode : NavElement
{
	public bool m_fill = false;
	public bool m_dontGrid = false;
	public int m_index = -1;
	public NavMovementType m_movementType = NavMovementType.NOT_SET;
	[SerializeField]
	private List<NavGroup> m_groups;
	[SerializeField]
	private List<NavUserLink> m_userLinks;

	private static List<NavNode> s_allNodes = null;
	private static Dictionary<int, NavNode> s_cachedNodes = null;
	// Path distances use the same integer scale as NavManager: 1.2345 units is stored as 1234.
	private static float s_distanceStoreScale = 1000;
	// Bumped whenever groups change, so every node drops its stale paths on the next request.
	private static int s_graphStamp = 0;

	// Shortest-path tree from this node: the step before each reached node and its distance.
	private Dictionary<NavNode, NavNode> m_pathPrev = null;
	private Dictionary<NavNode, float> m_pathDist = null;
	private int m_pathStamp = -1;

	public static List<NavNode> AllNodes
	{
		get
		{
			if(s_allNodes == null)
				return new List<NavNode>();

			return new List<NavNode>(s_allNodes);
		}
	}

	public override void OnEnable()
	{
		if(m_groups == null)
			m_groups = new List<NavGroup>();

		base.OnEnable();
	}

	/// <summary>
	/// Nodes flagged m_dontRegister stay out of every list; the others get the next index.
	/// </summary>
	public override void Register()
	{
		if(m_dontRegister || m_fill)
			return;

		if(s_allNodes == null)
			s_allNodes = new List<NavNode>();

		if(!s_allNodes.Contains(this))
		{
			m_index = s_allNodes.Count;
			s_allNodes.Add(this);
		}
		s_cachedNodes = null;
		s_graphStamp++;

		base.Register();
	}

	public override void Unregister()
	{
		if(s_allNodes != null && s_allNodes.Remove(this))
		{
			s_cachedNodes = null;
			s_graphStamp++;
		}

		base.Unregister();
	}

	public override void SetPosition(Vector3 p_pos)
	{
		base.SetPosition(p_pos);
		// The grid cache is rebuilt on the next query.
		s_cachedNodes = null;
		s_graphStamp++;
	}

	public static void ClearNodes()
	{
		if(s_allNodes == null)
			return;

		// Walks backwards because destroying a node removes it from this list.
		for(int i = s_allNodes.Count - 1; i >= 0; i--)
		{
			if(i >= s_allNodes.Count)
				continue;

			NavNode node = s_allNodes[i];

			if(node == null)
				continue;

			DestroyImmediate(node);
		}

		s_allNodes.Clear();
		s_allNodes = null;
		s_graphStamp++;
	}

	public static void CacheNodes()
	{
		List<NavNode> gridNodes = new List<NavNode>();

		if(s_allNodes != null)
		{
			foreach(NavNode node in s_allNodes)
			{
				if(node != null && !node.m_dontGrid && !node.m_fill)
					gridNodes.Add(node);
			}
		}

		NavElement.CacheNodes(ref gridNodes, ref s_cachedNodes);
	}

	public static void ClearCachedNodes()
	{
		if(s_cachedNodes == null)
			return;

		s_cachedNodes.Clear();
		s_cachedNodes = null;
	}

	public static NavNode GetNodeAtPoint(int p_x, int p_y, bool p_includeNotPathable)
	{
		if(s_cachedNodes == null)
			CacheNodes();

		NavNode node = NavElement.GetFromCache(ref s_cachedNodes, p_x, p_y);

		if(node != null && !p_includeNotPathable && node.m_notPathable)
			return null;

		return node;
	}

	public static bool HasNodeAtPoint(int p_x, int p_y, bool p_includeNotPathable)
	{
		return GetNodeAtPoint(p_x, p_y, p_includeNotPathable) != null;
	}

	public static NavNode ClosestNode(Vector3 p_point, bool p_includeNotPathable)
	{
		if(s_allNodes == null || s_allNodes.Count == 0)
			return null;

		float dist = float.MaxValue;
		NavNode closestNode = null;

		foreach(NavNode node in s_allNodes)
		{
			if(node == null || (!p_includeNotPathable && node.m_notPathable))
				continue;

			float tempDist = node.SqrDistance(p_point);

			if(tempDist >= dist)
				continue;

			dist = tempDist;
			closestNode = node;
		}

		return closestNode;
	}

	public void AddGroup(NavGroup p_group)
	{
		if(m_groups == null)
			m_groups = new List<NavGroup>();

		if(p_group == null || m_groups.Contains(p_group))
			return;

		m_groups.Add(p_group);
		s_graphStamp++;
	}

	public void RemGroup(NavGroup p_group)
	{
		if(m_groups != null && m_groups.Remove(p_group))
			s_graphStamp++;
	}

	/// <summary>
	/// The live list, never null; callers only read it.
	/// </summary>
	public List<NavGroup> GetGroups()
	{
		if(m_groups == null)
			m_groups = new List<NavGroup>();

		return m_groups;
	}

	public List<NavUserLink> GetUserLinks()
	{
		return m_userLinks;
	}

	public float Distance(NavNode p_node)
	{
		return Vector3.Distance(Position, p_node.Position);
	}

	public float SqrDistance(Vector3 p_point)
	{
		return (Position - p_point).sqrMagnitude;
	}

	public void ClearPathLinks()
	{
		m_pathPrev = null;
		m_pathDist = null;
		m_pathStamp = -1;
	}

	/// <summary>
	/// A new list from this node to p_end; r_distance is its scaled length. With no route the list
	/// is the two nodes and the distance is too large to be chosen over a real route.
	/// </summary>
	public List<NavNode> GetPath(NavNode p_end, ref int r_distance)
	{
		if(m_pathPrev == null || m_pathStamp != s_graphStamp)
			CalculatePaths();

		List<NavNode> path = new List<NavNode>();
		float dist;

		if(p_end == null || !m_pathDist.TryGetValue(p_end, out dist))
		{
			path.Add(this);
			if(p_end != null && p_end != this)
				path.Add(p_end);
			r_distance = int.MaxValue / 2;
			return path;
		}

		NavNode step = p_end;
		while(step != null)
		{
			path.Insert(0, step);
			NavNode prev;
			m_pathPrev.TryGetValue(step, out prev);
			step = prev;
		}

		r_distance = (int)(dist * s_distanceStoreScale);
		return path;
	}

	/// <summary>
	/// Dijkstra over the regular nodes; two nodes are neighbours when they share a pathable group.
	/// Not-pathable nodes can end a path but are not walked through.
	/// </summary>
	private void CalculatePaths()
	{
		m_pathStamp = s_graphStamp;
		m_pathPrev = new Dictionary<NavNode, NavNode>();
		m_pathDist = new Dictionary<NavNode, float>();
		List<NavNode> open = new List<NavNode>();
		HashSet<NavNode> done = new HashSet<NavNode>();

		m_pathDist[this] = 0;
		m_pathPrev[this] = null;
		open.Add(this);

		while(open.Count > 0)
		{
			int best = 0;
			for(int i = 1; i < open.Count; i++)
			{
				if(m_pathDist[open[i]] < m_pathDist[open[best]])
					best = i;
			}

			NavNode current = open[best];
			open.RemoveAt(best);
			done.Add(current);

			if(current != this && current.m_notPathable)
				continue;

			float currentDist = m_pathDist[current];

			foreach(NavGroup group in current.GetGroups())
			{
				if(group == null || group.m_notPathable)
					continue;

				List<NavNode> neighbours = group.GetNodes();

				if(neighbours == null)
					continue;

				foreach(NavNode next in neighbours)
				{
					if(next == null || next.m_fill || done.Contains(next))
						continue;

					float nextDist = currentDist + current.Distance(next);
					float oldDist;

					if(m_pathDist.TryGetValue(next, out oldDist))
					{
						if(nextDist >= oldDist)
							continue;
					}
					else
					{
						open.Add(next);
					}

					m_pathDist[next] = nextDist;
					m_pathPrev[next] = current;
				}
			}
		}
	}
}
