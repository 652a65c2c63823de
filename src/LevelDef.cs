using System;
using System.Collections.Generic;
using MitaRa.IO;

/// <summary>
/// Definition of a level
/// </summary>
public class LevelDef
{
	/// <summary>
	/// An enumeration representing the data in the level def
	/// </summary>
	private enum CSV_LevelDef
	{
		/// <summary>
		/// Each member's value is the column index of that field in a CSV row, so the order must
		/// match the file's columns. ENUM_SIZE (21) is the minimum number of columns a row needs.
		/// </summary>
		UID,
		Skip,			// The level will be skipped during processing
		ComingSoon,		// Whether the level is coming soon or note
		Phase,			// Which phase this level belongs to
		StarsNeeded,	// How many stars will we need
		Description,
		FailureZombiesDead,
		Failure,
		Success,
		Powerups,
		PowerupsCosts,
		CharacterMax,
		Type,
		FastForwardTime,
		AchievementScore,
		ThreeStarScore,
		TwoStarScore,
		CasualThreeStarScore,
		CasualTwoStarScore,
		PackID,		// Which pack this level belongs to
        CasualStarsNeeded,
		ENUM_SIZE
	}

	// Whether this data is valid or not
	private bool m_valid;

	// The level's unique identifier, should be unique to this level
	// Ex: Level_1
	private string m_UID;

	// Whether the level is coming soon or not
	public bool m_comingSoon;
    
    public int m_packID;

	// Which phase this level belongs to
	private int m_phase;
	public int Phase
	{
		get { return m_phase; }
	}

	// The index of the level within the phase
	// NOTES: not initialized here, this is set by the levelDef manager
	private int m_phaseIndex;
	public int PhaseIndex
	{
		get { return m_phaseIndex; }
	}

	// How many stars the user needs to have to be able to play this level
	private int m_starsNeeded;
	public int StarsNeeded
	{
		get { return m_starsNeeded; }
	}
	
	// The level's description
	// this should be a few words describing what the level does
	// Ex: 'Transform all the humans \nwith the use of aliens.'
	private string m_description;
	public string Description
	{
		get { return m_description; }
	}
	
	// The list of strings that describe why you failed due to havening
	// 0 zombies left - try not to use humans this level
	private List<string> m_failureZombiesDead;
	public List<string> FailureZombiesDead
	{
		get {return m_failureZombiesDead; }
	}

	// The level_fail string that is
	// used to describe failing the level.
	private string m_failure;
	public string Failure
	{
		get { return m_failure; }
	}
	
	// The level_success string that is
	// used to describe successfully the level.
	private string m_success;
	public string Success
	{
		get { return m_success; }
	}

	// The list of powerups that this level supports
	private List<LevelPowerupDef> m_powerups;
	public List<LevelPowerupDef> Powerups
	{
		get { return m_powerups; }
	}

	// The lost of scores that the user can get for each powerup
	// in order of attempt 1, 2, 3
	private List<int> m_powerupsCosts;
	public List<int> PowerupsCosts
	{
		get { return m_powerupsCosts; }
	}

	// The number of character upgrades allowed in this level
	private int m_characterMax;
	public int CharacterMax
	{
		get { return m_characterMax; } 
	}

	// The type of this level
	private LevelType m_type;
	public LevelType Type
	{
		get { return m_type; }
	}

    // The amount of time it should take to "fastforward" to the battle
    private float m_fastForwardTime;
    public float FastForwardTime
    {
        get { return m_fastForwardTime; }
    }
    
    // The score required to get a god scroll
    private float m_achievementScore;
    public float AchievementScore
    {
        get { return m_achievementScore; }
    }

    // The score required to get 3 stars
    private float m_threeStarScore;
    public float ThreeStarScore
    {
        get { return m_threeStarScore; }
    }
        
    // The score required to get 2 stars
    private float m_twoStarScore;
    public float TwoStarScore
    {
        get { return m_twoStarScore; }
    }

    public float m_casualThreeStarScore;
    public float m_casualTwoStarScore;
    public int m_casualStarsNeeded;

