/*
 * Defines runtime effects that change one entity attribute by a fixed value, a per-second rate or
 * a percentage, together with the CSV definitions they are built from. EffectDef rows are parsed
 * once from the "effects" data and looked up by UID. Effect.GetBase keeps one Effect per UID as a
 * template, and GetInstance copies that template so each instance has its own spawn time and
 * counters. Entity.EvalEffect drives an instance by calling Update, which expires it by duration
 * or count, then IsReady, then GetResult on the attribute's current value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MitaRa;
using MitaRa.IO;

[Serializable]
public class Effect
{
	private string _UID;
	
	public EffectArea area;
	public bool skipUpdate;
	public bool skipEvaluation;
	public EffectAttribute attribute;
	public float duration;
	public bool absolute;
	public float amount;
	public bool percentage;
	public bool unique;
	public Entity source;
	public float interval;
	public bool deltaTime;
	
	private float spawnTime;
	private float lastUpdate;
	private bool killed;
	private bool ready;
	
	private int count;
	private int updateCount;
	
	/// <summary>
	/// Set from the def only, where a positive value enables each limit, and copied unchanged by
	/// the copy constructor.
	/// </summary>
	private bool doDuration;
	private bool doCount;
	private bool doInterval;
	
	/// <summary>
	/// Template cache filled by GetBase, one entry per UID; nothing in this class removes entries,
	/// so a later def with an already cached UID gets the first template back.
	/// </summary>
	private static List<Effect> s_effects;
	
	/// <summary>
	/// Instancing constructor: copies the template's configuration, including the do* flags instead
	/// of recomputing them, but not source, killed or updateCount, and restarts the clock at the
	/// moment of copying.
	/// </summary>
	public Effect ( Effect inEffect )
	{
		this._UID = inEffect._UID;
		
		this.area = inEffect.area;
		this.skipUpdate = inEffect.skipUpdate;
		this.skipEvaluation = inEffect.skipEvaluation;
		this.attribute = inEffect.attribute;
		
		this.unique = inEffect.unique;
		
		this.absolute = inEffect.absolute;
		this.amount = inEffect.amount;
		this.percentage = inEffect.percentage;
		
		this.duration = inEffect.duration;
		this.count = inEffect.count;
		this.interval = inEffect.interval;
		
		this.deltaTime = inEffect.deltaTime;
		
		this.doDuration = inEffect.doDuration;
		this.doInterval = inEffect.doInterval;
		this.doCount = inEffect.doCount;
		
		this.spawnTime = Time.time;
		this.lastUpdate = this.spawnTime;
	}
	
	public Effect ( EffectDef inDef )
	{
		this._UID = inDef.UID;
		
		this.area = inDef.m_area;
		this.skipUpdate = inDef.m_skipUpdate;
		this.skipEvaluation = inDef.m_skipEvaluation;
		this.attribute = inDef.m_attribute;
		
		this.unique = inDef.m_unique;
		
		this.absolute = inDef.m_absolute;
		this.amount = inDef.m_amount;
		this.percentage = inDef.m_percentage;
		
		this.duration = inDef.m_duration;
		this.count = inDef.m_count;
		this.interval = inDef.m_interval;
		
		this.deltaTime = inDef.m_deltaTime;
		
		// A zero or negative value turns that limit off; for example duration 3 with count 0
		// expires on time alone.
		this.doDuration = this.duration > 0;
		this.doInterval = this.interval > 0;
		this.doCount = this.count > 0;
		
		this.spawnTime = Time.time;
		this.lastUpdate = this.spawnTime;
	}
	
	public string UID
	{
		get { return _UID; }
	}
	
	public float SpawnTime
	{
		get { return spawnTime; }
	}
	
	/// <summary>
	/// Goes through the cache, so the first call for a UID creates both the shared template and a
	/// separate copy to return.
	/// </summary>
	public static Effect GetInstance ( EffectDef inDef )
	{
		return new Effect ( Effect.GetBase ( inDef ) );
	}
	
	public static Effect GetBase ( EffectDef inDef )
	{
		if ( s_effects == null )
		{
			s_effects = new List<Effect> ( );
		}
		for ( int i = 0; i < s_effects.Count; i++ )
		{
			if  ( s_effects[i]._UID.Equals ( inDef.UID ) ) return s_effects[i];
		}
		Effect returnEffect = new Effect ( inDef );
		s_effects.Add ( returnEffect );
		return returnEffect;
	}
	
	public static List<Effect> GetInstance ( List<EffectDef> inDefs )
	{
		List<Effect> retValue = new List<Effect> ( );
		for ( int i = 0; i < inDefs.Count; i++ )
		{
			retValue.Add ( GetInstance ( inDefs[i] ) );
		}
		
		return retValue;
	}
	
	
	public static List<Effect> GetBase ( List<EffectDef> inDefs )
	{
		List<Effect> retValue = new List<Effect> ( );
		for ( int i = 0; i < inDefs.Count; i++ )
		{
			retValue.Add ( GetBase ( inDefs[i] ) );
		}
		
		return retValue;
	}
	
	public string GetSourceName()
	{
		string retVal = "<none>";
		
		if ( source != null )
			retVal = source.name;
			
		return retVal;
	}
	
	public static List<Effect> Clean ( List<Effect> inList )
	{
		List<Effect> retValue = new List<Effect> ( );
		for ( int i = 0; i < inList.Count; i++ )
		{
			if ( NullHelper.IsNull<Effect>( inList[i] ) || inList[i].Killed ) continue;
			retValue.Add ( inList[i] );
		}
		return retValue;
	}
	
	/// <summary>
	/// With interval 0.5 and lastUpdate 10.0 this reports false at time 10.3 and true from 10.5 on;
	/// an interval of zero or less does not hold the effect back.
	/// </summary>
	public bool IsReady
	{
		get
		{
			if ( killed ) return false;
			
			if ( interval >= 0 )
			if( ( Time.time - lastUpdate ) < interval ) return false;
			
			return true;
		}
	}
	
	/// <summary>
	/// Killed and skipUpdate effects are left untouched here; a duration kill returns before the
	/// count check, and a count kill returns before updateCount is raised.
	/// </summary>
	public void Update()
	{
		if ( killed || skipUpdate ) return;
		
		if ( doDuration )
		{
			if ( (Time.time) > (spawnTime + duration) )
			{
				Kill();
				return;
			}
			else
			{
				lastUpdate = Time.time;
			}
		}
		else if ( doInterval )
		{
			lastUpdate = Time.time;
		}
		
		// With count 3 the first three calls raise updateCount to 3 and the fourth kills, so count
		// bounds how many calls get past this point.
		if ( doCount )
		{
			if ( updateCount >= count )
			{
				Kill();
				return;
			}
			updateCount++;
		}
	}
	
	/// <summary>
	/// An absolute effect returns amount as the new value, ignoring currentValue and frame time.
	/// Otherwise amount is first scaled by Time.deltaTime when deltaTime is set, then added as a
	/// fraction of currentValue or directly: amount -0.1 as a percentage on 50 gives 45, and amount
	/// 5 over a 0.02 s frame adds 0.1.
	/// </summary>
	public float GetResult ( float currentValue )
	{
		float returnValue = amount;
		
		if ( absolute )
			return returnValue;
			
		if ( deltaTime )
			returnValue *= Time.deltaTime;
			
		if ( percentage )
			return currentValue + ( returnValue * currentValue );
		return currentValue + returnValue;
	}
	
	public void Kill()
	{
		killed = true;
	}
	
	public bool Killed
	{
		get { return killed; }
	}
}

public class EffectDef : DataDef
{
	/// <summary>
	/// Column positions in a row; ENUM_SIZE is the cell count a row must reach to be valid.
	/// Percentage has no column because it comes from the Amount cell.
	/// </summary>
	private enum CSVIndex
	{
		UID = 0,
		Area,
		SkipUpdate,
		SkipEvaluation,
		Attribute,
		Absolute,
		Amount,
		Count,
		Unique,
		Duration,
		Interval,
		DeltaTime,
		
		ENUM_SIZE
	}
	
	public EffectArea m_area;
	public bool m_skipUpdate;
	public bool m_skipEvaluation;
	public EffectAttribute m_attribute;
	
	public bool m_absolute;
	public float m_amount;
	public bool m_percentage;
	public int m_count;
	public float m_duration;
	public bool m_unique;
	public float m_interval;
	public bool m_deltaTime;
	
	private static bool s_parsedData = false;
	private static List<EffectDef> s_instancedDefs;
	
	public static void ParseGameData()
	{
		if ( s_parsedData )
		{
			return;
		}
		s_parsedData = true;
		
		ParseGameData<EffectDef> (
			"effects",
			out s_instancedDefs
			);
	}
	
	public static List<EffectDef> Get ( string inString )
	{
		if ( !s_parsedData )
			ParseGameData();
		
		return GetMultiple<EffectDef>( inString, ref s_instancedDefs );
	}
	
	public static void Clear()
	{
		s_instancedDefs = null;
		s_parsedData = false;
	}
	
	public static void AddEffectDef ( EffectDef inDef )
	{
		s_instancedDefs.Add ( inDef );
	}
	
	/// <summary>
	/// A row is invalid when null, shorter than ENUM_SIZE or with a blank UID; an invalid def gets
	/// an empty UID, NONE enums, zero limits and both skip flags set.
	/// </summary>
	public override void Set ( List<string> p_data )
	{
		IsValid = true;
		if ( p_data == null || p_data.Count < (int)CSVIndex.ENUM_SIZE ) 
			IsValid = false;
		
		UID = IsValid ? p_data [ (int)CSVIndex.UID ] : string.Empty;
		if ( UID.Trim() == string.Empty )
			IsValid = false;
	
		if ( !IsValid )
		{
			IsValid = false;
			UID = string.Empty;
			
			m_area = EffectArea.NONE;
			m_skipUpdate = true;
			m_skipEvaluation = true;
			m_attribute = EffectAttribute.NONE;
			
			m_absolute = false;
			m_amount = 0f;
			m_percentage = false;
			m_count = 0;
			m_duration = 0f;
			
			m_unique = false;
			
			m_interval = 0f;
			m_deltaTime = false;
			return;
		}
		
		m_area = CSVHelper.StringToEnum<EffectArea> ( 
			p_data[(int)CSVIndex.Area],
			true,
			EffectArea.NONE
		 );
		
		m_skipUpdate = CSVHelper.ParseBool ( p_data[(int)CSVIndex.SkipUpdate] );
		
		m_skipEvaluation = CSVHelper.ParseBool ( p_data[(int)CSVIndex.SkipEvaluation] );
		
		m_unique = CSVHelper.ParseBool ( p_data[(int)CSVIndex.Unique] );
		
		m_attribute = CSVHelper.StringToEnum<EffectAttribute> (
			p_data[(int)CSVIndex.Attribute],
			true,
			EffectAttribute.NONE
		);
		
		m_absolute = CSVHelper.ParseBool ( p_data[(int)CSVIndex.Absolute] );
		
		// The Amount cell also sets m_percentage through the out parameter.
		m_amount = CSVHelper.ParseFloatPercentage(
			p_data[(int)CSVIndex.Amount],
			out m_percentage
		);
		
		m_count = CSVHelper.ParseInt ( 
			p_data[(int)CSVIndex.Count]
		);
		
		m_duration = CSVHelper.ParseFloat ( 
			p_data[(int)CSVIndex.Duration]
		);
		
		m_interval = CSVHelper.ParseFloat ( 
			p_data[(int)CSVIndex.Interval]
		);
		
		m_unique = CSVHelper.ParseBool ( 
			p_data[(int)CSVIndex.Unique]
		);
		
		m_deltaTime = CSVHelper.ParseBool ( 
			p_data[(int)CSVIndex.DeltaTime]
		);
		
	}
}
