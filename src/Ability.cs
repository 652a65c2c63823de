using System.Collections.Generic;
using MitaRa.IO;
using System;
using UnityEngine;

/// <summary>
/// GetIndicies uses x as the start index of the enclosed text and y as its length.
/// </summary>
public class Point2DInt
{
	public int x;
	public int y;

	public Point2DInt(int inX, int inY)
	{
		x = inX;
		y = inY;
	}
}

/// <summary>
/// StateFilter is a wrapper class around a list of m_states allowing for exclusive and inclusive behaviour.
/// @warning only tested for game state.
/// </summary>
public class StateFilter
{
	private bool inclusion;
	private List<string> states;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="StateFilter"/> class.
	/// </summary>
	/// <param name="inStates">Where the state filter holds a private list of these valid/invalid states.</param>
	/// <param name="inInclusion">If set to <c>true</c> this is inclusive, otherwise it is exclusive.</param>
	public StateFilter(List<string> inStates, bool inInclusion)
	{
		// Keeps the caller's list, so later changes to it, or through States, change the filter.
		states = inStates;
		inclusion = inInclusion;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="StateFilter"/> class.
	/// </summary>
	/// <param name="inStates">Where the state filter holds a private list of these valid/invalid states.</param>
	public StateFilter(List<string> inStates) : this(inStates, false) {}

	/// <summary>
	/// Initializes a new instance of the <see cref="StateFilter"/> class just wrapping List<string>(static version).
	/// </summary>
	/// <param name="inStates">Where the state filter holds a private list of these valid/invalid states.</param>
	/// <param name="inInclusion">If set to <c>true</c> this is inclusive, otherwise it is exclusive.</param>
	public StateFilter(string[] inStates, bool inInclusion) : this(new List<string>(inStates), inInclusion) {}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="StateFilter"/> class.
	/// </summary>
	/// <param name="inStates">Where the state filter holds a private list of these valid/invalid states.</param>
	public StateFilter(string[] inStates) : this(inStates, false) {}

	public bool IsExclude{ get{ return !inclusion; } }
	public bool IsInclude{ get{ return inclusion; } }
	
	public List<string> States{ get{ return states; } }

	/// <summary>
	/// Checks the m_state against the internal m_states.
	/// </summary>
	/// <returns><c>true</c>, if m_state is Valid, <c>false</c> otherwise.</returns>
	/// <param name="state">In m_state.</param>
	public bool StateValid(string state)
	{
		// A null or empty list accepts every state in either mode. Matching is exact and
		// case-sensitive.
		if(NullHelper.IsNull(States) || States.Count == 0)
			return true;
		
		int i = States.IndexOf(state);

		if(IsInclude && i == -1)
			return false;

		if(IsExclude && i != -1)
			return false;

		return true;
	}
}

public class Ability
{
	private string _UID;
	private float staminaCost;
	private float cooldown;
	private float lastTriggered;
	private AbilityType type = AbilityType.NONE;
	private List<string> m_targetFilter;
	private float minDistance, maxDistance, maxEffectDistance;
	private StateFilter stateFilter;
	private bool simultaneous;
	
	private string audioClips;	// CSV string of audioclips that we can play
	private string animationName; // AnimationName to play

	private List<Effect> effects;
	private List<EffectSpawner> effectSpawners;
	
	private static List<Ability> abilities;
	
	public Ability(AbilityDef inDef)
	{
		_UID = inDef.UID;
		staminaCost = inDef.StaminaCost;
		cooldown = inDef.CoolDown;
		type = inDef.Type;
		m_targetFilter = inDef.m_targetFilter;
		minDistance = inDef.MinDistance;
		maxDistance = inDef.MaxDistance;
		maxEffectDistance = inDef.MaxEffectDistance;
		stateFilter = inDef.StateFilter;
		effects = Effect.GetBase(inDef.Effects);
		simultaneous = inDef.Simultaneous;
		effectSpawners = EffectSpawner.GetBase(inDef.EffectSpawners);
		
		audioClips = inDef.AudioClips;
		animationName = inDef.AnimationName;
	}

