/*
 * Keeps the player's identity, settings, lifetime statistics and per-level and per-phase records
 * in SaveGameData. Each value is addressed by a string key built from an enum's integer value.
 * Global values use the bare number as their key, while phase and level values add an underscore
 * and an ID, so the two kinds of key cannot collide. Initialize does its setup only while ID is
 * still empty and fills the identity fields. Many setters also report the new total to
 * BrainsssAchievements, and some call SaveGameData.Save, so every assignment to such a property
 * triggers those side effects.
 */
using System;
using UnityEngine;

/// <summary>
/// Static store of player records. Every value lives in SaveGameData under a key built from an
/// enum's integer value, so renumbering any enum member orphans values already saved on the device.
/// </summary>
public class BrainsssUserStats {
    private static int m_initialized = 0;

    //  Keep these in the desired order.
    public enum GlobalKeys {
        /// <summary>
        /// The keys fall into three numbered blocks: 0 to 14 for identity and purchase flags, 101
        /// to 136 for statistics, and 201 to 213 for options. Each block restarts at an explicit
        /// number, so appending to the first block cannot shift the others. Inserting a member in
        /// the middle of a block renumbers every later member of that block; for example, a new
        /// member after appVersion would move firstRun from 2 to 3.
        /// </summary>
        dataVersion = 0,
        appVersion,
        firstRun,
        ID,
        LastUpdateID,

        freeBird,
        superStar,

        deviceType,
        lastOnline,
        deviceName,
        gameCenterID,
        previousID,
        gameCenterName,
        gameCenterUnderage,
        fullGameBought,

        //  Stats
        totalLaunches = 101,
        totalResumes,
        totalMidDaySessions,
        totalEveningSessions,
        totalEarlyMorningSessions,
        totalMorningSessions,
        totalSessionTime,

        totalAchievements,
        totalAchievementsMenu,
        totalFacebookMenu,
        totalTwitterMenu,
        totalOptions,
        totalStarsCollected,
        totalHumansConverted,
        totalHumansConvertedRaging,
        totalZombiesConverted,
        totalZombiesKilled,
        totalHumansKilled,
        totalHumansScared,
        totalHumansFled,
        totalBBs,
        totalBoughtLevelPowerups,
        totalBoughtBBs,
        total1kBoughtBBs,
        total7kBoughtBBs,
        total30kBoughtBBs,
        totalRageUsed,
        totalHumanStructuresDestroyed,
        totalPoliceConverted,
        totalScientistsConverted,
        totalSoldiersConverted,
        totalHazmatsConverted,
        finishWith1Zombie,
        had3kBrainsssBucks,
        totalCasualStarsCollected,
        totalHeroes,

        //  Options
        soundVolume = 201,
        musicVolume,
        dialogVolume,
        leftHanded,
        unlockAllPhases,
        casualMode,
        language,
        hero,
        heroCasual,
        groupingToolbar,
        cloudAuto,
        gameSpeed,
        unlockAllHeroes
    };

    public enum LevelKeys {
        /// <summary>
        /// Per-level keys start at 2001, so playCount is 2001 and groupSetUsed is 2022. They are
        /// only used as a prefix joined to a level ID by an underscore, so they never equal a bare
        /// global key.
        /// </summary>
        playCount = 2001,
        retries,
        midLevelRetries,
        quits,
        midLevelQuits,
        levelPowerup,
        levelPowerupUnlocked,
        powerupMenus,
        levelPowerupMenus,
        levelPowerupBought,
        rageUsed,
        splitUsed,
        success,
        failure,
        zombieSaved,
        bestTime,
        humansEscaped,
        starsCollected,
        selectAllUsed,
        casualStarsCollected,
        groupSelectUsed,
        groupSetUsed
    }

    private enum PhaseKeys {
        /// <summary>
        /// Both phase keys are combined with the phase or pack ID padded to four digits, so phase 3
        /// becomes "1001_0003".
        /// </summary>
        phaseEntered = 1001,        //  bool
        packBought = 1002
    }

