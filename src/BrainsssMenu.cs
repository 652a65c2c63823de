/*
 * Turns a GUI hit area into a button that runs an optional callback, fires a menu option,
 * deactivates listed objects and opens a URL, in that order. Each Update reads the required
 * GUIHitCheck. In tap mode it fires on a hit whose movement is under the limit; in hold mode it
 * fires once the press has lasted m_holdTriggerTime seconds of real time. An exclusive menu
 * disables every other enabled GUIHitCheck while it is enabled and turns them back on when it is
 * disabled.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[RequireComponent(typeof(GUIHitCheck))]
[AddComponentMenu("Brainsss/Menu")]
public class BrainsssMenu : MonoBehaviour
{
    void Awake()
    {
        m_GUIHitCheck = GetComponent<GUIHitCheck>();
    }

    public BrainsssMenuItem m_menuOption;
    public string parameters;
    public bool m_exclusive;

    /// <summary>
    /// Zero or less accepts a hit however far the pointer moved.
    /// </summary>
    public float m_maxMovement;

    public static int globalDown;
    public List<GameObject> m_disableObjects;
    public string m_audioClipPicker;

    public bool m_doubleTapTrigger;

    /// <summary>
    /// Above zero this switches to hold mode and gives the hold length in seconds.
    /// </summary>
    public float m_holdTriggerTime;
    /// <summary>
    /// While a hold fires, this other menu is disabled so it does not also react to the same press;
    /// it is re-enabled on release.
    /// </summary>
    public BrainsssMenu m_disableHoldMenuItem;
	
	public string m_URL = string.Empty;

    List<GUIHitCheck> m_disabledHitChecks;
    GUIHitCheck m_GUIHitCheck;

    Vector2 downPos;
    bool down = false;
    float m_downTime;
    bool m_ignore = false;

    public Action m_runAction;
    bool m_disabledHoldTrigger;

    void OnEnable()
    {
        if(m_exclusive)
        {
            List<GUIHitCheck> checks = new List<GUIHitCheck>((GUIHitCheck[]) FindObjectsOfType(typeof(GUIHitCheck)));
            m_disabledHitChecks = new List<GUIHitCheck>();
            for(int i = 0; i < checks.Count; i++)
            {
                // Only checks that were enabled are recorded, so OnDisable never turns on one that
                // started off.
                if(!checks[i].enabled) { continue; }
                if(checks[i] == m_GUIHitCheck) { continue; }

                m_disabledHitChecks.Add(checks[i]);
                checks[i].enabled = false;
            }
        }
    }

    void OnDisable()
    {
        if(m_exclusive)
        {
            for(int i = 0; i < m_disabledHitChecks.Count; i++)
            {
                if(m_disabledHitChecks[i] != null)
                {
                    m_disabledHitChecks[i].enabled = true;
                }
            }
        }
    }

    void Go()
    {
        // The action (a dialog closing itself) runs first, so a menu the option opens is not undone by it.
        if(m_runAction != null) { m_runAction(); }

        BrainsssApplication.TriggerMenuOption(this);

        foreach(GameObject each in m_disableObjects)
        {
            if(each == null) { continue; }

            each.SetActiveRecursively(false);
        }

        BrainsssGlobals.OpenURL(m_URL);
    }

    void Update()
    {
        // A menu with no option, action or URL does nothing.
        if(m_menuOption == BrainsssMenuItem.NONE && m_runAction == null && m_URL == string.Empty)
        {
            return;
        }

        if(m_holdTriggerTime <= 0)
        {
            if(m_GUIHitCheck.m_wasHit)
            {
                if(m_maxMovement <= 0 || (m_GUIHitCheck.m_globalMovement < m_maxMovement))
                {
                    Go();
                }
            }
        }
        else
        {
            if(!m_ignore && m_GUIHitCheck.m_wasDown)
            {
                if(m_downTime == 0)
                {
                    // Real time is used, so holds still count while the game's time scale is zero;
                    // with a 1.5 second hold starting at 10.0, the trigger fires on the first
                    // frame at or after 11.5.
                    m_downTime = Time.realtimeSinceStartup;
                }
                else if(Time.realtimeSinceStartup - m_downTime >= m_holdTriggerTime)
                {
                    // m_ignore stops the hold from firing again until the press is released.
                    m_ignore = true;

                    if(m_disableHoldMenuItem != null && m_disableHoldMenuItem.enabled)
                    {
                        m_disableHoldMenuItem.enabled = false;
                        m_disabledHoldTrigger = true;
                    }
                    else
                    {
                        m_disabledHoldTrigger = false;
                    }

                    Go();
                }
            }
            else if(m_downTime != 0 && !m_GUIHitCheck.m_wasDown)
            {
                // On release the state is reset for the next hold, and the other menu is restored
                // only if this press disabled it.
                m_ignore = false;
                if(m_disabledHoldTrigger && m_disableHoldMenuItem != null)
                {
                    m_disableHoldMenuItem.enabled = true;
                }
                m_downTime = 0;
            }
        }
    }
}