	/// <summary>
	/// Effect and spawner lists are copied into new lists holding the same elements, while the
	/// target and state filters are shared. lastTriggered is not copied, so the copy starts with
	/// its own timer.
	/// </summary>
	public Ability(Ability inAbility)
	{
		_UID = inAbility._UID;
		staminaCost = inAbility.staminaCost;
		cooldown = inAbility.cooldown;
		type = inAbility.type;
		m_targetFilter = inAbility.TargetFilter;
		minDistance = inAbility.minDistance;
		maxDistance = inAbility.maxDistance;
		maxEffectDistance = inAbility.maxEffectDistance;
		stateFilter = inAbility.stateFilter;
		effects = new List<Effect>(inAbility.effects);
		simultaneous = inAbility.simultaneous;
		effectSpawners = new List<EffectSpawner>(inAbility.effectSpawners);
		
		audioClips = inAbility.audioClips;
		animationName = inAbility.animationName;
	}
	
	public string UID{ get{ return _UID; } }
	
	public float Cooldown{ get{ return cooldown; } }
	
	/// <summary>
	/// A zero or negative cost counts as no stamina cost.
	/// </summary>
	public bool CostsStamina{ get{ return StaminaCost > 0; } }
	
	public bool Simultaneous{ get{ return simultaneous; } }
	
	public float StaminaCost{ get{ return staminaCost; } }
	
	public AbilityType Type{ get{ return type; } }
	
	public List<string> TargetFilter{ get{return m_targetFilter; } }
	
	public float MinDistance{ get{ return minDistance; } }
	public float MaxDistance{ get{ return maxDistance; } }
	public float MaxEffectDistance{ get { return maxEffectDistance; } }
	
	public List<Effect> Effects{ get{ return effects; } }

	public List<EffectSpawner> EffectSpawners{ get { return effectSpawners; } }
	
	public string AudioClips {get{ return audioClips; }}
	public string AnimationName {get{ return animationName; }}

	/// <summary>
	/// Gets a value indicating whether this instance is ready (has no cooldown).
	/// </summary>
	/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
	public bool IsReady{ get{
		// Ready once Time.time reaches lastTriggered + cooldown: triggered at 10 with cooldown
		// 2.5, it is ready from 12.5. A never-triggered ability has lastTriggered 0, so it waits
		// until game time passes the cooldown.
		if(Time.time < lastTriggered + Cooldown)
			return false;
		return true;
	} }
	
	/// <summary>
	/// Returns true for a valid m_state.
	/// </summary>
	/// <param name="state">State.</param>
	public bool StateValid(string state)
	{
		// With no state filter, every state is valid.
		if(NullHelper.IsNull(stateFilter))
			return true;
		
		return stateFilter.StateValid(state);
	}

	public List<Effect> Trigger()
	{
		if ( !IsReady )
			return new List<Effect>();

		lastTriggered = Time.time;
		// Returns the ability's own effects list, not a copy. An empty new list means it is still
		// cooling down.
		return effects;
	}
	
	public static Ability GetInstance(AbilityDef inDef)
	{
		return new Ability(inDef);
	}
	
	public static Ability GetBase(AbilityDef inDef)
	{
		if(abilities == null)
			abilities = new List<Ability>();
		
		for(int i = 0; i < abilities.Count; i++)
		{
			// The first Ability built for a UID is returned for every later def with that UID,
			// even if the def differs. All holders share its cooldown timer; GetInstance gives an
			// independent one.
			if(abilities[i]._UID.Equals( inDef.UID ))
				return abilities[i];
		}
		
		Ability output = new Ability(inDef);
		abilities.Add(output);
		
		return output;
	}

	public static List<Ability> GetInstance(List<AbilityDef> inDefs)
	{
		List<Ability> output = new List<Ability>();
		for(int i = 0; i < inDefs.Count; i++)
		{
			output.Add(GetInstance(inDefs[i]));
		}
		return output;
	}
	
	public static List<Ability> GetBase(List<AbilityDef> inDefs)
	{
		List<Ability> output = new List<Ability>();
		for(int i = 0; i < inDefs.Count; i++)
		{
			output.Add(GetBase(inDefs[i]));
		}
		return output;
	}