    private static void Log(string p_long, string p_short, string p_value) {
    }

    private static void Log(string p_long, string p_short, float p_value) {
    }

    private static void Log(string p_long, string p_short, bool p_value) {
    }

    private static void Log(string p_long, string p_short, int p_value) {
    }

    private static void LogGlobal(GlobalKeys p_key, string p_value) {
    }

    private static void LogGlobal(GlobalKeys p_key, float p_value) {
    }

    private static void LogGlobal(GlobalKeys p_key, bool p_value) {
    }

    private static void LogGlobal(GlobalKeys p_key, int p_value) {
    }

    //****************************************************************************************************************

    public static void Initialize() {
        // ID reads as an empty string until it is first set, so this check limits the setup below
        // to a save with no ID. Once ID holds a GUID, every later call returns here.
        if (ID != string.Empty) {  //  If this is already set we don't need to do anything
            return;
        }

        GlobalDebug.Log("Initializing data");
        ID = Guid.NewGuid().ToString();

        // PreviousID must be read from BUIDManagerBinding before SetBUID overwrites that value
        // with the new ID. Swapping these two calls would store the new GUID as the previous one.
        PreviousID = BUIDManagerBinding.GetBUID();

        BUIDManagerBinding.SetBUID(ID);

        AppVersion = BrainsssGlobals.Version();
        // FirstRun is the only property assigned here whose setter calls SaveGameData.Save. The
        // ID, PreviousID, AppVersion, SuperStar, FreeBird and LastOnline setters only write their
        // value.
        FirstRun = System.DateTime.Now;
        SuperStar = AntiCrackBinding.IsCracked();
        FreeBird = FreeBirdBinding.IsFreeBird();

        LastOnline = System.DateTime.Now;
    }


    //********************************************************************

    public static string GetValue(GlobalKeys p_key, string p_def) {
        // Generic access to any global key. The enum's integer becomes its decimal string, so
        // GlobalKeys.ID gives "3". That is the same key the matching property uses, so GetValue
        // and the property address the same stored value. p_def is passed through as the default.
        return SaveGameData.GetString("" + (int)p_key, p_def);
    }

    public static int GetValue(GlobalKeys p_key, int p_def) {
        // The int, float and bool overloads build the same key string for a given GlobalKeys
        // member. The overload chosen only decides which SaveGameData accessor reads that key.
        return SaveGameData.GetInt("" + (int)p_key, p_def);
    }

    public static float GetValue(GlobalKeys p_key, float p_def) {
        return SaveGameData.GetFloat("" + (int)p_key, p_def);
    }

    public static bool GetValue(GlobalKeys p_key, bool p_def) {
        return SaveGameData.GetBool("" + (int)p_key, p_def);
    }

    public static void SetValue(GlobalKeys p_key, string p_value) {
        // Each SetValue overload writes the value and then calls SaveGameData.Save(5f). Many of
        // the property setters below only write.
        SaveGameData.SetString("" + (int)p_key, p_value);
        SaveGameData.Save(5f);
    }

    public static void SetValue(GlobalKeys p_key, int p_value) {
        SaveGameData.SetInt("" + (int)p_key, p_value);
        SaveGameData.Save(5f);
    }

    public static void SetValue(GlobalKeys p_key, float p_value) {
        SaveGameData.SetFloat("" + (int)p_key, p_value);
        SaveGameData.Save(5f);
    }

    public static void SetValue(GlobalKeys p_key, bool p_value) {
        SaveGameData.SetBool("" + (int)p_key, p_value);
        SaveGameData.Save(5f);
    }

    public static void ToggleValue(GlobalKeys p_key, bool p_def) {
        // Negates what GetValue returns (with p_def as the default) and writes the result back
        // through SetValue, which also saves. For example, a stored true becomes false.
        SetValue(p_key, !GetValue(p_key, p_def));
    }

