/*
 * Shows and hides the in-level pause menu, filling it from the current level through
 * BrainsssGlobals. EnablePauseMenu pauses or resumes the game and then calls ShowPauseMenu.
 * ShowPauseMenu switches GameState, toggles the menu and pause button, and shows the level's
 * powerup icons. Depending on the star score reached, it then shows either the targets for more
 * stars or the score needed to beat the personal best. The menu lookup and the level's powerup
 * purchase flags are cached statically until Reset.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BrainsssPauseMenu
{        
    /// <summary>
    /// True when the game was already paused before the menu opened, so closing the menu must not
    /// unpause it.
    /// </summary>
    static bool s_alreadyPaused = false;
    static LinkEnable s_pauseMenuGroup = null;

    private static LevelDef CurrentLevel
    {
        get
        {
            return BrainsssGlobals.CurrentLevel;
        }
        
        set
        {
            BrainsssGlobals.CurrentLevel = value;
        }
    }
    
    private static BrainsssLevelStateManager LevelStateManager
    {
        get
        {
            return BrainsssGlobals.LevelStateManager;
        }
        
        set
        {
            BrainsssGlobals.LevelStateManager = value;
        }
    }
    
    private static BrainsssGameState GameState
    {
        get
        {
            return BrainsssGlobals.GameState;
        }
        
        set
        {
            BrainsssGlobals.GameState = value;
        }
    }
    
    private static GameObject GetGameObject(string pName)
    {
        return ObjectRegister.GetObject<GameObject>(pName);
    }
    
    /// <summary>
    /// Purchase flag for each powerup of the current level, by index. It is filled on the first
    /// pause and reused afterwards, so Reset must run before another level's menu is shown, or that
    /// level's icons would read the old flags.
    /// </summary>
    static List<bool> s_levelPowerupStatusCache;
    
    /// <summary>
    /// Clears the cached menu group and powerup flags, so the next ShowPauseMenu looks them up
    /// again.
    /// </summary>
    public static void Reset()
    {
        s_alreadyPaused = false;
        s_pauseMenuGroup = null;
        if (s_levelPowerupStatusCache != null)
        {
            s_levelPowerupStatusCache.Clear();
            s_levelPowerupStatusCache = null;
        }
    }
    
    /// <summary>
    /// Shows the pause button exactly when the menu is hidden.
    /// </summary>
    public static void ShowPauseMenu(bool p_value)
    {
        ShowPauseMenu(p_value, !p_value);
    }
    
    public static void ShowPauseMenu(bool p_value, bool p_pauseButton)
    {
        GameObject v_pauseButton = GetGameObject("GameGUIPauseButton");
        if (s_pauseMenuGroup == null)
        {
            s_pauseMenuGroup = ObjectRegister.GetComponent<LinkEnable>("PauseMenuGUI");
        }
        
        // If either object is missing, nothing changes, not even GameState.
        if (v_pauseButton == null || s_pauseMenuGroup == null)
        {
            return;
        }
        
        if (p_value)
        {
            GameState = BrainsssGameState.PAUSE_MENU;

            v_pauseButton.active = false;
            s_pauseMenuGroup.enabled = true;

            GUIText v_levelNumberText = ObjectRegister.GetComponent<GUIText>("PauseGUI.LevelNumberText");
            v_levelNumberText.text = CurrentLevel.GetLevelNumberString();
            GUIText v_levelDescriptionText = ObjectRegister.GetComponent<GUIText>("PauseGUI.LevelGoalText");
            v_levelDescriptionText.text = CurrentLevel.Description;

            GUITexture v_powerup01 = ObjectRegister.GetComponent<GUITexture>("PauseGUI.PowerupIcon01");
            GUITexture v_powerup02 = ObjectRegister.GetComponent<GUITexture>("PauseGUI.PowerupIcon02");
            GUITexture v_powerup03 = ObjectRegister.GetComponent<GUITexture>("PauseGUI.PowerupIcon03");
            GUITexture v_powerup04 = ObjectRegister.GetComponent<GUITexture>("PauseGUI.PowerupIcon04");

            List<GUITexture> v_powerupList = new List<GUITexture>();
            v_powerupList.Add(v_powerup01);
            v_powerupList.Add(v_powerup02);
            v_powerupList.Add(v_powerup03);
            v_powerupList.Add(v_powerup04);
            
            List<LevelPowerupDef> v_levelPowerups = CurrentLevel.Powerups;

            // On a first pause the flags are queried from LevelUpgradeManager and stored; on later
            // pauses they are read back by index without querying.
            bool alreadyCached = true;
            if (s_levelPowerupStatusCache == null)
            {
                alreadyCached = false;
                s_levelPowerupStatusCache = new List<bool>();
            }
            
            for (int i = 0; i < v_levelPowerups.Count; i++)
            {
                bool v_isPurchased = false;
                if (alreadyCached)
                {
                    v_isPurchased = s_levelPowerupStatusCache[i];
                }
                else
                {
                    v_isPurchased = LevelUpgradeManager.GetLevelUpgradeStatus(CurrentLevel, v_levelPowerups[i]);
                    s_levelPowerupStatusCache.Add(v_isPurchased);
                }
                
                // Unpurchased powerups use the icon name with "_sunken" appended.
                if (!v_isPurchased)
                {
                    v_powerupList[i].texture = PrefabLoader.Get<Texture>(v_levelPowerups[i].Icon + "_sunken");
                }
                else
                {
                    v_powerupList[i].texture = PrefabLoader.Get<Texture>(v_levelPowerups[i].Icon);
                }
            }
            
            BrainsssGlobals.DoLevelScoring(true);
            
            // Below three stars the menu lists what each further star needs; at three stars it
            // shows what beats the personal best instead.
            if (BrainsssGlobals.UserLevelScoreStatus.m_lastStarScore < 3)
            {
                LinkEnable v_starsNeededGroup = ObjectRegister.GetComponent<LinkEnable>("PauseGUI.StarsNeededGroup");
                GUIText v_scoreNeeded1 = ObjectRegister.GetComponent<GUIText>("PauseGUI.ScoreNeededText01");
                GUIText v_scoreNeeded2 = ObjectRegister.GetComponent<GUIText>("PauseGUI.ScoreNeededText02");
                GUIText v_scoreNeeded3 = ObjectRegister.GetComponent<GUIText>("PauseGUI.ScoreNeededText03");
                // casual mode scores stars against its own thresholds
                float v_twoStarTarget = BrainsssGlobals.CasualMode ? CurrentLevel.m_casualTwoStarScore : CurrentLevel.TwoStarScore;
                float v_threeStarTarget = BrainsssGlobals.CasualMode ? CurrentLevel.m_casualThreeStarScore : CurrentLevel.ThreeStarScore;
                
                if (CurrentLevel.Type == LevelType.TimeTrial)
                {
                    v_scoreNeeded2.text = BrainsssLevelStateManager.TimeToString(v_twoStarTarget) + " OR FASTER TIME";
                    v_scoreNeeded3.text = BrainsssLevelStateManager.TimeToString(v_threeStarTarget) + " OR FASTER TIME";
                }
                else if (CurrentLevel.Type == LevelType.Survival)
                {
                    // The "{0, 2:00}" format pads to two digits, so 5 becomes "05 OR MORE SAVED".
                    v_scoreNeeded2.text = string.Format("{0, 2:00}", (int)v_twoStarTarget) + " OR MORE SAVED";
                    v_scoreNeeded3.text = string.Format("{0, 2:00}", (int)v_threeStarTarget) + " OR MORE SAVED";                
                }
                else if (CurrentLevel.Type == LevelType.TowerDefense)
                {
                    if (LevelStateManager != null)
                    {
                        // One star is shown as one below the failure limit, so a limit of 10 reads
                        // "09 OR FEWER ESCAPED".
                        v_scoreNeeded1.text = string.Format("{0, 2:00}", LevelStateManager.m_failureMaxHumanEscaped - 1) + " OR FEWER ESCAPED";
                    }
                    v_scoreNeeded2.text = string.Format("{0, 2:00}", (int)v_twoStarTarget) + " OR FEWER ESCAPED";
                    int v_threeStarScore = (int)v_threeStarTarget;
                    // A zero three-star threshold gets its own wording instead of "00 OR FEWER
                    // ESCAPED".
                    if (v_threeStarScore == 0)
                    {
                        v_scoreNeeded3.text = "NO ONE ESCAPED";
                    }
                    else
                    {
                        v_scoreNeeded3.text = string.Format("{0, 2:00}", v_threeStarScore) + " OR FEWER ESCAPED";
                    }
                }

                v_starsNeededGroup.gameObject.active = true;
            }
            else
            {
                GUIText v_personalBestText = ObjectRegister.GetComponent<GUIText>("PauseGUI.PersonalBestText");
                
                if (CurrentLevel.Type == LevelType.TimeTrial)
                {
                    // The target is one less than the best time, so a best of 61.0 asks for 60.0
                    // or lower.
                    v_personalBestText.text = BrainsssLevelStateManager.TimeToString(BrainsssGlobals.UserLevelScoreStatus.m_lastTimer - 1.0f) + " OR LOWER TO BEAT YOUR\nPERSONAL BEST!";
                }
                else if (CurrentLevel.Type == LevelType.Survival)
                {
                    // A best of 12 saved asks for "13 OR MORE SAVED".
                    v_personalBestText.text = string.Format("{0, 2:00}", BrainsssGlobals.UserLevelScoreStatus.m_lastCounterScore + 1) + " OR MORE SAVED\nTO BEAT YOUR PERSONAL BEST!";                
                }
                else if (CurrentLevel.Type == LevelType.TowerDefense)
                {
                    // Zero escaped cannot be beaten, so only congratulations are shown.
                    if (BrainsssGlobals.UserLevelScoreStatus.m_lastCounterScore == 0)
                    {
                        v_personalBestText.text = "YOU HAVE THE BEST SCORE!\nCONGRATULATIONS!";
                    }
                    else
                    {
                        v_personalBestText.text = string.Format("{0, 2:00}", BrainsssGlobals.UserLevelScoreStatus.m_lastCounterScore - 1) + " OR LOWER ESCAPED\nTO BEAT YOUR PERSONAL BEST!";
                    }
                }
                
                v_personalBestText.gameObject.active = true;
            }
        }
        else
        {
            GameState = BrainsssGameState.LEVEL;

            s_pauseMenuGroup.enabled = false;
        }
        
        // Applied in both branches after the menu state is set, so the caller's choice decides the
        // button.
        v_pauseButton.active = p_pauseButton;
    }
    
    /// <summary>
    /// When the game is already paused elsewhere, opening records true and skips PauseGame; closing
    /// sees true, skips PauseGame again and clears the flag, so the game stays paused. Otherwise
    /// PauseGame(p_value) pauses on open and resumes on close.
    /// </summary>
    public static void EnablePauseMenu(bool p_value)
    {
        if (p_value)
        {
            s_alreadyPaused = BrainsssLevel.Paused;
            BrainsssFastForward.Reset();
        }
        if (!s_alreadyPaused)
        {
            BrainsssLevel.PauseGame(p_value);
        }
        else if (!p_value)
        {
            s_alreadyPaused = false;
        }
        
        ShowPauseMenu(p_value);
    }
}
