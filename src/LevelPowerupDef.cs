using System;
using System.Collections.Generic;
using MitaRa.IO;

/// <summary>
/// Level powerup definiton.
/// </summary>
public class LevelPowerupDef
{
	/// <summary>
	/// An enumeration that represents the fields in the level powerup def file.
	/// This is useful when reading in the values by hand.
	/// </summary>
	private enum CSV_LevelPowerupDef
	{
		/// <summary>
		/// Each member's value is the column index of that field in a row. ENUM_SIZE (5) is the
		/// minimum column count, so reordering must follow the CSV columns.
		/// </summary>
		UID,
		Description,
		Attribute,
		Amount,
		Icon,
		ENUM_SIZE
	}
	
	/// <summary>
	/// Whether the def is valid.
	/// </summary>
	private bool valid;
	
	/// <summary>
	/// The UID of the powerup def.
	/// </summary>
	private string _UID;
	
	/// <summary>
	/// The description.
	/// </summary>
	private string description;
	
	/// <summary>
	/// The attribute to increase.
	/// </summary>
	private EffectAttribute attribute;
	
	/// <summary>
	/// The amount to modify the attribute by.
	/// </summary>
	private float amount;
	
	/// <summary>
	/// Whether the amount is a percentage or not.
	/// </summary>
	private bool percentage;
	
	/// <summary>
	/// The icon.
	/// </summary>
	private string icon;
	
	/// <summary>
	/// The type of powerup
	/// </summary>
	private BrainsssPowerupType powerupType;
	
	// Where the powerup defs are stored
	private static List<LevelPowerupDef> s_levelPowerupDefs; 
	
	private static List<List<string>> s_gameData; 
	private static bool s_parsedData; 
	private static bool s_parsedUserData; 
	
	/// <summary>
	/// Initializes a new instance of the <see cref="LevelPowerupDef"/> class.
	/// </summary>
	/// <param name='inData'>
	/// The data to initialize the powerup def with.
	/// </param>
	public LevelPowerupDef(List<string> inData)
	{
		// has this powerup def been invalidated?
		valid = true;
		
		// Check for proper inData
		if (inData == null || 
		    inData.Count < (int)CSV_LevelPowerupDef.ENUM_SIZE)
		{
			valid = false;
		}
		
		// We must have a UID that is not empty
		if (valid)
		{
			_UID = inData[(int)CSV_LevelPowerupDef.UID];
		}
		else
		{
			// Empty rather than null, so the Trim check below marks the def invalid without
			// throwing.
			_UID = string.Empty;
		}
		if (_UID.Trim() == string.Empty)
		{
			valid = false;
		}
		
		// Set before the validity branch, so every path leaves a defined type.
		powerupType = BrainsssPowerupType.NONE;

		if (!valid)
		{
			// mark this powerup level def as invalid
			valid = false;
			
			// UID is the delimited list of ids to find things with
			_UID = string.Empty;
			
			// the text to display in the upgrade dialog window
			description = string.Empty;
			
			// the effect attribute we will be adjusting
			attribute = EffectAttribute.NONE;
			
			// the amount we will be adjusting the effect attribute
			// by. if we check percentage true then the attribute
			// will be increased by that percentage (Ex: +5%) otherwise
			// if we are not using a +5% then we adjust by a fixed amount.
			amount = 0;
			percentage = false;
			
			// the icon texture we will be using for this powerup
			icon = string.Empty;
			
			// the type of powerup this is, if we modify the health, speed, or damage
			// then this field will be updated to match those values otherwise
			// it will be none and will be applied just like a regular powerup
			powerupType = BrainsssPowerupType.NONE;

			return;
		}
		
		description = CSVHelper.ParseString(inData[(int)CSV_LevelPowerupDef.Description], ";");
		attribute = CSVHelper.StringToEnum<EffectAttribute>( inData[(int)CSV_LevelPowerupDef.Attribute], true, EffectAttribute.NONE );
		// One cell gives both values. The out flag reports whether the cell was written as a
		// percentage.
		amount = CSVHelper.ParseFloatPercentage( inData[(int)CSV_LevelPowerupDef.Amount], out percentage );
		
		icon = CSVHelper.ParseString( inData[(int)CSV_LevelPowerupDef.Icon], ";" );
		
		// Only these three attributes map to a scale type. Every other attribute stays NONE.
		if (attribute == EffectAttribute.MaxHealth)
		{
			powerupType = BrainsssPowerupType.HealthScale;
		}
		else if (attribute == EffectAttribute.MaxSpeed)
		{
			powerupType = BrainsssPowerupType.SpeedScale;
		}
		else if (attribute == EffectAttribute.DamageScale)
		{
			powerupType = BrainsssPowerupType.DamageScale;
		}
	}
	
	///////////////////////////////////////////////////////////////////////////
	// Members
	///////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// Gets a value indicating whether this level powerup manager is valid.
	/// </summary>
	/// <value>
	/// <c>true</c> if valid; otherwise, <c>false</c>.
	/// </value>
	public bool IsValid
	{
		get { return valid; }
	}
	
