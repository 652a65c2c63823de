/*
 * At start, builds an EntityGroup from the Entity components under charGroupParent and a PathGroup
 * from the transforms under firstGroupPathParent. It then advances the path group each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GroupTest : MonoBehaviour
{
    private EntityGroup entityGroup;
    private PathGroup firstGroupPath;

    public bool RenderDebug;

    public GameObject charGroupParent;
    public GameObject firstGroupPathParent;
    public GameObject secondGroupPathParent;

    void UseGroupPath(List<Entity> inEnts, PathGroup inGroupPath)
    {
        
    }

    // Use this for initialization
    void Start()
    {
        List<Entity> ents = new List<Entity>();

        if (charGroupParent != null)
        {
            // GetComponentsInChildren also includes an Entity on the parent object itself.
            ents = new List<Entity>(charGroupParent.GetComponentsInChildren<Entity>());
        }
        GlobalDebug.Log("Entities = " + ents.Count);
        entityGroup = new EntityGroup(ents);

        // Starts as an empty array so a missing parent gives an empty list, not null.
        Transform[] firstTransforms = new Transform[] { };

        if (firstGroupPathParent != null)
        {
            firstTransforms = firstGroupPathParent.GetComponentsInChildren<Transform>();
        }

        // Cull the first one out of the list.  It is the parent.
        firstGroupPath = new PathGroup(ArrayFunc.GetRange<Transform>(firstTransforms, 1, firstTransforms.Length - 1));

        Transform[] secondTransforms = new Transform[] { };

        if (secondGroupPathParent != null)
        {
            secondTransforms = secondGroupPathParent.GetComponentsInChildren<Transform>();
        }

        UseGroupPath(entityGroup.Entities, firstGroupPath);
    }

    // Update is called once per frame
    void Update()
    {
        // Relies on Start having built firstGroupPath, because Unity runs Start before the first
        // Update.
        firstGroupPath.Update();
    }
}
