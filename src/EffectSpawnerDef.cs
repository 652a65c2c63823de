/*
 * Builds EffectSpawnerDef objects from the "data/effectSpawners" CSV and from a decrypted per-user
 * file, and serves them by UID. The first Get triggers ParseGameData. That method reads the game
 * rows, appends the user rows through ParseUserData, then turns every valid row into a def. A
 * later row with the same UID replaces an earlier one, so user rows override game rows. Get splits
 * its argument with CSVHelper.CleanAndSplitString and returns the matching defs in request order,
 * logging a warning for each unknown name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MitaRa.IO;

public class EffectSpawnerDef
{
	private enum CSVIndex
	{
		UID = 0,
		SourceSpawn,
		DestSpawn,
		DelaySourceDist,
		DelayDestDist,
		LifetimeSourceDist,
		LifetimeDestDist,
		SourceLookatDest,
		DestLookatSource,
		
		ENUM_SIZE
	}
	
	private bool valid;
	private string _UID;
	
	private string sourceSpawn;
	private string destSpawn;
	private bool delaySourceDist;
	private bool delayDestDist;
	private bool lifetimeSourceDist;
	private bool lifetimeDestDist;
	private LookatType sourceLookatDest;
	private LookatType destLookatSource;
	
	/// <summary>
	/// Defs built from s_gameData, one per UID in first-seen order; null until ParseGameData runs.
	/// </summary>
	private static List<EffectSpawnerDef> s_effectSpawnerDefs;
	/// <summary>
	/// Raw rows, with the game data first and the user rows appended after it.
	/// </summary>
	private static List<List<string>> s_gameData;

	/// <summary>
	/// Separate guards for the whole parse and for the user file; each is set before its work, so
	/// repeat calls return at once.
	/// </summary>
	private static bool s_parsedData = false;
	private static bool s_parsedUserData = false;
	
	
	/// <summary>
	/// A row is invalid when it is null, has fewer than ENUM_SIZE cells or has a blank UID. An
	/// invalid def keeps empty spawn paths, false flags and LookatType.None, and ParseGameData
	/// skips it.
	/// </summary>
	public EffectSpawnerDef ( List<string> inData )
	{
		valid = true;
		if ( inData == null || inData.Count < (int)CSVIndex.ENUM_SIZE ) 
			valid = false;
		
		_UID = valid ? inData [ (int)CSVIndex.UID ] : string.Empty;
		if ( _UID.Trim() == string.Empty )
			valid = false;
		
		if ( !valid )
		{
			valid = false;
			_UID = string.Empty;
			sourceSpawn = string.Empty;
			destSpawn = string.Empty;
			
			delaySourceDist = false;
			delayDestDist = false;
			lifetimeSourceDist = false;
			lifetimeDestDist = false;
			sourceLookatDest = LookatType.None;
			destLookatSource = LookatType.None;
			return;
		}
		
		sourceSpawn = CSVHelper.ParseString ( 
			inData[(int)CSVIndex.SourceSpawn]
		 );
		
		
		destSpawn = CSVHelper.ParseString ( 
			inData[(int)CSVIndex.DestSpawn]
		 );
		
		delaySourceDist = CSVHelper.ParseBool ( 
			inData[(int)CSVIndex.DelaySourceDist]
		 );
		
		delayDestDist = CSVHelper.ParseBool ( 
			inData[(int)CSVIndex.DelayDestDist]
		 );
		
		lifetimeSourceDist = CSVHelper.ParseBool ( 
			inData[(int)CSVIndex.LifetimeSourceDist]
		 );
		
		lifetimeDestDist = CSVHelper.ParseBool ( 
			inData[(int)CSVIndex.LifetimeDestDist]
		 );
		
		sourceLookatDest = CSVHelper.StringToEnum<LookatType> ( 
			inData[(int)CSVIndex.SourceLookatDest],
			true,
			LookatType.None
		 );
		 
		 destLookatSource = CSVHelper.StringToEnum<LookatType> ( 
			inData[(int)CSVIndex.DestLookatSource],
			true,
			LookatType.None
		 );
	}
	
	public bool IsValid
	{
		get { return valid; }
	}
	
	public string UID
	{
		get { return _UID; }
	}
	
	public string SourceSpawn
	{
		get { return sourceSpawn; }
	}
	
	public string DestSpawn
	{
		get { return destSpawn; }
	}
	
	public bool DelaySourceDist
	{
		get { return delaySourceDist; }
	}
	
	public bool DelayDestDist
	{
		get { return delayDestDist; }
	}
	
	public bool LifetimeSourceDist
	{
		get { return lifetimeSourceDist; }
	}
	
	public bool LifetimeDestDist
	{
		get { return lifetimeDestDist; }
	}
	
	public LookatType SourceLookatDest
	{
		get { return sourceLookatDest; }
	}
	
	public LookatType DestLookatSource
	{
		get { return destLookatSource; }
	}
	
	public static void SetGameData ( List<List<string>> inString )
	{
		s_gameData = inString;
	}
	
	public static void AppendGameData ( List<List<string>> p_data )
	{
		if ( s_gameData == null ) 
			s_gameData = new List<List<string>>();
		
		s_gameData.AddRange ( p_data );
	}
	
	public static void ParseGameData()
	{
		if ( s_parsedData )
		{
			return;
		}
		s_parsedData = true;
		
		SetGameData (
			CSVIO.Read (
				"data/effectSpawners",
				1,
				1
			)
		 );
		
		ParseUserData ( );
		
		
		s_effectSpawnerDefs = new List<EffectSpawnerDef>();
		List<string> uids = new List<string>();
		
		// Invalid rows are dropped; for rows A, B, A' with A and A' sharing a UID, the list ends
		// as A', B.
		for ( int i = 0; i < s_gameData.Count; i++ )
		{
			EffectSpawnerDef newDef = new EffectSpawnerDef ( s_gameData[i] );
			
			if ( !newDef.IsValid )
				continue;
			
			// uids holds UIDs at the same indices as s_effectSpawnerDefs, so a duplicate
			// overwrites the earlier entry in place and keeps its position.
			int locatedIndex = uids.IndexOf ( newDef.UID );
			
			if ( locatedIndex == -1 )
			{
				s_effectSpawnerDefs.Add ( newDef );
				uids.Add( newDef.UID );
			}
			else
			{
				s_effectSpawnerDefs[locatedIndex] = newDef;
			}
		}
	}
	
	public static void ParseUserData ( )
	{
		if ( s_parsedUserData )
		{
			return;
		}
		s_parsedUserData = true;
		
		string userFilename = "effectSpawners.csv";
		
		// The user file is decrypted before being parsed as CSV text; its rows are appended, so
		// they can override game rows with the same UID.
		string raw = CryptoHelper.Decrypt ( SaveGameData.ReadFileData(userFilename,string.Empty) );

		AppendGameData (
			CSVIO.ReadString (raw,1,1)
		 );

	}

	
	/// <summary>
	/// Returns an empty list when nothing was parsed. Each requested UID is matched by exact,
	/// case-sensitive comparison against the first def with that UID, so results follow request
	/// order and a repeated UID appears twice.
	/// </summary>
	public static List<EffectSpawnerDef> Get( string inString )
	{
		if ( !s_parsedData ) 
			 ParseGameData();
		
		if ( s_effectSpawnerDefs == null || s_effectSpawnerDefs.Count == 0 ) 
			return new List<EffectSpawnerDef>();
		
		List<string> loadStrings = CSVHelper.CleanAndSplitString ( inString );
		List<EffectSpawnerDef> retValue = new List<EffectSpawnerDef>();

		for ( int i = 0; i < loadStrings.Count; i++ )
		{
			bool foundSpawner = false;
			
			foreach(EffectSpawnerDef eachSpawner in s_effectSpawnerDefs)
			{
				if( eachSpawner._UID == loadStrings[i] )
				{
					retValue.Add ( eachSpawner );
					foundSpawner = true;
					break;
				}
			}
			
			if ( !foundSpawner )
			{
				GlobalDebug.LogWarning("No effectSpawner \"" + loadStrings[i] + "\" found!" );
			}
		}
		
		return retValue;
	}
}	