	// Where all the level definitions are contained
	// it is possible to get level defs by their UIDs and vica versa
	private static List<List<string>> s_gameData;
	private static bool s_parsedData;
	private static bool s_parsedUserData;
	private static List<LevelDef> s_levelDefs;

	/// <summary>
	/// Create a level def from the given csv data
	/// </summary>
	/// <param name="inData">The csv data for this level</param>
	public LevelDef(List<string> inData)
	{
		// A row is valid only if it has every column, a non-blank UID and a false Skip cell. An
		// invalid row gets fixed defaults and is dropped by ParseGameData.
		m_valid = true;

		// You have to have at least the all elements
		if (inData == null || inData.Count < (int)CSV_LevelDef.ENUM_SIZE)
		{
			m_valid = false;
		}

		// We must have a unique identifier if we are to be valid
		if (m_valid)
		{
			m_UID = inData[(int)CSV_LevelDef.UID];
		}
		else
		{
			// Placeholder so the Trim check below never runs on null. The invalid branch then
			// replaces it with an empty string.
			m_UID = "[INVALID]";
		}

		if (m_UID.Trim() == string.Empty)
		{
			m_valid = false;
		}

		// This level is wanting to be skipped
		// There are only a few cases where we would
		// ever skip a level here, but if the skip bool
		// is set in the level data we will not parse any more
		// data for this level.
		if (m_valid && CSVHelper.ParseBool(inData[(int)CSV_LevelDef.Skip]))
		{
			m_valid = false;
		}

		// Set the invalid member variables
		if (!m_valid)
		{
			m_valid = false;
			m_UID = string.Empty;
			m_comingSoon = false;
			m_phase = 0;
            m_packID = 0;
			m_phaseIndex = 0;
			// int.MaxValue means no star total can ever reach this requirement.
			m_starsNeeded = int.MaxValue;
			m_description = string.Empty;
			m_failureZombiesDead = new List<string>();
			m_success = string.Empty;
			m_failure = string.Empty;
			m_powerups = new List<LevelPowerupDef>();
			m_powerupsCosts = new List<int>();
			m_characterMax = 0;
			m_type = LevelType.NONE;
			// -1 thresholds are used for invalid levels; valid rows take theirs from the CSV.
			m_fastForwardTime = -1;
			m_achievementScore = -1;
			m_threeStarScore = -1;
			m_twoStarScore = -1;
            m_casualStarsNeeded = int.MaxValue;
			return;
		}

		// Parse the valid data
		m_failureZombiesDead = new List<string>();

		// The CSV phase is 1-based and is stored 0-based: a cell of 2 gives phase 1.
		// GetLevelNumberString adds the 1 back.
		m_phase = CSVHelper.ParseInt(inData[(int)CSV_LevelDef.Phase]) - 1;
		// The real index is assigned in ParseGameData once all rows are known.
		m_phaseIndex = 0;
		
		m_comingSoon = CSVHelper.ParseBool(inData[(int)CSV_LevelDef.ComingSoon], false);
        
        m_packID = CSVHelper.ParseInt(inData[(int)CSV_LevelDef.PackID], 0);
		
		// int.MaxValue is passed as the fallback, so a bad cell leaves the level unreachable by
		// stars.
		m_starsNeeded = CSVHelper.ParseInt(inData[(int)CSV_LevelDef.StarsNeeded], int.MaxValue);

		m_description = CSVHelper.ParseString(inData[(int)CSV_LevelDef.Description], ";");

		string zombiesDied = CSVHelper.ParseString(inData[(int)CSV_LevelDef.FailureZombiesDead], ";");
        // Only a non-empty cell is kept. The cell gives at most one message, and an empty cell
        // falls through to the default list below.
        if(zombiesDied != null && zombiesDied != String.Empty)
			m_failureZombiesDead.Add(zombiesDied);

		m_failure = CSVHelper.ParseString(inData[(int)CSV_LevelDef.Failure], ";");

		m_success = CSVHelper.ParseString(inData[(int)CSV_LevelDef.Success], ";");

		// Costs are matched to powerups by position, so the Nth entry of PowerupsCosts belongs to
		// the Nth powerup in this list.
		m_powerups = LevelPowerupDef.GetAll( inData[(int)CSV_LevelDef.Powerups] );

		m_powerupsCosts = CSVHelper.ParseIntList( inData[(int)CSV_LevelDef.PowerupsCosts] );

		m_characterMax = CSVHelper.ParseInt(inData[(int)CSV_LevelDef.CharacterMax]);

		m_type = CSVHelper.StringToEnum<LevelType>( inData[(int)CSV_LevelDef.Type], true, LevelType.NONE );

        m_fastForwardTime = CSVHelper.ParseFloat(inData[(int)CSV_LevelDef.FastForwardTime]);

        m_achievementScore = CSVHelper.ParseFloat(inData[(int)CSV_LevelDef.AchievementScore]);

        m_threeStarScore = CSVHelper.ParseFloat(inData[(int)CSV_LevelDef.ThreeStarScore]);

        m_twoStarScore = CSVHelper.ParseFloat(inData[(int)CSV_LevelDef.TwoStarScore]);

        m_casualThreeStarScore = CSVHelper.ParseFloat(inData[(int)CSV_LevelDef.CasualThreeStarScore]);

        m_casualTwoStarScore = CSVHelper.ParseFloat(inData[(int)CSV_LevelDef.CasualTwoStarScore]);
        
        m_casualStarsNeeded = CSVHelper.ParseInt(inData[(int)CSV_LevelDef.CasualStarsNeeded]);
		
		// If we don't have any failure dead they still lose :)
		// NOTE: If you modify the CSV data, you might have to update
		// this code here too if you don't want to spend more time
		// coming in here and reading what the resource should be.
		if(m_failureZombiesDead == null || m_failureZombiesDead.Count == 0)
		{
			// These defaults are used only when the CSV cell was empty.
			m_failureZombiesDead.Add("Ruh roh!");
			m_failureZombiesDead.Add("Your zombies are all dead.\nWell as dead as zombies can be,\nreally they just gave up\ntrying to move.");

			m_failureZombiesDead.Add("You lost all your zombies.\nWho's going to keep\nthe humans in check now?");

			m_failureZombiesDead.Add("On no! They all died!\nMore bitey less diey.");

			m_failureZombiesDead.Add("All your zombies are\nbelong to us\np.s. they all died");

			m_failureZombiesDead.Add("Your zombies are all dead.\nWell as dead as zombie can be.");

			m_failureZombiesDead.Add("All zombies nullified.\nI doubt they're going to\nmake a movie out of this\nparticular 'outbreak'");
		
			m_failureZombiesDead.Add("Operation milk run\nis a failure!");
			
			m_failureZombiesDead.Add("Fail! Try again!");
		
			m_failureZombiesDead.Add("You didn't quite make it.");

			m_failureZombiesDead.Add("Died again?");
			
			m_failureZombiesDead.Add("On no! You died.\nDon't worry, you can do it!");
		}
	}

