/*
 * Provides one shared manager object holding editor display flags and the grid size, created on
 * first use, plus static path queries built on it. A query snaps its end points to the grid, finds
 * the node at or nearest each one, connects them directly when they share a group or through
 * NavNode.GetPath otherwise, and can then drop intermediate steps whose straight line crosses only
 * cells holding a node. Clear destroys all elements and resets the static node and group
 * registries.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class NavManager : ScriptableObject
{
    public bool m_linksDirty;
    public bool m_hideNodeGUIs;
    public bool m_hideGroupGUIs;
    public bool m_hideFillNodeGUIs;
    public bool m_hideUserNodeGUIs;
    /// <summary>
    /// Set by the OnEnable of the newest instance and cleared by OnDestroy.
    /// </summary>
    private static NavManager s_instance;
    public float m_grid = 1f;
    public bool m_zeroY = true;

    private static System.Collections.Hashtable s_cachedPaths;

    public static bool HasInstance
    {
        get
        {
            return s_instance != null;
        }
    }

    /// <summary>
    /// Creating the instance runs its OnEnable, which assigns s_instance and hands it to
    /// NavElement.
    /// </summary>
    public static NavManager GetInstance()
    {
        if (!HasInstance)
        {
            s_instance = ScriptableObject.CreateInstance<NavManager>();
        }
        return s_instance;
    }
    public static bool HideNodeGUIs
    {
        get
        {
            return GetInstance().m_hideNodeGUIs;
        }
    }
    public static bool HideGroupGUIs
    {
        get
        {
            return GetInstance().m_hideGroupGUIs;
        }
    }
    public static bool HideFillNodeGUIs
    {
        get
        {
            return GetInstance().m_hideFillNodeGUIs;
        }
    }
    public static bool HideUserNodeGUIs
    {
        get
        {
            return GetInstance().m_hideUserNodeGUIs;
        }
    }
    public static float Grid
    {
        get
        {
            return GetInstance().m_grid;
        }
    }
    public static bool ZeroY
    {
        get
        {
            return GetInstance().m_zeroY;
        }
    }
    public static bool LinksDirty
    {
        get
        {
            return GetInstance().m_linksDirty;
        }
        // Unlike the getter, the setter never creates an instance; with none, the value is
        // dropped.
        set
        {
            if (s_instance == null)
            {
                return;
            }
            s_instance.m_linksDirty = value;
        }
    }
    public static Vector3 GridAlign(Vector3 p_pos)
    {
        return p_pos.Snap(Grid);
    }

    /// <summary>
    /// Distances are multiplied by this and truncated to int before comparing, so 2.3456 units
    /// becomes 2345 and differences under a thousandth of a unit vanish.
    /// </summary>
    private static float s_distanceStoreScale = 1000;

    /// <summary>
    /// Builds a path toward an end shifted by p_settleOffset: the scattered end uses p_scatterScale
    /// and the pushed end p_pushedScatterScale, both grid aligned. With end (10,0,10), offset
    /// (1,0,0) and scales 2 and 4, the targets are (12,0,10) and (14,0,10). If the straight line
    /// from start to the unshifted end is clear, it returns just the start, scattered and pushed
    /// nodes; otherwise it routes to the unshifted end and appends the scattered and pushed nodes
    /// when found.
    /// </summary>
    public static List<NavNode> GetPreSmoothPath(Vector3 p_start, Vector3 p_settleOffset, Vector3 p_baseEnd, float p_scatterScale, float p_pushedScatterScale)
    {
        List<NavNode> steps;
        Vector3 baseEnd = GridAlign(p_baseEnd);
        Vector3 scatteredEnd = GridAlign(p_baseEnd + (p_settleOffset * p_scatterScale));
        Vector3 pushedEnd = GridAlign(p_baseEnd + (p_settleOffset * p_pushedScatterScale));

        Vector3 shortestEnd = baseEnd;
        // Tested against baseEnd before the next call overwrites shortestEnd.
        bool scatterClear = LineClear(p_start, shortestEnd, .5f);
        // shortestEnd receives the last cell with a node on the walk from the scattered to the
        // pushed end, so the final step stops before any gap.
        LineClear(scatteredEnd, pushedEnd, .5f, ref shortestEnd);
        if (scatterClear)
        {
            steps = new List<NavNode>();
            steps.Add(ClosestNode(GridAlign(p_start), true));
            steps.Add(ClosestNode(scatteredEnd, true));
            steps.Add(ClosestNode(shortestEnd, true));
            return steps;
        }
        steps = GetShortestPath(p_start, baseEnd);
        NavNode scatteredNode = ClosestNode(scatteredEnd, true);
        if (scatteredNode != null)
        {
            steps.Add(scatteredNode);
        }
        NavNode pushedNode = ClosestNode(shortestEnd, true);
        if (pushedNode != null)
        {
            steps.Add(pushedNode);
        }
        return steps;
    }

    /// <summary>
    /// Same as GetPreSmoothPath, except the routed path is trimmed near both ends before the pushed
    /// node is appended.
    /// </summary>
    public static List<NavNode> GetSmoothPath(Vector3 p_start, Vector3 p_settleOffset, Vector3 p_baseEnd, float p_scatterScale, float p_pushedScatterScale)
    {
        List<NavNode> steps;
        Vector3 baseEnd = GridAlign(p_baseEnd);
        Vector3 scatteredEnd = GridAlign(p_baseEnd + (p_settleOffset * p_scatterScale));
        Vector3 pushedEnd = GridAlign(p_baseEnd + (p_settleOffset * p_pushedScatterScale));

        Vector3 shortestEnd = baseEnd;
        bool scatterClear = LineClear(p_start, shortestEnd, .5f);
        LineClear(scatteredEnd, pushedEnd, .5f, ref shortestEnd);
        if (scatterClear)
        {
            steps = new List<NavNode>();
            steps.Add(ClosestNode(GridAlign(p_start), true));
            steps.Add(ClosestNode(scatteredEnd, true));
            steps.Add(ClosestNode(shortestEnd, true));
            return steps;
        }

        steps = GetShortestPath(p_start, baseEnd);

        NavNode scatteredNode = ClosestNode(scatteredEnd, true);
        if (scatteredNode != null)
        {
            steps.Add(scatteredNode);
        }
        // Drops index 1 when the line from step 0 to step 2 is clear.
        SmoothSteps(ref steps, 0, 2);
        if (steps.Count >= 4)
        {
            // The count is reread after the first trim: with six steps this compares indices 2 and
            // 4 and may drop index 3.
            int pos = steps.Count;
            SmoothSteps(ref steps, pos - 2, pos - 4);
        }
        NavNode pushedNode = ClosestNode(shortestEnd, true);
        if (pushedNode != null)
        {
            steps.Add(pushedNode);
        }
        return steps;
    }

    /// <summary>
    /// Trims only ends that are fill nodes; expects GetShortestPath to return at least one step.
    /// </summary>
    public static List<NavNode> GetSmoothPath(Vector3 p_start, Vector3 p_end)
    {
        List<NavNode> steps = GetShortestPath(p_start, p_end);

        if(steps[0].m_fill)
        {
            SmoothStepsStart(ref steps);
        }
        if (steps[steps.Count-1].m_fill)
        {
            SmoothStepsEnd(ref steps);
        }

        return steps;
    }

    public static void ClearCalculatedPaths()
    {
        foreach (NavNode node in NavNode.AllNodes)
        {
            node.ClearPathLinks();
        }
    }
    public static void ClearFillNodes()
    {
    }
    public static void CleanReferences()
    {
    }
    public static void FillNodes()
    {
    }
    public static void CalculatePaths()
    {
    }
    public static NavNode GetNodeAtPoint(Vector3 p_point, bool p_includeFill)
    {
        return GetNodeAtPoint(p_point, p_includeFill, false);
    }
    /// <summary>
    /// A regular node at the cell wins; fill nodes are consulted only when none exists and
    /// p_includeFill is set.
    /// </summary>
    public static NavNode GetNodeAtPoint(int p_x, int p_y, bool p_includeFill, bool p_includeNotPathable)
    {
        NavNode node = NavNode.GetNodeAtPoint(p_x, p_y, p_includeNotPathable);
        if (node == null)
        {
            if (p_includeFill)
            {
                return NavFillNode.GetNodeAtPoint(p_x, p_y, p_includeNotPathable);
            }
            return null;
        }
        return node;
    }
    public static bool HasNodeAtPoint(int p_x, int p_y, bool p_includeFill, bool p_includeNotPathable)
    {
        bool hasNode = NavNode.HasNodeAtPoint(p_x, p_y, p_includeNotPathable);
        if (!hasNode)
        {
            if (p_includeFill)
            {
                return NavFillNode.HasNodeAtPoint(p_x, p_y, p_includeNotPathable);
            }
            return false;
        }
        return hasNode;
    }
    public static NavNode GetNodeAtPoint(Vector3 p_point, bool p_includeFill, bool p_includeNotPathable)
    {
        // The casts truncate toward zero, so 2.9 maps to cell 2 and -0.5 to cell 0, unlike the
        // rounding in LineClear; y is ignored.
        return GetNodeAtPoint((int)p_point.x, (int)p_point.z, p_includeFill, p_includeNotPathable);
    }
    public static NavNode ClosestNode(Vector3 p_point, bool p_includeFill)
    {
        return ClosestNode(p_point, p_includeFill, false);
    }
    /// <summary>
    /// An exact cell match wins; otherwise the nearer of the closest regular and closest fill node
    /// by squared distance, with ties going to the fill node.
    /// </summary>
    public static NavNode ClosestNode(Vector3 p_point, bool p_includeFill, bool p_includeNotPathable)
    {
        NavNode node = GetNodeAtPoint(p_point, p_includeFill, p_includeNotPathable);
        if (node != null)
        {
            return node;
        }

        node = NavNode.ClosestNode(p_point,p_includeNotPathable);
        if (!p_includeFill)
        {
            return node;
        }
        NavNode fillNode = NavFillNode.ClosestNode(p_point, p_includeNotPathable);
        if(node == null)
        {
            return fillNode;
        }
        if(fillNode == null)
        {
            return node;
        }
        if (node.SqrDistance(p_point) < fillNode.SqrDistance(p_point))
        {
            return node;
        }
        return fillNode;
    }

    /// <summary>
    /// Finds the node at or nearest each snapped end. Fill nodes are expanded to their groups'
    /// regular nodes, and every start and end candidate pair is costed as start-to-candidate plus
    /// middle route plus candidate-to-end in scaled integer units. The middle costs nothing for the
    /// same node, a straight distance for nodes sharing a group, and NavNode.GetPath's distance
    /// otherwise.
    /// </summary>
    public static List<NavNode> GetShortestPath(Vector3 p_start, Vector3 p_end)
    {
        Vector3 startSnap = GridAlign(p_start);
        Vector3 endSnap = GridAlign(p_end);
        NavNode first = GetNodeAtPoint(startSnap, true);
        NavNode last = GetNodeAtPoint(endSnap, true);
        if (first == null)
        {
            first = ClosestNode(startSnap, true);
        }
        if (last == null)
        {
            last = ClosestNode(endSnap, true);
        }
        List<NavGroup> fGroups = first.GetGroups();
        List<NavGroup> eGroups = last.GetGroups();
        // return same group nodes
        if (fGroups.HasShared(eGroups))
        {
            return new List<NavNode>(new NavNode[]{ first, last });
        }
        
        List<NavNode> startNodes = new List<NavNode>();
        List<NavNode> endNodes = new List<NavNode>();
        // A fill node is not used as a graph endpoint; its groups' regular nodes are tried as
        // candidate starts instead.
        if (!first.m_fill)
        {
            startNodes.Add(first);
        }
        else
        {
            startNodes.AddRange(NavGroup.GetNodes(fGroups));
        }
        if (!last.m_fill)
        {
            endNodes.Add(last);
        }
        else
        {
            endNodes.AddRange(NavGroup.GetNodes(eGroups));
        }

        List<NavNode> best = new List<NavNode>();
        int bestDistance = int.MaxValue;
        foreach(NavNode startNode in startNodes)
        {
            List<NavNode> currentPath = null;
            // A fill node 1.5 units from candidate A adds 1500 here.
            int startDistance = (int)(first.Distance(startNode) * s_distanceStoreScale);
            List<NavGroup> groups = startNode.GetGroups();
            foreach(NavNode endNode in endNodes)
            {
                int middleDistance = 0;
                int endDistance = (int)(last.Distance(endNode) * s_distanceStoreScale);
                currentPath = null;
                // dont need stepping if theyre sharing the same start/end
                if (startNode == endNode)
                {
                    currentPath = new List<NavNode>();
                    currentPath.Add(startNode);
                    middleDistance = startDistance + endDistance;
                }
                // same group, not same node
                else if (endNode.GetGroups().HasShared(groups))
                {
                    currentPath = new List<NavNode>();
                    currentPath.Add(startNode);
                    currentPath.Add(endNode);
                    int dist = (int)(startNode.Distance(endNode) * s_distanceStoreScale);
                    middleDistance = startDistance + dist + endDistance;
                }
                // different groups
                else
                {
                    int mDist = 0;
                    currentPath = startNode.GetPath(endNode, ref mDist);
                    middleDistance = startDistance + mDist + endDistance;
                }

                // Only a strictly lower total replaces the best, so on ties the earliest candidate
                // pair is kept.
                if (middleDistance >= bestDistance)
                {
                    continue;
                }
                bestDistance = middleDistance;
                best = currentPath;
            }
        }
        // The real start and end are added when the chosen route does not already begin and end
        // with them, as when fill nodes were bridged.
        if(best[0] != first)
        {
            best.Insert(0, first);
        }
        if(best[best.Count-1] != last)
        {
            best.Add(last);
        }
        return best;
    }
    /// <summary>
    /// Null or empty step sizes count as blocked; otherwise every size must pass. SmoothSteps
    /// passes Grid*10 before Grid, so the coarse walk can reject first.
    /// </summary>
    public static bool LineClear(Vector3 startPos, Vector3 endPos, List<float> stepSizes)
    {
        if (stepSizes == null ||
            stepSizes.Count == 0)
        {
            return false;
        }

        foreach (float stepSize in stepSizes)
        {
            if (!LineClear(startPos, endPos, stepSize))
            {
                return false;
            }
        }
        return true;
    }
    public static bool LineClear(Vector3 p_start, Vector3 p_end, float p_stepSize)
    {
        Vector3 throwAway = Vector3.zero;
        return LineClear(p_start, p_end, p_stepSize, ref throwAway);
    }
    /// <summary>
    /// Samples points every p_stepSize from p_start, rounds each to an integer x/z cell, and fails
    /// at the first new cell with no node. Sampling stops once the remaining distance is at most
    /// one step, so the end cell is not tested: from (0,0,0) to (3,0,0) with step 1, cells x=1 and
    /// x=2 are checked and p_lastSafe ends at (2,0,0).
    /// </summary>
    public static bool LineClear(Vector3 p_start, Vector3 p_end, float p_stepSize, ref Vector3 p_lastSafe)
    {
        Vector3 dir = p_end - p_start;
        Vector3 norm = dir.normalized;
        float distance = dir.magnitude;
        // Points closer than one step are always clear, and the end is the last safe point.
        if (distance <= p_stepSize)
        {
            p_lastSafe = p_end;
            return true;
        }

        int stepIndex = 1;
        p_lastSafe = p_start;
        if (distance <= 0)
        {
            return false;
        }

        int lastX = Mathf.RoundToInt(p_start.x);
        int lastZ = Mathf.RoundToInt(p_start.z);
        while (distance > p_stepSize)
        {

            float subStepSize = Mathf.Min(distance, p_stepSize);
            Vector3 step = p_start + (norm * (subStepSize * stepIndex));
            int x = Mathf.RoundToInt(step.x);
            int z = Mathf.RoundToInt(step.z);
            // A cell is checked only when the rounded sample moves into a new one; any node there,
            // fill or not-pathable included, counts as clear.
            if (x != lastX || z != lastZ)
            {
                if (!HasNodeAtPoint(x, z, true, true))
                {
                    distance = 0;
                    return false;
                }
                lastX = x;
                lastZ = z;
                // Only x and z change, so p_lastSafe keeps the start's y.
                p_lastSafe.x = x;
                p_lastSafe.z = z;
            }
            distance -= subStepSize;
            stepIndex++;
        }
        return true;
    }

    // checks clear steps of next step, tries until line clear won't work
    public static void SmoothSteps(ref List<NavNode> p_steps)
    {
        // Two or fewer steps have no middle step to remove.
        if (p_steps.Count <= 2)
        {
            return;
        }
        Vector3 current = p_steps[0].Position;
        Vector3 next = p_steps[1].Position;
        for(int i = 1; i < p_steps.Count-1; i++)
        {
            Vector3 nextNext = p_steps[i+1].Position;
            if (LineClear(current, nextNext, .1f))
            {
                // After a removal the scan restarts from the beginning; recursion ends once no
                // middle step can be skipped, and the first and last steps are never removed.
                p_steps.RemoveAt(i);
                NavManager.SmoothSteps(ref p_steps);
                return;
            }
            current = next;
            next = nextNext;
        }
    }

    /// <summary>
    /// Removes every step strictly between the two indices, given in either order, when the line
    /// between them passes both grid checks; indices 0 and 2 give size 1 and remove index 1.
    /// Out-of-range indices or nothing between them leave the list unchanged.
    /// </summary>
    public static void SmoothSteps(ref List<NavNode> p_steps, int p_fromIndex, int p_toIndex)
    {
        int start = p_fromIndex;
        int end = p_toIndex;
        if (p_fromIndex > p_toIndex)
        {
            start = p_toIndex;
            end = p_fromIndex;
        }

        int size = end - start - 1;
        if (size <= 0 ||
            size > p_steps.Count - 2)
        {
            return;
        }
        if (start < 0 || start >= p_steps.Count)
        {
            return;
        }
        if (end < 0 || end >= p_steps.Count)
        {
            return;
        }
        NavNode startNode = p_steps[start];
        NavNode endNode = p_steps[end];
        Vector3 startPos = startNode.Position;
        Vector3 endPos = endNode.Position;
        List<float> checks = new List<float>();
        checks.Add(Grid * 10);
        checks.Add(Grid);
        if (LineClear(startPos, endPos, checks))
        {
            p_steps.RemoveRange(start + 1, size);
            return;
        }
    }
    public static void SmoothStepsStart(ref List<NavNode> p_steps)
    {
        SmoothSteps(ref p_steps, 0, 2);
    }
    public static void SmoothStepsEnd(ref List<NavNode> p_steps)
    {
        // With five steps this compares indices 1 and 3 and may drop index 2; the last two steps
        // are kept.
        int count = p_steps.Count;
        SmoothSteps(ref p_steps, count - 2, count - 4);
    }
    /// <summary>
    /// The newest enabled instance replaces any other. The old one is destroyed first because
    /// DestroyImmediate runs its OnDestroy at once, which nulls s_instance before it is reassigned
    /// here.
    /// </summary>
    private void OnEnable()
    {
        if (s_instance != null && s_instance != this)
        {
            DestroyImmediate(s_instance);
        }
        s_instance = this;
        NavElement.SetManager(this);
    }
    /// <summary>
    /// Destroys every element, then the manager, then resets the static node, fill node and group
    /// lists and caches. Elements destroyed in the loop compare equal to null afterwards, so
    /// ClearGroups skips them instead of destroying them again.
    /// </summary>
    public static void Clear()
    {
        if (NavElement.AllElements == null)
        {
            return;
        }
        foreach (NavElement element in NavElement.AllElements)
        {
            if (element == null)
            {
                continue;
            }
            DestroyImmediate(element);
        }
        NavElement.Clear();
        if (s_instance != null)
        {
            DestroyImmediate(s_instance);
        }
        NavFillNode.ClearFillNodes();
        NavNode.ClearNodes();
        NavGroup.ClearGroups();
        NavNode.ClearCachedNodes();
        NavFillNode.ClearCachedNodes();
    }
    private void OnDestroy()
    {
        s_instance = null;
    }
}
