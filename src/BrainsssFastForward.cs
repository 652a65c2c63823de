/*
 * Static state that decides when the fast forward button appears during a level, and switches
 * Time.timeScale between a normal value and a sped-up value. UpdateFastForward keeps its state
 * across calls: it latches s_showFastForward once a condition is met, then calls ShowFastForward
 * to reveal the on button. Toggle flips s_fastForwarding, swaps the two buttons and applies the
 * matching time scale. Both speeds grow with the gameSpeed stat. The button objects are assigned
 * through the two properties. Reset clears every latch and cached reference, hides both buttons
 * and restores a time scale of 1.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BrainsssFastForward
{
    /// <summary>
    /// Found with FindObjectOfType on the first UpdateFastForward call that gets past the level
    /// checks, then cached until Reset.
    /// </summary>
    private static BrainsssLevelStateManager s_levelStateManager = null;
    
    /// <summary>
    /// A latch: once true, it stays true until Reset, so the button is not hidden again when a
    /// condition stops holding.
    /// </summary>
    private static bool s_showFastForward = false;
    /// <summary>
    /// The highest count of living must-kill entities seen so far; -1 means none has been counted
    /// yet.
    /// </summary>
    private static int s_maxMustKill = -1;
    
    private static LinkEnable s_fastForwardOnButton;
    private static LinkEnable s_fastForwardOffButton;
    
    /// <summary>
    /// Base time scales, which GetOnValue and GetOffValue multiply by 1 + 0.4 × gameSpeed.
    /// </summary>
    private static float s_onValue = 2.0f;
    private static float s_offValue = 1.0f;
    
    /// <summary>
    /// For example, a gameSpeed of 1 gives 2.0 × 1.4 = 2.8, and the off value becomes 1.4, so
    /// normal play is sped up by the stat as well.
    /// </summary>
    private static float GetOnValue()
    {
    	return s_onValue*(1+BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.gameSpeed, 0)*0.4f);
    }
    
    private static float GetOffValue()
    {
    	return s_offValue*(1+BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.gameSpeed, 0)*0.4f);
    }
    
    public static LinkEnable FastForwardOnButton
    {
    	get { return s_fastForwardOnButton; }
    	set { s_fastForwardOnButton = value; }
    }
    
    public static LinkEnable FastForwardOffButton
    {
    	get { return s_fastForwardOffButton; }
    	set { s_fastForwardOffButton = value; }
    }
    
    /// <summary>
    /// True while the sped-up time scale is selected; only Toggle and Reset change it.
    /// </summary>
    private static bool s_fastForwarding = false;
    
    /// <summary>
    /// Null entries and entities flagged Killed are not counted, and an empty list gives 0.
    /// </summary>
    public static int LeftAlive(List<Entity> in_entities)
    {
        int retVal = 0;
        for (int i = 0; i < in_entities.Count; ++i)
        {
            if (in_entities[i] == null) continue;
            if (in_entities[i].Killed) continue;
            
            ++retVal;
        }
        
        return retVal;
    }
    
    public static void UpdateFastForward(LevelDef p_curLevel)
    {
    	if (BrainsssGlobals.CurrentLevel == null)
    	{
    		return;
    	}
    	
    	// Three or more stars on the current level set the latch straight away.
    	if (BrainsssUserStats.GetLevelStarsCollected(BrainsssGlobals.CurrentLevel.UID, 0)>=3)
    	{
    		s_showFastForward = true;
    	}
    	
    	// Without the latch, only time-trial levels go on to the checks below.
    	if (!s_showFastForward&&p_curLevel.Type!=LevelType.TimeTrial)
    	{
    		return;
    	}
        
        if (s_levelStateManager == null)
        {
            s_levelStateManager = (BrainsssLevelStateManager)Object.FindObjectOfType(typeof (BrainsssLevelStateManager));
            if (s_levelStateManager == null) return;
        }
        
        int alive = 0;
        if (s_levelStateManager.m_successMustKillEntities != null)
        {
        	alive = LeftAlive(s_levelStateManager.m_successMustKillEntities);
	        // The peak is updated before the checks, so a drop to one survivor can be told apart
	        // from a level that only ever had one.
	        s_maxMustKill = Mathf.Max(s_maxMustKill, alive);
        }
        
        // Any one of three conditions sets the latch: FastForwardTime is reached; the must-kill
        // count fell to 1 from a higher peak (for example, a peak of 4 and now 1); or exactly one
        // Human entity remains.
        if (BrainsssLevel.GameTime >= p_curLevel.FastForwardTime)
        {
            s_showFastForward = true;
        }
        else if (alive == 1 && s_maxMustKill > 1)
        {
            s_showFastForward = true;
        }
        else if (BrainsssLevel.EntityManger.GetEntitySet(typeof(Human)).Count == 1)
        {
            s_showFastForward = true;
        }
        
        if (s_showFastForward)
        {
            ShowFastForward();
        }
    }
    
    public static void Reset()
    {
        s_fastForwarding = false;
        s_levelStateManager = null;
        s_showFastForward = false;
        s_maxMustKill = -1;
        
        // Neither button stays live after the level, so fast forward can't be turned on between levels.
        if (s_fastForwardOnButton != null)
        {
            s_fastForwardOnButton.gameObject.active = false;
        }
        if (s_fastForwardOffButton != null)
        {
            s_fastForwardOffButton.gameObject.active = false;
        }
        
        // This restores the plain base value 1.0, not the gameSpeed-adjusted off value.
        Time.timeScale = s_offValue;
    }
    
    public static void ShowFastForward()
    {
        if (s_fastForwardOnButton == null ||
            s_fastForwardOffButton == null)
        {
            return;
        }

        // When the off button is shown alone, fast forward is running, so the on button is not put
        // back.
        if (s_fastForwardOffButton.gameObject.active &&
            !s_fastForwardOnButton.gameObject.active)
        {
            return;
        }
        
        // The on button is revealed only when both buttons are hidden.
        if (s_fastForwardOnButton.gameObject.active)
        {
            return;
        }

        s_fastForwardOnButton.gameObject.active = true;
        s_fastForwardOffButton.gameObject.active = false;
    }
    
    /// <summary>
    /// Shows exactly one of the two buttons: true shows the on button and hides the off button. A
    /// missing button is skipped.
    /// </summary>
    private static void ToggleButtons(bool p_value)
    {
        if (s_fastForwardOnButton != null)
        {
            s_fastForwardOnButton.gameObject.active = p_value;
        }
        
        if (s_fastForwardOffButton != null)
        {
            s_fastForwardOffButton.gameObject.active = !p_value;
        }
    }
    
    /// <summary>
    /// Reapplies the time scale for the current state, which also picks up a changed gameSpeed
    /// stat.
    /// </summary>
    public static void ApplySpeedAdjustment()
    {
    	if (!s_fastForwarding)
    	{
    		Time.timeScale = GetOffValue();
    	}
    	else
    	{
        	Time.timeScale = GetOnValue();
    	}
    }
    
    /// <summary>
    /// Sets the scale to 1 whatever the state and gameSpeed. It leaves s_fastForwarding as it is,
    /// so ApplySpeedAdjustment can restore the chosen speed later.
    /// </summary>
    public static void ClearSpeedAdjustment()
    {
    	Time.timeScale = 1.0f;
    }
    
    public static void Toggle()
    {
        if (s_fastForwarding)
        {
            // When turning off, the on button comes back only if the latch is set; otherwise the
            // buttons are left as they are.
            if (s_showFastForward)
            {
                ToggleButtons(true);
            }
            s_fastForwarding = false;
        }
        else
        {
            // Turning on hides the on button and shows the off button.
            ToggleButtons(false);
            s_fastForwarding = true;
        }
        
        ApplySpeedAdjustment();
    }
}