	/// <summary>
    /// Gets a value indicating whether the data contained in this level def is valid.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
    /// </value>
    public bool IsValid
    {
        get { return m_valid; }
    }

    /// <summary>
    /// Gets the unique ID of this level def.
    /// </summary>
    /// <value>
    /// The unique ID of this level def.
    /// </value>
    public string UID
    {
        get { return m_UID; }
    }

    /// <summary>
    /// Returns the star level reached by the given score, using
    /// the thresholds of the current level mode BrainsssGlobals.CasualMode
    /// </summary>
    /// <returns>
    /// A <see cref="System.Int32"/>
    /// </returns>
    public int GetScoreLevel(int p_score)
    {
        return GetScoreLevel( (float)p_score );
    }

    public int GetScoreLevel(float p_score)
    {
        return GetScoreLevel(p_score, false);
    }

    public int GetScoreLevel(int p_score, bool p_lessIsBetter)
    {
        return GetScoreLevel( (float)p_score, p_lessIsBetter );
    }

    /// <summary>
    /// Negating both sides turns "&gt;=" into "&lt;=" when lower is better. Example: score 40 and
    /// three-star 50 gives -40 &gt;= -50, so the result is 3. A score equal to a threshold earns
    /// that level. Casual mode tops out at 3, the normal mode at 4, and the result is never below
    /// 1.
    /// </summary>
    public int GetScoreLevel(float p_score, bool p_lessIsBetter)
    {
        bool casualMode = BrainsssGlobals.CasualMode;
        float sign = 1;
        if(p_lessIsBetter)
            sign = -1;
        if (casualMode)
        {
            if (p_score * sign >= m_casualThreeStarScore * sign)
                return 3;
            else if (p_score * sign >= m_casualTwoStarScore * sign)
                return 2;
        }
        else
        {
            if (p_score * sign >= m_achievementScore * sign)
                return 4;
            else if (p_score * sign >= m_threeStarScore * sign)
                return 3;
            else if (p_score * sign >= m_twoStarScore * sign)
                return 2;
        }
        return 1;
    }
	