    //********************************************************************

    public static string AppVersion {                               //  App version. Set on first run only
        // The getter's default is an empty string. Within this class, only Initialize assigns it.
        get { return SaveGameData.GetString("" + (int)GlobalKeys.appVersion, ""); }
        set { SaveGameData.SetString("" + (int)GlobalKeys.appVersion, value); }
    }

    public static DateTime FirstRun {                                   //  DateTime. Set on first run only
        // A first-run time that was never written reads back as DateTime.MinValue, the default
        // passed here. The setter saves with 1f, unlike the 5f used by SetValue.
        get { return SaveGameData.GetDateTime("" + (int)GlobalKeys.firstRun, DateTime.MinValue); }
        set {
            SaveGameData.SetDateTime("" + (int)GlobalKeys.firstRun, value);
            SaveGameData.Save(1f);
        }
    }

    public static string ID {                                       //  Unique user identifier
        // An empty value here is what makes Initialize run its setup. Clearing ID makes the next
        // Initialize call generate a new GUID and move the current BUID into PreviousID.
        get { return SaveGameData.GetString("" + (int)GlobalKeys.ID, ""); }
        set { SaveGameData.SetString("" + (int)GlobalKeys.ID, value); }
    }

    public static string LastUpdateID {                   //  ID of the online server from which we are most up to date
        // Plain string with an empty default. The setter writes without calling Save.
        get {
            return (
                SaveGameData.GetString("" + (int)GlobalKeys.LastUpdateID, ""));
        }
        set {
            SaveGameData.SetString("" + (int)GlobalKeys.LastUpdateID, value);
        }
    }

    //  User prefs
    public static float SoundVolume {                                   //  Sound volume scale
        // The three volumes default to 1 when read. Each volume setter saves with 5f right after
        // writing.
        get { return SaveGameData.GetFloat("" + (int)GlobalKeys.soundVolume, 1f); }
        set {
            SaveGameData.SetFloat("" + (int)GlobalKeys.soundVolume, value);
            SaveGameData.Save(5f);
        }
    }
    public static float MusicVolume {                                   //  Music volume scale
        get { return SaveGameData.GetFloat("" + (int)GlobalKeys.musicVolume, 1f); }
        set {
            SaveGameData.SetFloat("" + (int)GlobalKeys.musicVolume, value);
            SaveGameData.Save(5f);
        }
    }
    public static float DialogVolume {                                  //  Dialog volume scale
        get { return SaveGameData.GetFloat("" + (int)GlobalKeys.dialogVolume, 1f); }
        set {
            SaveGameData.SetFloat("" + (int)GlobalKeys.dialogVolume, value);
            SaveGameData.Save(5f);
        }
    }
    public static bool LeftHanded {
        // Defaults to false when read, and the setter saves with 5f.
        get { return SaveGameData.GetBool("" + (int)GlobalKeys.leftHanded, false); }
        set {
            SaveGameData.SetBool("" + (int)GlobalKeys.leftHanded, value);
            SaveGameData.Save(5f);
        }
    }

    public static bool UnlockAllPhases {
        // The two unlock flags default to false and save with 1f rather than the 5f the volume
        // setters pass.
        get { return SaveGameData.GetBool("" + (int)GlobalKeys.unlockAllPhases, false); }
        set {
            SaveGameData.SetBool("" + (int)GlobalKeys.unlockAllPhases, value);
            SaveGameData.Save(1f);
        }
    }

    public static bool UnlockAllHeroes {
        get { return SaveGameData.GetBool("" + (int)GlobalKeys.unlockAllHeroes, false); }
        set {
            SaveGameData.SetBool("" + (int)GlobalKeys.unlockAllHeroes, value);
            SaveGameData.Save(1f);
        }
    }

