using UnityEngine;

/// <summary>
/// 
/// The level state manager should act as the main governing controller for a level's
/// state.  In a base level, all other objects that wish to create a level state
/// should derive from this object.  The level state manager will contain the high-level
/// logic that can kill a level, the base level logic consists of the following:
/// 1) TriggerSuccess
/// 2) TriggerFailure
///
/// In both of these cases the state passed in has already been computed, it is the job
/// of this class to disable any other state-aware object.  This can be done by
/// overriding the method itself. TriggerSuccess and TriggerFailure should only be called
/// if the level state manager has not already called one or the other.
/// 
/// </summary>
public abstract class LevelStateManager : MonoBehaviour, ILevelStateManager
{

    // The state (or lack of) that the level state manager is in
    // 0, resting state, 1, success, -1 failure
    int successState; 
    
    // The result of the state manager
    private LevelStateResult _result;
    /// <summary>
    /// Gets the result of level state manager
    /// </summary>
    public LevelStateResult Result
    {
        // Null until TriggerSuccess or TriggerFailure stores a result.
        get { return _result; }
    }
    
    /// <summary>
    /// Gets a value indicating whether this instance has succeeded on the level or not
    /// </summary>
    public bool HasSucceeded
    {
        get { return successState == 1; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has failed or not
    /// </summary>
    public bool HasFailed
    {
        get { return successState == -1; }
    }

    /// <summary>
    /// True from creation, since the field defaults to 0, until either trigger runs. Neither
    /// trigger checks the current state, so a later call overwrites both the state and the result.
    /// </summary>
    public bool IsEvaluating
    {
        get { return successState == 0; }
    }

    /// <summary>
    /// Start ourself up
    /// </summary>
    public abstract void Start();
    
    /// <summary>
    /// Triggers the success state
    /// </summary>
    /// <param name="result"></param>
    public virtual void TriggerSuccess(LevelStateResult result)
    {
        // we were successful, so lets store the result
        // before calling it a day.
        successState = 1;

        // Stored before disabling. Once disabled, Unity stops calling Update on this component
        // until it is re-enabled.
        _result = result;

        // until the LevelState is set to completed, we ourself
        // will be "disabled".
        enabled = false;

        return;
    }

    /// <summary>
    /// Triggers the failure state
    /// </summary>
    /// <param name="result"></param>
    public virtual void TriggerFailure(LevelStateResult result)
    {
        // we were unsuccessful so lets store the result
        // before calling it a day
        successState = -1;

        _result = result;

        // until the LevelState is set to completed, we ourself
        // will be "disabled".
        enabled = false;
    }
}