	/// <summary>
	/// Gets the cost of a powerup based on its UID, this is done because each
	/// level can have different powerup costs.
	/// </summary>
	/// <returns>
	/// The powerup cost of 0 if the powerup was not found.
	/// </returns>
	/// <param name='powerup'>
	/// The powerup the attempt to retrieve a cost for
	/// </param>
	public int GetPowerupCost(LevelPowerupDef p_powerup)
	{
		// Matches by UID and takes the first hit. The cost is read from the same position in
		// m_powerupsCosts.
		for (int i = 0; i < m_powerups.Count; i++)
		{
			if (m_powerups[i].UID == p_powerup.UID)
			{
				return m_powerupsCosts[i];
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Gets the index of the given powerup, used when getting the
	/// cost for a level powerup.
	/// </summary>
	/// <param name="p_powerup">The level powerup</param>
	/// <returns>A value greater than 0 if the powerup is valid otherwise -1</returns>
	public int GetPowerupSlot(LevelPowerupDef p_powerup)
	{
		// Returns the position in m_powerups, so the first powerup gives 0.
		for (int i = 0; i < m_powerups.Count; i++)
		{
			if (m_powerups[i].UID == p_powerup.UID)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Returns a list of valid level defs found in the game data.
	/// Note: this function will always return all levels and does
	/// not accept any query parameters.
	/// </summary>
	/// <returns>
	/// A list of valid level defs
	/// </returns>
	public static List<LevelDef> LevelDefs
	{
		// This is null until ParseGameData has run and again after Clear. It does not trigger
		// parsing.
		get { return s_levelDefs; }
	}

	/// <summary>
	/// Clears out all saved data (forcing a repass on next call)
	/// </summary>
	public static void Clear()
	{
		s_gameData = null;
		s_levelDefs = null;
		s_parsedData = false;
		s_parsedUserData = false;
		// Powerup and phase data are reset together with level data. PhaseDef.Add runs in
		// ParseGameData, so a reparse needs the phases reset as well.
		LevelPowerupDef.Clear();
		PhaseDef.Clear();
	}

	/// <summary>
	/// Sets the game data to parse.
	/// </summary>
	/// <param name="inData">The game data.</param>
	public static void SetGameData(List<List<string>> inData)
	{
		s_gameData = inData;
	}
	
	/// <summary>
	/// Appends to GameData
	/// </summary>
	/// <param name="p_data">
	/// The game data.
	/// </param>
	public static void AppendGameData(List<List<string>> p_data)
	{
		if(s_gameData == null)
			s_gameData = new List<List<string>>();
		// This appends to whatever list SetGameData stored, not to a copy.
		s_gameData.AddRange(p_data);
	}
	
	/// <summary>
	/// Parses the game data
	/// </summary>
	public static void ParseGameData()
	{
		if (s_parsedData)
		{
			return;
		}
		// The flag is set before any work, so a nested or later call returns at once, even if this
		// parse throws.
		s_parsedData = true;
		
		// The bundled rows replace any stored data. The user rows are appended after them, so a
		// user row can override a bundled row with the same UID.
		SetGameData( CSVIO.Read("data/levels", 1, 1) );
	
		ParseUserData();

		// Parse all the level data
		s_levelDefs = new List<LevelDef>();
		List<string> passedUIDS = new List<string>();
		for (int i = 0; i < s_gameData.Count; i++)
		{
			LevelDef levelDef = new LevelDef(s_gameData[i]);
			if (levelDef.IsValid == false)
				continue;
				
			// don't add the same UID multiple times
			int uidIndex = passedUIDS.IndexOf(levelDef.UID);
			// passedUIDS grows in step with s_levelDefs, so a UID's index in it is also its index
			// in s_levelDefs. A later duplicate keeps the first slot but takes the newer data:
			// rows A, B, A' give [A', B].
			if (uidIndex == -1)
			{
				s_levelDefs.Add(levelDef);
				passedUIDS.Add(levelDef.UID);
			}
			else
			{
				s_levelDefs[uidIndex] = levelDef;
			}
		}

		 // Set the indexes (in order) of the levels
		for (int i = 0; i < s_levelDefs.Count; i++) 
		{
			// Levels go into phases in list order. m_phaseIndex is the phase's count before Add,
			// so it is 0-based. The phase's stars needed always come from its first level.
			// Example: L1 (0 stars) and L2 (5 stars) in phase 0 get indexes 0 and 1, and the phase
			// needs 0 stars.
			LevelDef def = s_levelDefs[i];
			PhaseDef phaseDef = PhaseDef.Get( def.Phase );
			def.m_phaseIndex = phaseDef.m_levels.Count;
            phaseDef.Add(def);
            phaseDef.m_starsNeeded = phaseDef.m_levels[0].m_starsNeeded;
		}
	}

	/// <summary>
	/// Parses the user data.
	/// </summary>
	public static void ParseUserData()
	{
		if (s_parsedUserData)
		{
			return;
		}
		s_parsedUserData = true;

		string fileToOpen = "levels.csv";
		string encrypted_file_data = SaveGameData.ReadFileData(fileToOpen, string.Empty);
		string decrypted = CryptoHelper.Decrypt(encrypted_file_data);
		
		// The saved file is decrypted and then read with the same arguments as the bundled data.
		List<List<string>> user_data = CSVIO.ReadString(decrypted, 1, 1);
		AppendGameData(user_data);
	}

	/// <summary>
	/// Gets a single level def with the given string, this function call assumes
	/// that the input string is a valid UID.
	/// </summary>
	/// <returns>
	/// The def or null.
	/// </returns>
	/// <param name='inString'>
	/// The string to compare against.
	/// </param>
	public static LevelDef Get(string inString)
	{
		// GetAll parses on first use. Only the first match is returned.
		List<LevelDef> levelDefs = GetAll(inString);
		if (levelDefs.Count == 0)
		{
			return null;
		}
		
		return levelDefs[0];
	}

	/// <summary>
	/// Gets all level defs with the given UIDs, delimited by the CSV_DELIMITER character.
	/// </summary>
	/// <returns>
	/// The list of level defs found with that name.
	/// </returns>
	/// <param name='inString'>
	/// The names of all the level defs.
	/// </param>
	public static List<LevelDef> GetAll(string inString)
	{
		if (!s_parsedData)
		{
			ParseGameData();
		}
		
		if (s_levelDefs == null || s_levelDefs.Count == 0)
		{
			return new List<LevelDef>();
		}
		
		// Results follow the order of the requested UIDs, compared exactly. Parsed UIDs are
		// unique, so each requested UID yields at most one def, and a UID repeated in the input is
		// returned again.
		List<string> levels = CSVHelper.CleanAndSplitString(inString);
		List<LevelDef> levelDefs = new List<LevelDef>();
		for (int i = 0; i < levels.Count; i++)
		{
			foreach (LevelDef levelDef in s_levelDefs)
			{
				if (levelDef.m_UID == levels[i])
				{
					levelDefs.Add(levelDef);
				}
			}
		}

		return levelDefs;
	}
	
	/// <summary>
	/// Gets a null level def
	/// </summary>
	public static LevelDef None
	{
		// Each call builds a new invalid def: stars needed int.MaxValue and type NONE.
		get { return new LevelDef(null); }
	}
	
	public string GetLevelNumberString()
	{
		// Converts both 0-based values to 1-based: phase 0, index 2 gives "1-3".
		return (m_phase+1) + "-" + (m_phaseIndex + 1);
	}
}