    //  Obfuscated data
    public static bool FullGameBought {                                 //  Obfuscated
        // These three flags go through GetBoolOBF and SetBoolOBF instead of GetBool and SetBool,
        // and their setters do not save. GetValue with a bool default calls the plain GetBool on
        // the same key, not GetBoolOBF, so read these flags through the properties.
        get { return SaveGameData.GetBoolOBF("" + (int)GlobalKeys.fullGameBought, false); }
        set { SaveGameData.SetBoolOBF("" + (int)GlobalKeys.fullGameBought, value); }
    }

    public static bool FreeBird {                                   //  Obfuscated
        get { return SaveGameData.GetBoolOBF("" + (int)GlobalKeys.freeBird, false); }
        set { SaveGameData.SetBoolOBF("" + (int)GlobalKeys.freeBird, value); }
    }

    public static bool SuperStar {                                      //  Obfuscated
        get { return SaveGameData.GetBoolOBF("" + (int)GlobalKeys.superStar, false); }
        set { SaveGameData.SetBoolOBF("" + (int)GlobalKeys.superStar, value); }
    }

    //********************************************************************

    public static string DeviceType {                               //  Type of the user's device
        // The device and Game Center fields are plain string or bool values with empty or false
        // defaults. None of their setters saves or reports anything.
        get { return SaveGameData.GetString("" + (int)GlobalKeys.deviceType, ""); }
        set { SaveGameData.SetString("" + (int)GlobalKeys.deviceType, value); }
    }

    public static string DeviceName {                               //  Name (possibly unique) of the device
        get { return SaveGameData.GetString("" + (int)GlobalKeys.deviceName, ""); }
        set { SaveGameData.SetString("" + (int)GlobalKeys.deviceName, value); }
    }

    public static string GameCenterID {                             //  Game Center user Id (if on an iPhone/iPad)
        get { return SaveGameData.GetString("" + (int)GlobalKeys.gameCenterID, ""); }
        set { SaveGameData.SetString("" + (int)GlobalKeys.gameCenterID, value); }
    }

    public static string GameCenterName {
        get { return SaveGameData.GetString("" + (int)GlobalKeys.gameCenterName, ""); }
        set {
            SaveGameData.SetString("" + (int)GlobalKeys.gameCenterName, value);
        }
    }

    public static bool GameCenterUnderage {
        get { return SaveGameData.GetBool("" + (int)GlobalKeys.gameCenterUnderage, false); }
        set {
            SaveGameData.SetBool("" + (int)GlobalKeys.gameCenterUnderage, value);
        }
    }

    public static string PreviousID {                             //  Previous ID
        // Initialize fills this from BUIDManagerBinding before replacing that binding's value with
        // the new ID.
        get { return SaveGameData.GetString("" + (int)GlobalKeys.previousID, ""); }
        set { SaveGameData.SetString("" + (int)GlobalKeys.previousID, value); }
    }

    //********************************************************************

    public static bool FinishWith1Zombie {
        get { return SaveGameData.GetBool("" + (int)GlobalKeys.finishWith1Zombie, false); }
        set {
            SaveGameData.SetBool("" + (int)GlobalKeys.finishWith1Zombie, value);
            // The new value is reported to BrainsssAchievements on every assignment, false
            // included, after it has been written.
            BrainsssAchievements.ReportFinishWithOnly1Zombie(value);
        }
    }

    public static DateTime LastOnline {                             //  DateTime last run
        // Defaults to DateTime.MinValue. Initialize sets it to the current local time, and the
        // setter does not save.
        get { return SaveGameData.GetDateTime("" + (int)GlobalKeys.lastOnline, DateTime.MinValue); }
        set { SaveGameData.SetDateTime("" + (int)GlobalKeys.lastOnline, value); }
    }

    //********************************************************************