	/// <summary>
	/// Gets the UID.
	/// </summary>
	/// <value>
	/// The UID.
	/// </value>
	public string UID
	{
		get { return _UID; }	
	}
	
	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <value>
	/// The description.
	/// </value>
	public string Description
	{
		get { return description; }
	}
	
	/// <summary>
	/// Gets the effect attribute for this level powerup.
	/// </summary>
	/// <value>
	/// The effect attribute.
	/// </value>
	public EffectAttribute Attribute
	{
		get { return attribute; }
	}
	
	/// <summary>
	/// Gets the amount to adjust the effect value by.
	/// </summary>
	/// <value>
	/// The amount.
	/// </value>
	public float Amount
	{
		get { return amount; }
	}
	
	/// <summary>
	/// Gets a value indicating whether the amount represents a percentage.
	/// </summary>
	/// <value>
	/// <c>true</c> if percentage; otherwise, <c>false</c>.
	/// </value>
	public bool Percentage
	{
		get { return percentage; }
	}
	
	/// <summary>
	/// Gets the icon.
	/// </summary>
	/// <value>
	/// The icon.
	/// </value>
	public string Icon
	{
		get { return icon; }
	}

	/// <summary>
	/// Gets the type of powerup this is, Health, Damage, Speed, Special
	/// </summary>
	public BrainsssPowerupType PowerupType
	{
		get { return powerupType; }
	}
	
	/// <summary>
	/// Clears out all saved data (forcing a repass on next call)
	/// </summary>
	public static void Clear()
	{
		s_gameData = null;
		s_levelPowerupDefs = null;
		s_parsedData = false;
		s_parsedUserData = false;
	}

	/// <summary>
	/// Sets the game data to parse.
	/// </summary>
	/// <param name="inString">The game data.</param>
	public static void SetGameData(List<List<string>> inString)
	{
		s_gameData = inString;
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
		s_parsedData = true;
		
		// The bundled rows replace any stored data, then user rows are appended. A later row with
		// the same UID replaces the earlier def in place, keeping its position.
		SetGameData( CSVIO.Read("data/levelPowerups", 1, 1) );
		
		ParseUserData();
		
		// Parse all the level data
		s_levelPowerupDefs = new List<LevelPowerupDef>();
		List<string> passedUIDS = new List<string>();
		for (int i = 0; i < s_gameData.Count; i++)
		{
			LevelPowerupDef levelPowerupDef = new LevelPowerupDef(s_gameData[i]);
			if (levelPowerupDef.IsValid == false)
				continue;
				
			// don't add the same UID multiple times
			int uidIndex = passedUIDS.IndexOf(levelPowerupDef.UID);
			if (uidIndex == -1)
			{
				s_levelPowerupDefs.Add(levelPowerupDef);
				passedUIDS.Add(levelPowerupDef.UID);
			}
			else
			{
				s_levelPowerupDefs[uidIndex] = levelPowerupDef;
			}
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
		
		string fileToOpen = "levelPowerups.csv";
		string encrypted_file_data = SaveGameData.ReadFileData(fileToOpen, string.Empty);
		string decrypted = CryptoHelper.Decrypt(encrypted_file_data);
		
		List<List<string>> user_data = CSVIO.ReadString(decrypted, 1, 1);
		AppendGameData(user_data);	
	}
	
	/// <summary>
	/// Gets a single level powerup manager with the given string, this function call assumes
	/// that the input string is a valid UID.
	/// </summary>
	/// <returns>
	/// The def or null.
	/// </returns>
	/// <param name='inString'>
	/// The string to compare against.
	/// </param>
	public static LevelPowerupDef Get(string inString)
	{
		List<LevelPowerupDef> levelDefs = GetAll(inString);
		if (levelDefs.Count == 0)
		{
			return null;
		}
		
		return levelDefs[0];
	}
	
	/// <summary>
	/// Gets all level powerup def with the given UIDs, delimited by the CSV_DELIMITER character.
	/// </summary>
	/// <returns>
	/// The list of level powerup defs found with that name.
	/// </returns>
	/// <param name='inString'>
	/// The names of all the level powerup def.
	/// </param>
	public static List<LevelPowerupDef> GetAll(string inString)
	{
		if (!s_parsedData)
		{
			ParseGameData();
		}
		
		if (s_levelPowerupDefs == null || s_levelPowerupDefs.Count == 0)
		{
			return new List<LevelPowerupDef>();
		}
		
		List<string> levels = CSVHelper.CleanAndSplitString(inString);
		List<LevelPowerupDef> defs = new List<LevelPowerupDef>();
		for (int i = 0; i < levels.Count; i++)
		{
			// Blank entries are skipped without a warning.
			if(levels[i].Trim().Length == 0)
				continue;
			bool found = false;
			foreach (LevelPowerupDef levelPowerupDef in s_levelPowerupDefs)
			{
				// The match is exact and stops at the first hit. An unknown UID is logged and left
				// out, so the result can be shorter than the request while keeping the request's
				// order.
				if (levelPowerupDef._UID == levels[i])
				{
					defs.Add(levelPowerupDef);	
					found = true;
					break;
				}
			}
			if(found == false) {
				GlobalDebug.LogWarning("No Powerup \""+levels[i]+"\" found!");
			}
		}
		
		return defs;
	}
}
