using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level state result.
/// 
/// This class is meant to be used to describe the resulting
/// state of a level at the point in which the manager that
/// controls the state has "decided" that the level needs to
/// be terminated.
/// </summary>
public class LevelStateResult
{
    // the name of this instance of the level state result
    public readonly string m_name;

    private string _description;

    // the internal list of all the things that can
    // happen as results of a level state.
    private static List<LevelStateResult> s_allResults;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelStateResult"/> class.
    /// </summary>
    /// <param name="name">The name of this level state result</param>
    /// <param name="description">The description of this level state result</param>
    public LevelStateResult(string name, string description)
    {
        // The constructor does not register the result. Only Create adds it to s_allResults, so
        // Get cannot find BaseSuccess, BaseFailure or directly built results.
        m_name = name;
        _description = description;
    }

    /// <summary>
    /// Special level state result that can be used
    /// to notify interested parties that this state was a success
    /// in such a way that sibiling objects of the invoking object
    /// will be notified as well.
    /// </summary>
    public static LevelStateResult BaseSuccess = new LevelStateResult("Base Success",
                                                                      "Success on a base level");

    /// <summary>
    /// Special level state result that can be used
    /// to notify interested parties that this state was a 
    /// failure in such a way that sibiling objects of the
    /// invoking object will be notified as well.
    /// </summary>
    public static LevelStateResult BaseFailure = new LevelStateResult("Base Failure",
                                                                      "Failure on a base level");

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    public string Description
    {
        get { return _description; }
    }
    
    /// <summary>
    /// Creates the level state result and caches it internally
    /// </summary>
    /// <param name="name">The name of the result to create</param>
    /// <param name="description">The description of the result to create</param>
    /// <returns>The LevelResult that was created.</returns>
    public static LevelStateResult Create(string name, string description)
    {
        LevelStateResult newResult = new LevelStateResult(name, description);
        
        if (s_allResults == null)
        {
            s_allResults = new List<LevelStateResult>();
        }
        
        // Names are not checked for duplicates. Get returns the earliest created result with a
        // given name.
        s_allResults.Add(newResult);
        
        return newResult;
    }

    /// <summary>
    /// Gets the level state result by the name of the result
    /// </summary>
    /// <param name="pName">The name of the state, for comparison</param>
    /// <returns>The level state result that matches the name provided
    /// otherwise null</returns>
    public static LevelStateResult Get(string pName)
    {
        // The list stays null until the first Create.
        if (s_allResults == null || s_allResults.Count == 0)
        {
            return null;
        }
        
        for (int index = 0; index < s_allResults.Count; index++)
        {
            if (s_allResults[index].m_name == pName)
            {
                return s_allResults[index];
            }
        }
        
        return null;
    }
}
