using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helper component whose only job is to carry the member list through Instantiate, so the clone's
/// copy points at the cloned members.
/// </summary>
public class CloneHelper : MonoBehaviour
{
    public List<GameObject> m_setMembers;

    // this function clone a list of gameobjects while preserving the parent transform
    // function is cheezy and expensive.
    public static List<GameObject> CloneAsSet(List<GameObject> p_gos)
    {
        // create a culling parent
        GameObject cullingParent = new GameObject("_cloneHelper_");
        CloneHelper helper = cullingParent.AddComponent<CloneHelper>();
        helper.m_setMembers = p_gos;

        // Kept index-aligned with p_gos, with a null entry for each null member, so the restore
        // loop can use the same index.
        List<Transform> originalParents = new List<Transform>();

        // set the parents of all gos to the new parent
        foreach (GameObject go in p_gos)
        {
            if (go == null)
            {
                originalParents.Add(null);
                continue;
            }

            originalParents.Add(go.transform.parent);
            go.transform.parent = cullingParent.transform;
        }

        // create a clone of the parent gameobject
        GameObject instance = Object.Instantiate(cullingParent) as GameObject;
        CloneHelper cloneHelper = instance.GetComponent<CloneHelper>();

        // reassign the orignal parents of the members
        // both gameobjects in the list and their clones
        for (int i=0; i<cloneHelper.m_setMembers.Count; i++)
        {
            if (cloneHelper.m_setMembers[i] == null)
                continue;

            // Clones are restored to the same parents as their originals, so each copy ends up as
            // a sibling of its source.
            cloneHelper.m_setMembers[i].transform.parent = originalParents[i];
            p_gos[i].transform.parent = originalParents[i];
        }

        // kill our temp parent objects
        Object.DestroyImmediate(cullingParent);
        // Destroyed only after the members have been moved out; otherwise they would be destroyed
        // with their parent.
        Object.DestroyImmediate(instance);

        // return a copy of the list
        return new List<GameObject>(cloneHelper.m_setMembers);
    }
}
