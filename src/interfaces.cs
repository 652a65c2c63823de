/*
 * Declares small interfaces for a global debug-draw flag, destroyable objects, entity registries,
 * level success and failure state, path nodes, positioned objects and access to a UnityCache.
 */
using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////

public interface IApplicationGlobals
{
    bool DebugDraw
    {
        get;
    }
}

//////////////////////////////////////////////////////////////////////

public interface IDestroy
{
    bool IsDestroyed { get; }

    void Destroy();
}

//////////////////////////////////////////////////////////////////////

public interface IEntityManager
{
    List<Entity> Entities { get; }

    void Add(Entity inEnt);

    /// <summary>
    /// Add has overloads for a single entity, an array and a list, so callers can register entities
    /// in whichever form they hold them.
    /// </summary>
    void Add(Entity[] inEnts);

    void Add(List<Entity> inEnts);

    void InitializeEntities();
}

//////////////////////////////////////////////////////////////////////

public interface ILevelStateManager
{
    bool HasSucceeded { get; }

    bool HasFailed { get; }

    bool IsEvaluating { get; }

    LevelStateResult Result { get; }

    void TriggerSuccess(LevelStateResult result);

    void TriggerFailure(LevelStateResult result);

    void Start();
}

//////////////////////////////////////////////////////////////////////

public interface IPathNode<T>
{
    /// <summary>
    /// T is the type held in Connections, so a node type can list neighbours of its own type.
    /// </summary>
    List<T> Connections { get; }

    Vector3 Position { get; }

    bool Invalid { get; }
}

//////////////////////////////////////////////////////////////////////

public interface IPosition
{
    Vector3 Position { get; }        
}

//////////////////////////////////////////////////////////////////////

public interface IUnityCache
{
    UnityCache UnityCache { get; }
}
