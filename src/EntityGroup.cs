/*
 * Keeps a list of entities as a group, adding each member only once and skipping nulls, and passes
 * selection changes on to every member. Membership queries go to ArrayFunc helpers, and the
 * virtual add, remove, Update and Draw methods let subclasses hook into changes and per-frame
 * work.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityGroup
{
    private List<Entity> entities;
    public List<Entity> Entities { get { return entities; } }

    private Color[] colors;

    public bool Empty
    {
        get
        {
            return entities == null || entities.Count == 0;
        }
    }

    public EntityGroup()
    {
        this.entities = new List<Entity>();
    }

    /// <summary>
    /// Stores the given list itself rather than a copy, so changes through either reference are
    /// seen by both; a null list makes Empty report true.
    /// </summary>
    public EntityGroup(List<Entity> inEnts)
    {
        this.entities = inEnts;
    }

    public bool Has(Entity inEnt)
    {
        return ArrayFunc.Contains(entities, inEnt);
    }

    public bool Has(List<Entity> inEnts)
    {
        return ArrayFunc.HasShared(entities, inEnts);
    }

    public bool HasAllEntities(List<Entity> inEnts)
    {
        return ArrayFunc.IsSubset(entities, inEnts);
    }

    public virtual void AddEntities(List<Entity> inEnts)
    {
        foreach (Entity i in inEnts)
        {
            AddEntity(i);
        }
    }
    public virtual void AddEntities(Entity[] inEnts)
    {
        foreach (Entity i in inEnts)
        {
            AddEntity(i);
        }
    }

    /// <summary>
    /// Duplicates and null are ignored, so a list built only through this method never holds
    /// repeats.
    /// </summary>
    public virtual void AddEntity(Entity inEnt)
    {
        if (entities.Contains(inEnt))
        {
            return;
        }

        if (inEnt == null)
        {
            return;
        }

        entities.Add(inEnt);
    }

    public void SetSelection(bool inVal)
    {
        for (int count = 0; count < entities.Count; count += 1)
        {
            entities[count].SetSelection(inVal);
        }
    }

    public virtual void RemoveEntities(List<Entity> inEnts)
    {
        foreach (Entity i in inEnts)
        {
            RemoveEntity(i);
        }
    }

    /// <summary>
    /// Removing an entity that is not in the group leaves the list unchanged.
    /// </summary>
    public virtual void RemoveEntity(Entity inEnt)
    {
        entities.Remove(inEnt);
    }

    public virtual void Update()
    {

    }

    public virtual void Draw()
    {

    }
}