	/// <summary>
	/// Removes the double lines so we don't indent unnecessarily.
	/// </summary>
	/// <returns>The modded string.</returns>
	/// <param name="inString">The string dirty of paddin'.</param>
	public static string RemoveDoubleLines(string inString)
	{
		// Replace makes a single non-overlapping pass, so "\n\n\n" becomes "\n\n". The loop
		// repeats until no pair is left.
		while(inString.IndexOf("\n\n") != -1)
		{
			inString = inString.Replace("\n\n", "\n");
		}
		return inString;
	}

	/// <summary>
	/// Gets the indicies of the in-string.
	/// </summary>
	/// <returns>List of points with x=start-index,y=end-index.</returns>
	/// <param name="source">The source string.</param>
	/// <param name="open">The open string delimiter ie: "{".</param>
	/// <param name="close">The close string delimiter ie: "}"</param>
	public static List<Point2DInt> GetIndicies(string source, string open, string close)
	{
		string objectValues = string.Empty;
		return GetIndicies(source, open, close, false, ref objectValues);
	}

	/// <summary>
	/// Gets the indicies of the in-string.
	/// </summary>
	/// <returns>List of points with x=start-index,y=end-index.</returns>
	/// <param name="source">The source string.</param>
	/// <param name="open">The open string delimiter ie: "{".</param>
	/// <param name="close">The close string delimiter ie: "}"</param>
	public static List<Point2DInt> GetIndicies(string source, string open, string close, ref string objectValues)
	{
		return GetIndicies(source, open, close, true, ref objectValues);
	}

	/// <summary>
	/// Gets the indicies of the in-string.
	/// </summary>
	/// <returns>List of points with x=start-index,y=end-index.</returns>
	/// <param name="source">The source string.</param>
	/// <param name="open">The open string delimiter ie: "{".</param>
	/// <param name="close">The close string delimiter ie: "}"</param>
	public static List<Point2DInt> GetIndicies(string source, string open, string close, bool getValues, ref string objectValues)
	{
		List<Point2DInt> output = new List<Point2DInt>();

		int i = 0;
		while(i != -1)
		{
			i = source.IndexOf( open , i );
			if(i == -1)
			{
				// -1 index not found according to http://msdn.microsoft.com/en-us/library/system.string.indexof.aspx
				break;
			}
			
			int index_start = i + open.Length;
			
			// The next open search resumes from this close, so matches never overlap. A nested
			// open becomes part of the first match's text: "{a{b}}" yields "a{b".
			i = source.IndexOf( close , i + open.Length );
			if(i == -1)
			{
				// An open with no matching close leaves i at -1, which ends the loop without
				// recording that open.
				continue;
			}
			
			// y is the length of the enclosed text, not an end index. For "a{bc}d", start is 2 and
			// close is found at 4, so y = 4 - 2 = 2.
			int index_end = i - index_start;
			
			output.Add( new Point2DInt(index_start, index_end) );
		}

		if (getValues)
		{
			objectValues = source;

			// Removing from the last match backwards keeps the indices of earlier matches valid
			// while the string shrinks.
			for (int j = output.Count - 1; j >= 0; j--)
			{
				// Each removal spans the open delimiter, the enclosed text and the close delimiter.
				// For "a{bc}d" the point is (2, 2), so Remove(1, 4) leaves "ad".
				objectValues = objectValues.Remove(output[j].x - open.Length, output[j].y + open.Length + close.Length);
			}
		}

		return output;
	}
	
	/// <summary>
	/// Parses the type filter .
	/// </summary>
	/// <returns>The type filter.</returns>
	/// <param name="inString">In-passed string.</param>
	public static List<string> ParseTypeFilter(string inString)
	{
		inString = inString.Trim();
		
		// Quotes are trimmed from both ends and empty entries are dropped, so "\"a;;b\"" gives a
		// and b.
		string[] inStrings = inString.Trim("\"".ToCharArray()).Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		
		List<string> output = new List<string>(inStrings);
		
		return output;
	}
	