    public static int TotalLaunches {
        // Writes only: no save and no achievement report, unlike TotalResumes below.
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalLaunches, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalLaunches, value); }
    }

    public static int TotalResumes {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalResumes, 0); }
        set {
            // Writes, saves, then reports the new total, so TotalResumes++ triggers all three
            // steps.
            SaveGameData.SetInt("" + (int)GlobalKeys.totalResumes, value);
            SaveGameData.Save(5f);
            BrainsssAchievements.ReportPlay100GameSessions(value);
        }
    }

    public static int TotalMidDaySessions {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalMidDaySessions, 0); }
        // The four time-of-day counters only write, with 0 as the read default.
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalMidDaySessions, value); }
    }

    public static int TotalEveningSessions {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalEveningSessions, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalEveningSessions, value); }
    }

    public static int TotalEarlyMorningSessions {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalEarlyMorningSessions, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalEarlyMorningSessions, value); }
    }

    public static int TotalMorningSessions {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalMorningSessions, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalMorningSessions, value); }
    }

    public static int TotalSessionTime  //  In seconds
    {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalSessionTime, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalSessionTime, value);
            // Converts seconds to whole minutes for the report by truncation: 150 seconds gives
            // 150 / 60f = 2.5, which is cast to 2.
            BrainsssAchievements.ReportPlay1kMins((int)(value / 60f));
        }
    }

    public static int TotalAchievements {
        // The menu and option counters below only write, with 0 as the read default.
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalAchievements, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalAchievements, value); }
    }

    public static int TotalAchievementsMenu {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalAchievementsMenu, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalAchievementsMenu, value); }
    }

    public static int TotalFacebookMenu {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalFacebookMenu, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalFacebookMenu, value); }
    }

    public static int TotalTwitterMenu {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalTwitterMenu, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalTwitterMenu, value); }
    }

    public static int TotalOptions {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalOptions, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalOptions, value); }
    }

    public static int TotalHeroes {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalHeroes, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalHeroes, value); }
    }

    public static int TotalStarsCollected {
        get {
            // The key depends on BrainsssGlobals.CasualMode at the moment of each access: casual
            // mode uses totalCasualStarsCollected (135), otherwise totalStarsCollected (113). A
            // TotalStarsCollected += n stays on one key only if the mode does not change between
            // its read and its write.
            if (BrainsssGlobals.CasualMode) {
                return SaveGameData.GetInt("" + (int)GlobalKeys.totalCasualStarsCollected, 0);
            } else {
                return SaveGameData.GetInt("" + (int)GlobalKeys.totalStarsCollected, 0);
            }
        }
        set {
            if (BrainsssGlobals.CasualMode) {
                SaveGameData.SetInt("" + (int)GlobalKeys.totalCasualStarsCollected, value);
            } else {
                SaveGameData.SetInt("" + (int)GlobalKeys.totalStarsCollected, value);
            }
            // Saves after either branch, so both stars totals are saved on assignment.
            SaveGameData.Save(1f);
        }
    }

    public static int TotalHumansConverted {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalHumansConverted, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalHumansConverted, value);

            // Each assignment reports the full running total, not the amount added.
            BrainsssAchievements.ReportConvert1kHumans(value);
        }
    }

    public static int TotalHumansConvertedRaging {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalHumansConvertedRaging, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalHumansConvertedRaging, value);
            BrainsssAchievements.ReportConvert1kHumansWhileRaging(value);
        }
    }

    public static int TotalZombiesConverted {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalZombiesConverted, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalZombiesConverted, value);
            BrainsssAchievements.ReportConvertMedicCures50Zombies(value);
        }
    }

    public static int TotalZombiesKilled {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalZombiesKilled, 0); }
        // The kill, scare and flee counters only write, with no save or report.
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalZombiesKilled, value); }
    }

    public static int TotalHumansKilled {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalHumansKilled, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalHumansKilled, value); }
    }

    public static int TotalHumansScared {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalHumansScared, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalHumansScared, value); }
    }

    public static int TotalHumansFled {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalHumansFled, 0); }
        set { SaveGameData.SetInt("" + (int)GlobalKeys.totalHumansFled, value); }
    }

    public static int TotalBrainsssBucks {
        get {
            // Reads the totalBBs key (121), with 0 as the default.
            int result = SaveGameData.GetInt("" + (int)GlobalKeys.totalBBs, 0);

            return result;
        }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalBBs, value);
            SaveGameData.Save(1f);

            // A value of 3000 or more sets had3kBrainsssBucks and reports it. Nothing in this
            // class clears that flag, so 3000 followed by 2500 leaves it true. A value of 2999
            // triggers nothing.
            if (value >= 3000) {
                SetValue(GlobalKeys.had3kBrainsssBucks, true);
                BrainsssAchievements.ReportReach3kBrainsssBucks(true);
            }
        }
    }

    public static int TotalBoughtLevelPowerups {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalBoughtLevelPowerups, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalBoughtLevelPowerups, value);
            // The running count of bought level powerups is reported on every write.
            BrainsssAchievements.ReportUnlock12Powerups(value);
        }
    }

    public static int TotalBoughtBrainsssBucks {
        // The overall bought total is also raised by the three pack-size setters below.
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalBoughtBBs, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalBoughtBBs, value);
        }
    }

    public static int Total1000BoughtBrainsssBucks {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.total1kBoughtBBs, 0); }
        set {
            // Adds a fixed 1000 to the overall bought total on every assignment, whatever value is
            // assigned. The two stay in step only when each purchase raises this counter by
            // exactly one; for example, going from 2 to 3 adds 1000 to TotalBoughtBrainsssBucks.
            TotalBoughtBrainsssBucks += 1000; //  Keep overall counter in sync
            SaveGameData.SetInt("" + (int)GlobalKeys.total1kBoughtBBs, value);
        }
    }

    public static int Total7000BoughtBrainsssBucks {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.total7kBoughtBBs, 0); }
        set {
            // Same rule as the 1000 pack: each assignment adds 7000 to the overall total,
            // regardless of the value assigned.
            TotalBoughtBrainsssBucks += 7000; //  Keep overall counter in sync
            SaveGameData.SetInt("" + (int)GlobalKeys.total7kBoughtBBs, value);
        }
    }

    public static int Total30000BoughtBrainsssBucks {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.total30kBoughtBBs, 0); }
        set {
            // Same rule again: each assignment adds 30000 to the overall total, regardless of the
            // value assigned.
            TotalBoughtBrainsssBucks += 30000; //  Keep overall counter in sync
            SaveGameData.SetInt("" + (int)GlobalKeys.total30kBoughtBBs, value);
        }
    }

    //****************************************************************************************************************

    public static int TotalRageUsed {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalRageUsed, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalRageUsed, value);
            // The statistic setters in this block write and then report the running total to
            // BrainsssAchievements, without calling Save.
            BrainsssAchievements.ReportActivateRage100Times(value);
        }
    }

    public static int TotalHumanStructuresDestroyed {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalHumanStructuresDestroyed, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalHumanStructuresDestroyed, value);
            BrainsssAchievements.ReportDestory1kRandomObjects(value);
        }
    }

    public static int TotalPoliceConverted {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalPoliceConverted, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalPoliceConverted, value);
            BrainsssAchievements.ReportConvert100Police(value);
        }
    }

    public static int TotalScientistsConverted {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalScientistsConverted, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalScientistsConverted, value);
            BrainsssAchievements.ReportConvert100Scientists(value);
        }
    }

    public static int TotalSoldiersConverted {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalSoldiersConverted, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalSoldiersConverted, value);
            BrainsssAchievements.ReportConvert50Soldiers(value);
        }
    }

    public static int TotalHazmatsConverted {
        get { return SaveGameData.GetInt("" + (int)GlobalKeys.totalHazmatsConverted, 0); }
        set {
            SaveGameData.SetInt("" + (int)GlobalKeys.totalHazmatsConverted, value);
            BrainsssAchievements.ReportConvert20Hazmats(value);
        }
    }

    //****************************************************************************************************************

    //  Phase related data
    public static void SetPhaseEntered(int p_phaseID, bool p_value) {
        // The format pads the ID to at least four digits: phase 3 gives "1001_0003" and phase
        // 12345 gives "1001_12345", because 0000 sets a minimum width, not a maximum.
        SaveGameData.SetBool(string.Format("{0}_{1, 4:0000}", (int)PhaseKeys.phaseEntered, p_phaseID), p_value);
    }

    public static bool GetPhaseEntered(int p_phaseID) {
        // Reads the same key SetPhaseEntered writes, with false as the default.
        return (SaveGameData.GetBool(string.Format("{0}_{1, 4:0000}", (int)PhaseKeys.phaseEntered, p_phaseID), false));
    }


    public static void SetPhasePackBought(int p_packID, bool p_value) {
        // Uses prefix 1002 with the same padding, so pack 7 gives "1002_0007". No Save is called.
        SaveGameData.SetBool(string.Format("{0}_{1, 4:0000}", (int)PhaseKeys.packBought, p_packID), p_value);
    }

    public static bool GetPhasePackBought(int p_packID) {
        // Pack 0 is reported as bought without touching storage, so a stored false for pack 0 has
        // no effect.
        if (p_packID == 0) {
            return true;
        }
        return (SaveGameData.GetBool(string.Format("{0}_{1, 4:0000}", (int)PhaseKeys.packBought, p_packID), false));
    }


    //********************************************************************

    //  Level related data
    public static void SetLevelCounter(string p_levelID, int p_value, LevelKeys p_counterID) {
        // Level keys are the counter's number, an underscore and the level ID as given: playCount
        // for level "L5" gives "2001_L5". The int, float and bool overloads build the same key for
        // the same counter and level. No level method calls Save.
        SaveGameData.SetInt((int)p_counterID + "_" + p_levelID, p_value);
    }

    public static int GetLevelCounter(string p_levelID, int p_def, LevelKeys p_counterID) {
        return (SaveGameData.GetInt((int)p_counterID + "_" + p_levelID, p_def));
    }

    public static void IncLevelCounter(string p_levelID, int p_value, LevelKeys p_counterID) {
        // Reads with 0 as the default rather than a caller's default, then stores the sum. A
        // missing counter incremented by 1 becomes 1, and a stored 4 becomes 5.
        int currValue = GetLevelCounter(p_levelID, 0, p_counterID);
        SetLevelCounter(p_levelID, p_value + currValue, p_counterID);
    }


    public static void SetLevelCounter(string p_levelID, float p_value, LevelKeys p_counterID) {
        SaveGameData.SetFloat((int)p_counterID + "_" + p_levelID, p_value);
    }

    public static float GetLevelCounter(string p_levelID, float p_def, LevelKeys p_counterID) {
        return (SaveGameData.GetFloat((int)p_counterID + "_" + p_levelID, p_def));
    }

    public static void IncLevelCounter(string p_levelID, float p_value, LevelKeys p_counterID) {
        // Float form of the same read, add and write, with 0f as the default.
        float currValue = GetLevelCounter(p_levelID, 0f, p_counterID);
        SetLevelCounter(p_levelID, p_value + currValue, p_counterID);
    }


    public static void SetLevelCounter(string p_levelID, bool p_value, LevelKeys p_counterID) {
        SaveGameData.SetBool((int)p_counterID + "_" + p_levelID, p_value);
    }

    public static bool GetLevelCounter(string p_levelID, bool p_def, LevelKeys p_counterID) {
        return (SaveGameData.GetBool((int)p_counterID + "_" + p_levelID, p_def));
    }

    public static bool GetLevelCounter(LevelDef p_inLevel, int p_subIndex, bool p_def, LevelKeys p_counterID) {
        // The key joins the counter, the level's UID and the sub-index with underscores. success
        // for UID 7 and sub-index 2 gives "2013_7_2", separate from the two-part "2013_7".
        return (SaveGameData.GetBool((int)p_counterID + "_" + p_inLevel.UID + "_" + p_subIndex, p_def));
    }

    public static void SetLevelCounter(LevelDef p_inLevel, int p_subIndex, bool p_value, LevelKeys p_counterID) {
        SaveGameData.SetBool((int)p_counterID + "_" + p_inLevel.UID + "_" + p_subIndex, p_value);
    }


    //  Level powerup data
    public static void SetLevelPowerupUnlocked(LevelDef p_inLevel, LevelPowerupDef p_inDef, bool p_value) {
        // The key uses the slot that GetPowerupSlot returns for this powerup in this level, not
        // the powerup itself, so the stored flag belongs to the slot. With prefix 2007, UID 7 and
        // slot 1 give "2007_7_1".
        SaveGameData.SetBool((int)LevelKeys.levelPowerupUnlocked + "_" + p_inLevel.UID + "_" +
                               p_inLevel.GetPowerupSlot(p_inDef), p_value);
    }

    public static bool GetLevelPowerupUnlocked(LevelDef p_inLevel, LevelPowerupDef p_inDef, bool p_def) {
        return (SaveGameData.GetBool((int)LevelKeys.levelPowerupUnlocked + "_" + p_inLevel.UID + "_" +
                                       p_inLevel.GetPowerupSlot(p_inDef), p_def));
    }


    public static void SetLevelPowerup(LevelDef p_inLevel, LevelPowerupDef p_inDef, bool p_value) {
        // Same slot-based key under prefix 2006, so the chosen flag and the unlocked flag for one
        // slot are stored separately.
        SaveGameData.SetBool((int)LevelKeys.levelPowerup + "_" + p_inLevel.UID + "_" + p_inLevel.GetPowerupSlot(p_inDef),
                               p_value);
    }

    public static bool GetLevelPowerup(LevelDef p_inLevel, LevelPowerupDef p_inDef, bool p_def) {
        return (SaveGameData.GetBool((int)LevelKeys.levelPowerup + "_" + p_inLevel.UID + "_" +
                                       p_inLevel.GetPowerupSlot(p_inDef), p_def));
    }

    //********************************************************************

    //  Level star data

    public static void SetLevelStarsCollected(string p_levelID, int p_value) {
        // As with TotalStarsCollected, CasualMode at call time picks between casualStarsCollected
        // (2020) and starsCollected (2018).
        if (BrainsssGlobals.CasualMode) {
            SaveGameData.SetInt((int)LevelKeys.casualStarsCollected + "_" + p_levelID, p_value);
        } else {
            SaveGameData.SetInt((int)LevelKeys.starsCollected + "_" + p_levelID, p_value);
        }
    }

    public static int GetLevelStarsCollected(string p_levelID, int p_def) {
        // Reads from the key of the current mode, so the same level can return different counts
        // after CasualMode changes.
        if (BrainsssGlobals.CasualMode) {
            return SaveGameData.GetInt((int)LevelKeys.casualStarsCollected + "_" + p_levelID, p_def);
        } else {
            return SaveGameData.GetInt((int)LevelKeys.starsCollected + "_" + p_levelID, p_def);
        }
    }

    public static int GetLevelStarsCollectedCasual(string p_levelID, int p_def) {
        // The two fixed-key readers ignore CasualMode, so either mode's stars can be read whatever
        // the current setting.
        return SaveGameData.GetInt((int)LevelKeys.casualStarsCollected + "_" + p_levelID, p_def);
    }

    public static int GetLevelStarsCollectedStrategy(string p_levelID, int p_def) {
        return SaveGameData.GetInt((int)LevelKeys.starsCollected + "_" + p_levelID, p_def);
    }
}
