/*
 * Groups navigation nodes and keeps a shared registry of all groups. Regular nodes are serialized
 * directly, while fill nodes are runtime ScriptableObject instances that OnEnable rebuilds from
 * the serialized m_fillNodePos, which AddFillNode and RemFillNode keep in step. Adding or removing
 * a node also updates that node's own group list, so membership is recorded on both sides.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavGroup : NavElement
{
    [SerializeField]
    private List<NavNode> m_nodes;
    private List<NavFillNode> m_fillNodes;
    [SerializeField]
    public List<Vector3> m_fillNodePos;
    /// <summary>
    /// Shared by every group; Register does not check for duplicates, and Unregister removes one
    /// entry per call.
    /// </summary>
    private static List<NavGroup> s_allGroups;
    /// <summary>
    /// Returns a copy, so callers can iterate while groups register or unregister; null before the
    /// first Register and after ClearGroups.
    /// </summary>
    public static List<NavGroup> AllGroups
    {
        get
        {
            if (s_allGroups == null)
            {
                return null;
            }
            return new List<NavGroup>(s_allGroups);
        }
    }
    public override void Register()
    {
        // Unity's equality treats a destroyed object as null, so a destroyed group is not added.
        if (this == null)
        {
            return;
        }
        if (s_allGroups == null)
        {
            s_allGroups = new List<NavGroup>();
        }
        s_allGroups.Add(this);
        base.Register();
    }
    public override void Unregister()
    {
        if (this == null)
        {
            return;
        }
        if (s_allGroups == null)
        {
            return;
        }
        s_allGroups.Remove(this);
        base.Unregister();
    }
    public override void OnEnable()
    {
        // Rebuilds only when the runtime list is missing, as after a load, so repeated enables do
        // not duplicate fill nodes.
        if (m_fillNodes == null && m_fillNodePos != null)
        {
            if(m_fillNodes == null)
            {
                m_fillNodes = new List<NavFillNode>();
            }
            foreach (Vector3 point in m_fillNodePos)
            {
                // Added straight to m_fillNodes, since AddFillNode would also append to
                // m_fillNodePos while this loop iterates it, which throws.
                NavFillNode fill = ScriptableObject.CreateInstance<NavFillNode>();
                fill.m_notPathable = m_notPathable;
                fill.SetPosition(point);
                m_fillNodes.Add(fill);
                fill.AddGroup(this);
            }
        }

        base.OnEnable();
    }
    public override void OnDestroy()
    {
        ClearFillNodes();
        base.OnDestroy();
    }
    public List<NavNode> GetNodes()
    {
        if (m_nodes == null)
        {
            return null;
        }
        return new List<NavNode>(m_nodes);
    }
    public List<NavFillNode> GetFillNodes()
    {
        if (m_fillNodes == null)
        {
            return null;
        }
        return new List<NavFillNode>(m_fillNodes);
    }
    public void AddNode<T>(List<T> p_objs) where T : NavNode
    {
        if (p_objs == null || p_objs.Count == 0)
        {
            return;
        }
        foreach (T obj in p_objs)
        {
            AddNode(obj);
        }
    }
    public void AddNode(NavNode p_obj)
    {
        if (p_obj == null)
        {
            return;
        }
        // An exact type test: only NavFillNode itself, not a subclass, goes to the fill list.
        if (p_obj.GetType() == typeof(NavFillNode))
        {
            AddFillNode((NavFillNode)p_obj);
            return;
        }
        if (m_nodes == null)
        {
            m_nodes = new List<NavNode>();
        }
        // The node learns of this group only when AddUniqueConfirm returns true, so both sides
        // change together or not at all.
        if(!ArrayFunc.AddUniqueConfirm(ref m_nodes, p_obj))
        {
            return;
        }
        p_obj.AddGroup(this);
    }
    public void RemNode<T>(List<T> p_objs) where T : NavNode
    {
        if (p_objs == null || p_objs.Count == 0)
        {
            return;
        }
        foreach (T obj in p_objs)
        {
            RemNode(obj);
        }
    }
    public void RemNode(NavNode p_obj)
    {
        if (p_obj == null)
        {
            return;
        }
        if (p_obj.GetType() == typeof(NavFillNode))
        {
            RemFillNode((NavFillNode)p_obj);
            return;
        }
        if (m_nodes == null || m_nodes.Count == 0)
        {
            return;
        }
        if(!ArrayFunc.RemoveConfirm(ref m_nodes, p_obj))
        {
            return;
        }
        p_obj.RemGroup(this);
    }
    private void RemFillNode(NavFillNode p_obj)
    {
        if (m_fillNodes == null || m_fillNodes.Count == 0)
        {
            return;
        }
        if(!ArrayFunc.RemoveConfirm(ref m_fillNodes, p_obj))
        {
            return;
        }
        p_obj.RemGroup(this);
        // The recorded position goes too, or OnEnable would rebuild the node after a reload.
        m_fillNodePos.Remove(p_obj.Position);
    }
    private void AddFillNode(NavFillNode p_obj)
    {
        if (m_fillNodes == null)
        {
            m_fillNodes = new List<NavFillNode>();
        }
        if(!ArrayFunc.AddUniqueConfirm(ref m_fillNodes, p_obj))
        {
            return;
        }
        p_obj.AddGroup(this);
        if (m_fillNodePos == null)
        {
            m_fillNodePos = new List<Vector3>();
        }
        // Stored so OnEnable can recreate this fill node after a reload.
        m_fillNodePos.Add(p_obj.Position);
    }
    public override void SetPosition(Vector3 p_pos)
    {
        // The argument is discarded; a group sits at the average of its ordered boundary points.
        p_pos = GetOrderedBoundry().GetAverage();
        base.SetPosition(p_pos);
    }
    public List<Vector3> GetOrderedBoundry()
    {
        //order verts around point
        List<Vector3> toSort = m_nodes.GetPositions().OrderVerts();
        //get boundry
        return toSort.GetBoundryPoints(Vector3.up);
    }
    /// <summary>
    /// A fill node is destroyed only if no group, or only this group, holds it; shared ones survive
    /// but leave this group's lists. A null list becomes an empty one.
    /// </summary>
    public void ClearFillNodes()
    {
        if(m_fillNodes == null)
        {
            m_fillNodes = new List<NavFillNode>();
        } else {
            for (int i = 0; i < m_fillNodes.Count; i++)
            {
                List<NavGroup> tGroups = m_fillNodes[i].GetGroups();
                if (tGroups.Count == 0 ||
                    (tGroups.Count == 1 && tGroups[0] == this))
                {
                    DestroyImmediate(m_fillNodes[i]);
                }
            }
            m_fillNodes.Clear();
            m_fillNodePos.Clear();
        }
    }
    public void FillNodes()
    {
    }
    public Vector3 GetNextScatter()
    {
        // Random.Range with ints excludes the maximum, so three fill nodes give index 0, 1 or 2.
        return m_fillNodes[Random.Range(0, m_fillNodes.Count)].Position;
    }
    /// <summary>
    /// Returns one angle per registered group, in AllGroups order: 360 for a non-pathable group,
    /// 180 for this group, else the 0 to 180 degree angle between fromLine and the direction to
    /// that group. The pathability test comes first, so a non-pathable self gives 360, which no
    /// real angle reaches.
    /// </summary>
    public List<float> GetRelativeGroupAngles(Vector3 fromLine)
    {
        List<float> angles = new List<float>(AllGroups.Count);
        foreach(NavGroup group in AllGroups)
        {
            float angle = 180;
            if (group.m_notPathable)
            {
                angle = 360;
            }
            else if (group != this)
            {
                angle = Vector3.Angle(fromLine, group.Position - Position);
            }
            angles.Add(angle);
        }
        return angles;
    }
    public static void ClearGroups()
    {
        if (s_allGroups == null)
        {
            return;
        }
        // Iterating backwards keeps indices valid even if destroying a group removes it from this
        // list.
        for (int i = s_allGroups.Count - 1; i >= 0; i--)
        {
            NavGroup element = s_allGroups[i];
            if (element == null)
            {
                continue;
            }
            DestroyImmediate(element);
        }
        s_allGroups.Clear();
        s_allGroups.TrimExcess();
        s_allGroups = null;
    }
    /// <summary>
    /// Merges each non-null group's regular nodes through AddUnique. Null or empty input returns
    /// null, while a list holding only nulls returns an empty list.
    /// </summary>
    public static List<NavNode> GetNodes(List<NavGroup> p_groups)
    {
        List<NavNode> nodes = new List<NavNode>();
        if (p_groups == null || p_groups.Count == 0)
        {
            return null;
        }
        foreach (NavGroup group in p_groups)
        {
            if (group == null)
            {
                continue;
            }
            ArrayFunc.AddUnique(ref nodes, group.GetNodes());
        }
        return nodes;
    }
    public void CleanReferences()
    {
    }
}
