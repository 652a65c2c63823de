using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Attach a component of this class to any script that
/// should specialize in functionality for one of two
/// game modes:
/// 
/// A) strategy mode
/// B) casual mode
/// 
/// This class should let you specify which mode the 
/// scripts onto which you attach a component of this 
/// class will or won't use.
/// </summary>
[AddComponentMenu("Brainsss/Game Mode Disable")]
public class BrainsssCasualMode : MonoBehaviour
{
    public bool m_recursive = false;
    public bool m_casualDisable = false;
    public bool m_casualDestroy = false;
    public float m_casualDelay = 0.0f;
    
    public bool m_strategyDisable = false;
    public bool m_strategyDestroy = false;
    public float m_strategyDelay = 0.0f;

    /// <summary>
    /// Never read.
    /// </summary>
    private bool m_isCasual  = false;

	// Use this for initialization
    void Awake()
    {
        //Check if we are in casual mode
        bool isCasual = BrainsssGlobals.CasualMode;

        //We are in casual mode...
        if (isCasual)
        {
            StartCoroutine(DoIt(m_casualDisable, m_casualDestroy, m_casualDelay, m_recursive, this));
        }
        else
        {
            StartCoroutine(DoIt(m_strategyDisable, m_strategyDestroy, m_strategyDelay, m_recursive, this));
        }
    }

    /// <summary>
    /// Destroy takes priority over disable. The delay is waited even when both flags are off, and
    /// p_mono may have been destroyed by then, hence the null check.
    /// </summary>
    static IEnumerator DoIt(bool p_disable, bool p_destroy, float p_delay, bool p_recursive, BrainsssCasualMode p_mono)
    {
        yield return new WaitForSeconds(p_delay);

        if (p_mono != null)
        {
            GameObject go = p_mono.gameObject;

            if (go != null)
            {
                if (p_destroy)
                {
                    DestroyImmediate(go);
                }
                else if (p_disable)
                {
                    if (p_recursive)
                        go.SetActiveRecursively(false);
                    else
                        go.active = false;

                    p_mono.enabled = false;
                }
            }
        }
    }
}