	/// <summary>
	/// Parses the m_state filter using prefix '!' for exclusive.
	/// </summary>
	/// <returns>The m_state filter.</returns>
	/// <param name="inString">In string.</param>
	public static StateFilter ParseStateFilter(string inString)
	{
		inString = inString.Trim().Trim('"');
		
		bool inclusion = false;
		if(inString != string.Empty)
		{
			// Without a leading '!' the filter is inclusive. "!Dead;Stunned" gives an exclusive
			// filter of Dead and Stunned.
			if(!inString[0].Equals('!'))
				inclusion = true;
		}
		
		string[] inStrings = inString.Trim(new char[]{'!', '"'}).Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		
		// An empty list is forced exclusive; StateValid accepts everything for an empty list
		// either way.
		if(inStrings.Length == 0)
		{
			inclusion = false;
		}
		
		return new StateFilter(inStrings, inclusion);
	}
}

/// <summary>
/// Subject to revision
/// 
/// Ability definition.
/// </summary>
public class AbilityDef
{
	private bool valid = true;
	
	private string _UID;
	private float coolDown, staminaCost;
	private AbilityType type;
	public List<string> m_targetFilter;
	private float minDistance;
	private float maxDistance;
	private float maxEffectDistance;
	private StateFilter stateFilter;
	private bool simultaneous = false;
	
	private string audioClips; // CSV string of audioclips to play
	private string animationName; // Single animation to play

	private List<EffectDef> effects;
	private List<EffectSpawnerDef> effectSpawners;

	private static List<AbilityDef> s_abilityDefs = null;
	
	private static List<List<string>> s_gameData = null;

	private static bool s_parsedData = false;
	private static bool s_parsedUserData = false;

	public AbilityDef(List<string> inData)
	{
		// A row needs all 14 columns. A null or short row is marked invalid before any column is
		// read.
		if(inData == null || inData.Count < (int)CSV_AbilityDef.ENUM_SIZE)
		{
			valid = false;
		}
		
		//				0		1			2			3			4			5			6				7				8			9				10				11				12			13
		// AbilityDef	UID,	CoolDown,	StaminaCost,type,		m_TargetFilter, MinDistance,MaxDistance,	MaxEffectDistance,m_StateFilter,Effects,	Simultaneous,	Effect_Spawners,audio_clips,animation
		
		_UID = valid ? inData[(int)CSV_AbilityDef.UID] : string.Empty;
		// A blank UID also makes the row invalid. Invalid defs get neutral defaults and are
		// skipped by ParseGameData.
		if(_UID.Trim() == string.Empty)
		{
			valid = false;
		}

		if(!valid)
		{
			valid = false;
			_UID = string.Empty;
			coolDown = 0f;
			staminaCost = 0f;
			type = AbilityType.NONE;
			m_targetFilter = new List<string>();
			minDistance = 0f;
			maxDistance = 0f;
			maxEffectDistance = 0f;
			stateFilter = new StateFilter(new string[0]);
			effects = new List<EffectDef>();
			simultaneous = false;
			effectSpawners = new List<EffectSpawnerDef>();
			audioClips = string.Empty;
			animationName = string.Empty;
			return;
		}

		coolDown = CSVHelper.ParseFloat(inData[(int)CSV_AbilityDef.CoolDown]);
		staminaCost = CSVHelper.ParseFloat(inData[(int)CSV_AbilityDef.StaminaCost]);
		type = CSVHelper.StringToEnum<AbilityType>(inData[(int)CSV_AbilityDef.Type], true, AbilityType.NONE);
		m_targetFilter = Ability.ParseTypeFilter(inData[(int)CSV_AbilityDef.TargetFilter]);
		
		minDistance = CSVHelper.ParseFloat(inData[(int)CSV_AbilityDef.MinDistance]);
		maxDistance = CSVHelper.ParseFloat(inData[(int)CSV_AbilityDef.MaxDistance]);
		maxEffectDistance = CSVHelper.ParseFloat(inData[(int)CSV_AbilityDef.MaxEffectDistance]);
		simultaneous = CSVHelper.ParseBool(inData[(int)CSV_AbilityDef.Simultaneous]);

		audioClips = CSVHelper.ParseString(inData[(int)CSV_AbilityDef.AudioClips]);
		animationName = CSVHelper.ParseString(inData[(int)CSV_AbilityDef.AnimationName]);

		stateFilter = Ability.ParseStateFilter(inData[(int)CSV_AbilityDef.StateFilter]);
		effects = EffectDef.Get(inData[(int)CSV_AbilityDef.Effects]);

		effectSpawners = EffectSpawnerDef.Get( inData[(int)CSV_AbilityDef.EffectSpawners] );
	}
	
