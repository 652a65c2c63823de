/// <summary>
/// Turns the player's stored stat totals into achievement progress percentages and passes them to
/// AchievementManager. ReportCompleted validates the manager, then reports most counters and flags
/// from BrainsssUserStats. Outside casual mode it also reports each level that has a four-star
/// ranking. Count-based reports send count divided by the target times 100, and flag-based reports
/// send 100 or 0. Every report goes through ReportProgress, which puts Prefix in front of the key.
/// </summary>
public static class BrainsssAchievements
{
    #region Report Convert
    public static void ReportCompleted()
    {
        // Make sure the Dictionary is loaded
        AchievementManager.Validate();

        // Report each Achievement based on the current Brainsss User Stat values.
        ReportConvert1kHumans(BrainsssUserStats.TotalHumansConverted);
        ReportConvert100Police(BrainsssUserStats.TotalPoliceConverted);
        ReportConvert50Soldiers(BrainsssUserStats.TotalSoldiersConverted);
        ReportConvert20Hazmats(BrainsssUserStats.TotalHazmatsConverted);
        ReportConvert100Scientists(BrainsssUserStats.TotalScientistsConverted);
        ReportConvertMedicCures50Zombies(BrainsssUserStats.TotalZombiesConverted);
        ReportPlay100GameSessions(BrainsssUserStats.TotalResumes);
        // Integer division drops the remainder before the percentage is computed, so a total of
        // 119 reports as 1.
        ReportPlay1kMins(BrainsssUserStats.TotalSessionTime / 60);
        ReportDestory1kRandomObjects(BrainsssUserStats.TotalHumanStructuresDestroyed);
        ReportActivateRage100Times(BrainsssUserStats.TotalRageUsed);
        ReportConvert1kHumansWhileRaging(BrainsssUserStats.TotalHumansConvertedRaging);
        BrainsssGlobals.UpdateComicLocks();
        ReportUnlock12Powerups(BrainsssUserStats.TotalBoughtLevelPowerups);
        ReportFinishWithOnly1Zombie(BrainsssUserStats.FinishWith1Zombie);
        ReportReach3kBrainsssBucks(
            BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.had3kBrainsssBucks, false));

        // Four-star achievements are reported only when casual mode is off.
        if (!BrainsssGlobals.CasualMode)
        {
            var fourStarLevels = BrainsssGlobals.GetLevelsWithStarLevel(4);
            foreach (var level in fourStarLevels)
            {
                Report4StarLevel(level);
            }
        }
    }
    #endregion Report Convert

    #region Helpers
    /// <summary>
    /// Keys gain a "grp." prefix when BrainsssFree is set and are used unchanged otherwise, so the
    /// two builds report under different achievement ids.
    /// </summary>
    public static string Prefix
    {
        get
        {
            if (BrainsssGlobals.BrainsssFree)
            {
                return "grp.";
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Every report in this class reaches AchievementManager through here, so the prefix is applied
    /// in one place.
    /// </summary>
    private static void ReportProgress(string p_key, float p_percent)
    {
        AchievementManager.ReportProgress(Prefix + p_key, p_percent);
    }
    #endregion Helpers

    #region Level
    public static void Report4StarLevel(LevelDef p_level)
    {
        // Phase and PhaseIndex are shifted to one-based numbers for the key, so Phase 0 with
        // PhaseIndex 2 gives "4_star_level_1_3".
        var key = "4_star_level_" + (p_level.Phase + 1) + "_" + (p_level.PhaseIndex + 1);
        ReportProgress(key, 100.0f);
    }
    #endregion Level

    #region Stat
    public static void ReportConvert1kHumans(int p_count)
    {
        const string key = "convert_1000_humans";
        // The percentage is not clamped: 250 humans gives 25, and 1500 gives 150.
        var percent = ((float)p_count / 1000.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportConvert100Police(int p_count)
    {
        const string key = "convert_100_police";
        var percent = ((float)p_count / 100.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportConvert50Soldiers(int p_count)
    {
        const string key = "convert_50_soldiers";
        var percent = ((float)p_count / 50.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportConvert20Hazmats(int p_count)
    {
        const string key = "convert_20_hazmat";
        var percent = ((float)p_count / 20.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportConvert100Scientists(int p_count)
    {
        const string key = "convert_100_scientists";
        var percent = ((float)p_count / 100.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportConvertMedicCures50Zombies(int p_count)
    {
        const string key = "medic_cures_50_zombies";
        var percent = ((float)p_count / 50.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportPlay100GameSessions(int p_count)
    {
        const string key = "play_100_game_sessions";
        var percent = ((float)p_count / 100.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportPlay1kMins(int p_count)
    {
        const string key = "play_brainsss_for_a_total_of_1000_minutes";
        var percent = ((float)p_count / 1000.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportDestory1kRandomObjects(int p_count)
    {
        const string key = "destroy_1000_random_objects";
        var percent = ((float)p_count / 1000.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportActivateRage100Times(int p_count)
    {
        const string key = "activated_rage_100_times";
        var percent = ((float)p_count / 100.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportConvert1kHumansWhileRaging(int p_count)
    {
        const string key = "convert_1000_humans_while_in_rage";
        var percent = ((float)p_count / 1000.0f) * 100.0f;
        ReportProgress(key, percent);
    }
    #endregion Stat

    #region Bool
    /// <summary>
    /// ReportCompleted does not call this or the two star-ranking reports below; each sends only
    /// the value its caller passes in.
    /// </summary>
    public static void ReportCompletedAllBaseLevels(bool p_value)
    {
        const string key = "completed_all_levels_any_rank";
        // A flag maps straight to full or zero progress, with nothing in between.
        var percent = p_value ? 100.0f : 0.0f;
        ReportProgress(key, percent);
    }

    public static void ReportAchieved2StarsOrBetterIn20(bool p_value)
    {
        const string key = "achieved_a_2_star_ranking_or_better_in_20_levels";
        var percent = p_value ? 100.0f : 0.0f;
        ReportProgress(key, percent);
    }

    public static void ReportAchieved3StarsOrBetterIn20(bool p_value)
    {
        const string key = "achieved_a_3_star_ranking_or_better_in_20_levels";
        var percent = p_value ? 100.0f : 0.0f;
        ReportProgress(key, percent);
    }

    /// <summary>
    /// Unlike its neighbors in this region, this takes a count, so 6 bought powerups report 50.
    /// </summary>
    public static void ReportUnlock12Powerups(int p_count)
    {
        const string key = "unlock_12_powerups";
        var percent = ((float)p_count / 12.0f) * 100.0f;
        ReportProgress(key, percent);
    }

    public static void ReportFinishWithOnly1Zombie(bool p_value)
    {
        const string key = "finish_a_level_with_only_1_zombie";
        var percent = p_value ? 100.0f : 0.0f;
        ReportProgress(key, percent);
    }

    public static void ReportReach3kBrainsssBucks(bool p_value)
    {
        const string key = "reach_3000_brainsss_bucks";
        var percent = p_value ? 100.0f : 0.0f;
        ReportProgress(key, percent);
    }
    #endregion Bool
}
