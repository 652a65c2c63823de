/*
 * Holds the runtime form of an effect spawner definition, with its source and destination prefabs
 * loaded from Resources at construction, plus static string helpers. GetBase caches one spawner
 * per UID, while GetInstance builds a fresh one from the def on each call. The copy constructor
 * shares the already loaded prefabs. GetIndicies locates spans between two delimiters in a string,
 * and ParseStateFilter turns a semicolon list into a StateFilter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectSpawner
{
	private string _UID;
	
	private GameObject sourceSpawn;
	private GameObject destSpawn;
	private bool delaySourceDist;
	private bool delayDestDist;
	private bool lifetimeSourceDist;
	private bool lifetimeDestDist;
	private LookatType sourceLookatDest;
	private LookatType destLookatSource;
	
	private static List<EffectSpawner> s_effectSpawners;
	
	/// <summary>
	/// An empty path leaves that prefab null, as does a path with no GameObject asset under
	/// Resources.
	/// </summary>
	public EffectSpawner ( EffectSpawnerDef inDef )
	{
		_UID = inDef.UID;
		if ( inDef.SourceSpawn != string.Empty )
			sourceSpawn = Resources.Load ( inDef.SourceSpawn, typeof ( GameObject ) ) as GameObject;
		
		if ( inDef.DestSpawn != string.Empty )
			destSpawn = Resources.Load ( inDef.DestSpawn, typeof ( GameObject ) ) as GameObject;
			
		delaySourceDist = inDef.DelaySourceDist;
		delayDestDist = inDef.DelayDestDist;
		lifetimeSourceDist = inDef.LifetimeSourceDist;
		lifetimeDestDist = inDef.LifetimeDestDist;
		
		sourceLookatDest = inDef.SourceLookatDest;
		destLookatSource = inDef.DestLookatSource;
	}
	
	/// <summary>
	/// Copies field by field, so both spawners share the same loaded prefab objects.
	/// </summary>
	public EffectSpawner ( EffectSpawner inSpawner )
	{
		_UID = inSpawner._UID;
		
		sourceSpawn = inSpawner.sourceSpawn;
		destSpawn = inSpawner.destSpawn;
		
		delaySourceDist = inSpawner.delaySourceDist;
		delayDestDist = inSpawner.delayDestDist;
		lifetimeSourceDist = inSpawner.lifetimeSourceDist;
		lifetimeDestDist = inSpawner.lifetimeDestDist;
		
		sourceLookatDest = inSpawner.sourceLookatDest;
		destLookatSource = inSpawner.destLookatSource;
	}
	
	public string UID
	{
		get { return _UID; }
	}
	
	public GameObject SourceSpawn
	{
		get { return sourceSpawn; }
	}
	
	public GameObject DestSpawn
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
	
	/// <summary>
	/// Unlike GetBase this skips the cache and loads the prefabs from Resources again on each call.
	/// </summary>
	public static EffectSpawner GetInstance ( EffectSpawnerDef inDef )
	{
		return new EffectSpawner ( inDef );
	}
	
	/// <summary>
	/// Linear search by UID; the first spawner built for a UID is returned for every later def with
	/// that UID.
	/// </summary>
	public static EffectSpawner GetBase ( EffectSpawnerDef inDef )
	{
		if ( s_effectSpawners == null )
		{
			s_effectSpawners = new List<EffectSpawner> ( );
		}
		for ( int i = 0; i < s_effectSpawners.Count; i++ )
		{
			if  ( s_effectSpawners[i]._UID.Equals ( inDef.UID ) ) return s_effectSpawners[i];
		}
		EffectSpawner returnSpawner = new EffectSpawner ( inDef );
		s_effectSpawners.Add ( returnSpawner );
		return returnSpawner;
	}
	
	public static List<EffectSpawner> GetInstance ( List<EffectSpawnerDef> inDefs )
	{
		List<EffectSpawner> retValue = new List<EffectSpawner> ( );
		for ( int i = 0; i < inDefs.Count; i++ )
		{
			retValue.Add ( GetInstance ( inDefs[i] ) );
		}
		
		return retValue;
	}
	
	
	public static List<EffectSpawner> GetBase ( List<EffectSpawnerDef> inDefs )
	{
		List<EffectSpawner> retValue = new List<EffectSpawner> ( );
		for ( int i = 0; i < inDefs.Count; i++ )
		{
			retValue.Add ( GetBase ( inDefs[i] ) );
		}
		
		return retValue;
	}
	
	public static List<Point2DInt> GetIndicies( string source, string open, string close )
	{
		string objectValues = string.Empty;
		return GetIndicies( source, open, close, false, ref objectValues );
	}
	
	public static List<Point2DInt> GetIndicies( string source, string open, string close, ref string objectValues )
	{
		return GetIndicies( source, open, close, true, ref objectValues );
	}
	
	/// <summary>
	/// Each result holds the index just past open and the length up to close. For "x[ab]y[c]" with
	/// "[" and "]" it returns (2,2) and (7,1). The search for the next open resumes at the close
	/// just found, and an open with no later close ends the scan without a record.
	/// </summary>
	public static List<Point2DInt> GetIndicies( string source, string open, string close, bool getValues, ref string objectValues )
	{
		List<Point2DInt> retValue = new List<Point2DInt>();
		
		int start = 0;
		while( start != -1 )
		{
			start = source.IndexOf( open, start );
			if( start == -1 )
				break;
			
			int nameStart = start + open.Length;
			
			start = source.IndexOf( close, start + open.Length );
			if( start == -1 )
				continue;

			int nameLength = start - nameStart;
				
			
			retValue.Add( new Point2DInt( nameStart, nameLength ) );
		}
		
		
		if( getValues )
		{
			objectValues = source;
			// Removes back to front so earlier indices stay valid. The length reaches the end of
			// close, so 'a[bc]d' becomes 'ad'.
			for( int i = retValue.Count-1; i >= 0 ; i-- )
			{
				objectValues = objectValues.Remove( retValue[i].x - open.Length, retValue[i].y + open.Length + close.Length );
			}
		}
		
		return retValue;
	}
	
	public static StateFilter ParseStateFilter( string inString )
	{
		// A leading "!" after trimming spaces and quotes makes the flag false, anything else true:
		// "\"!idle;run\"" gives idle and run with false, while "walk;;jump" gives walk and jump
		// with true. Empty entries are dropped, and an empty list always gets false.
		inString = inString.Trim().Trim( '"' );
		
		bool inclusive = false;
		if( inString != string.Empty )
		{
			if( !inString[0].Equals( '!' ) )
				inclusive = true;
		}	
		
		string[] splitString = inString.Trim('!', '"' ).Split ( ";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
		
		if( splitString.Length == 0 )
			inclusive = false;
		
		return new StateFilter ( splitString, inclusive );
	}
}