	public bool IsValid { get { return valid; } }
	
	public string UID {get{ return _UID; } }
	public float CoolDown{ get{ return coolDown; } }
	public float StaminaCost { get{ return staminaCost; } }
	public AbilityType Type{ get{ return type; } }
	public float MinDistance { get{ return minDistance; } }
	public float MaxDistance{ get{ return maxDistance; } }
	public float MaxEffectDistance { get { return maxEffectDistance; } }
	public StateFilter StateFilter{ get{ return stateFilter; } }
	
	public List<EffectDef> Effects {get{ return effects; } }

	public bool Simultaneous { get{ return simultaneous; } }

	public List<EffectSpawnerDef> EffectSpawners {get{ return effectSpawners; } }
	
	public string AudioClips {get{ return audioClips; } }
	public string AnimationName {get{ return animationName; } }

	public static void SetGameData(List<List<string>> inString)
	{
		s_gameData = inString;
	}
	
	public static void AppendGameData(List<List<string>> p_data)
	{
		if(s_gameData == null)
		{
			s_gameData = new List<List<string>>();
		}
		s_gameData.AddRange(p_data);
	}
	
	public static void ParseGameData()
	{
		if (s_parsedData)
			return;
		
		// Set before any reading, so parsing runs at most once, even if it throws partway.
		s_parsedData = true;

		// Find all files in the folder
		SetGameData( CSVIO.Read("data/abilities", 1, 1) );
		// Must come after SetGameData, which replaces the whole list. User rows are appended after
		// bundled rows, so they win on duplicate UIDs.
		ParseUserData();

		s_abilityDefs = new List<AbilityDef>();

		List<string> uids = new List<string>();
		for(int i = 0; i < s_gameData.Count; i++)
		{
			AbilityDef def = new AbilityDef( s_gameData[i] );

			if(!def.IsValid)
				continue;

			int duplicateIndex = uids.IndexOf( def.UID );
			if(duplicateIndex == -1) {
				s_abilityDefs.Add(def);
				uids.Add(def.UID);
			} else {
				// A later row with an existing UID replaces the earlier def in place and keeps its
				// original position. uids stays index-aligned with s_abilityDefs because both grow
				// together.
				s_abilityDefs[duplicateIndex] = def;
			}
		}
	}
	
	public static void ParseUserData()
	{
		if (s_parsedUserData)
			return;
		
		s_parsedUserData = true;
		
		string file_name = "abilities.csv";
		string systemData = CryptoHelper.Decrypt(SaveGameData.ReadFileData(file_name, string.Empty));
		
		AppendGameData(CSVIO.ReadString( systemData, 1, 1 ));
	}
	
	// Gets instances of m_AbilityDefs from the string ';' delimited UID's in CSV instance
	public static List<AbilityDef> Get(string inString)
	{
		if(!s_parsedData)
			ParseGameData();
		
		if(s_abilityDefs == null || s_abilityDefs.Count == 0)
		{
			return new List<AbilityDef>();
		}
		
		List<string> inStrings = CSVHelper.CleanAndSplitString(inString);
		
		List<AbilityDef> output = new List<AbilityDef>();
		for(int i = 0; i < inStrings.Count; i++)
		{
			bool found = false;
			foreach (AbilityDef ability in s_abilityDefs)
			{
				// The UID match is exact and case-sensitive. Unknown UIDs are logged and skipped,
				// and a UID repeated in the input is returned each time.
				if (ability._UID == inStrings[i])
				{
					output.Add (ability);
					found = true;
					break;
				}
			}
			
			if(!found)
			{
				GlobalDebug.LogWarning("[Ability] No ability \"" + inStrings[i] + "\" found!");
			}
		}
		
		return output;
	}
	
	public static AbilityType StringToType(string inString)
	{
		// Unlike the constructor's parse, there is no fallback here: Enum.Parse throws
		// ArgumentException for an unknown name.
		return (AbilityType)Enum.Parse( typeof(AbilityType), inString );
	}
}
