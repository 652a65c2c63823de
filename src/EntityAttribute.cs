/*
 * Holds bounded numeric stats and the level components that act on nearby entities.
 * EntityAttribute keeps a value between min and max, each shifted by an offset, and drifts it at a
 * fixed rate on every Update; offsets set through the properties last only until the next Update.
 * EntityEffectZone and EntityKiller scan the level's entity sets each frame and act on entities
 * within m_size on the x-z plane. NameGameObject and NameGameObjects pair names with objects and
 * tidy serialized lists of them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class EntityAttribute
{
	float min;
	float max;
	
	float offsetMax;
	float offsetMin;
	
	float activateValue;
	
	float _value;
	float _default;
	
	float valueAdjustOverTime;
	
	bool offsetMinDirty;
	bool offsetMaxDirty;
	
	public EntityAttribute( float inMin, float inMax, float inDefault ) : this ( inMin, inMax, inDefault, 0 )
	{
	}
	
	public EntityAttribute( float inMin, float inMax, float inDefault, float inValueAdjustOverTime ) : this ( inMin, inMax, inDefault, inValueAdjustOverTime, 0 )
	{
	}
	
	/// <summary>
	/// Clamp runs at once, so a default outside the range is pulled in: min 0, max 10 and default
	/// 12 start the value at 10.
	/// </summary>
	public EntityAttribute( float inMin, float inMax, float inDefault, float inValueAdjustOverTime, float inActivateValue )
	{
		min = inMin;
		max = inMax;
		
		_value = inDefault;
		_default = inDefault;
		
		valueAdjustOverTime = inValueAdjustOverTime;
		activateValue = inActivateValue;
		
		offsetMin = 0;
		offsetMax = 0;
		
		offsetMinDirty = false;
		offsetMaxDirty = false;
		
		Clamp();
	}
	
	public float Min { get { return min + offsetMin; } }
	public float Max { get { return max + offsetMax; } }
	
	/// <summary>
	/// Exact comparison works because Clamp writes the bound itself into _value.
	/// </summary>
	public bool IsMax { get { return ( _value == Max ); } }
	public bool IsMin { get { return ( _value == Min ); } }
	
	public bool IsActive { get { return _value >= activateValue; } }
	
	public float ActivateValue
	{
		get { return activateValue; }
		set { activateValue = value; }
	}
	
	public float Value
	{
		get { return _value; }
		set
		{
			if ( _value == value )
				return;
			
			this._value = value;
			
			Clamp();
		}
	}
	
	/// <summary>
	/// Rewrites an offset so that the effective max never drops below base min and the effective
	/// min never rises above base max. For example, min 0, max 10 and offsetMax -15 give -5, so
	/// offsetMax becomes -10 and Max becomes 0. When min is above max, only the lower bound is
	/// applied.
	/// </summary>
	private void Clamp()
	{
		float tempMax = max + offsetMax;
		float tempMin = min + offsetMin;
		
		if ( tempMax < min )
		{
			offsetMax = min - max;
			tempMax = max + offsetMax;
		}

		if ( tempMin > max )
		{
			offsetMin = max - min;
			tempMin = min + offsetMin;
		}
		
		if ( min <= max )
		{
			_value = Mathf.Clamp( _value, tempMin, tempMax );
		}
		else
		{
			_value = Mathf.Max( _value, tempMin );
		}
	}
	
	public void SetActivateValue( float inVal )
	{
		activateValue = inVal;
	}
	
	public float OffsetMin
	{
		get { return offsetMin; }
		set 
		{
			if ( offsetMin == value ) 
				return;
			// The dirty mark makes the next Update revert this offset, while the value is clamped
			// to the new bounds at once.
			offsetMinDirty = true;
			
			offsetMin = value; 
			Clamp();
		}
	}
	
	public float OffsetMax
	{
		get { return offsetMax; }
		set 
		{ 
			if ( offsetMax == value ) 
				return;
			
			offsetMaxDirty = true;
			
			offsetMax = value; 
			Clamp();
		}
	}
	
	/// <summary>
	/// Only the bound is reset; the value is re-clamped at the next Value set or Update.
	/// </summary>
	public void RevertOffsetMax()
	{
		offsetMax = 0;
		offsetMaxDirty = false;
	}
	
	public void RevertOffsetMin()
	{
		offsetMin = 0;
		offsetMinDirty = false;
	}
	
	public void RevertOffsets()
	{
		if ( offsetMaxDirty )
			RevertOffsetMax();
		
		if ( offsetMinDirty )
			RevertOffsetMin();
	}

	public void RevertValue()
	{
		_value = _default;
		Clamp();
	}
	
	public void Revert()
	{
		RevertValue();
		RevertOffsetMin();
		RevertOffsetMax();
	}
	
	/// <summary>
	/// Offsets are cleared first, so an offset must be set again every frame to last. The drift
	/// stops at the bound it moves toward: a rate of 5 with deltaTime 0.02 adds 0.1 per frame until
	/// IsMax.
	/// </summary>
	public void Update()
	{
		RevertOffsets();
			
		if ( valueAdjustOverTime >  float.Epsilon && !IsMax )
			Value += valueAdjustOverTime * Time.deltaTime;
		
		if ( valueAdjustOverTime < -float.Epsilon && !IsMin )
			Value += valueAdjustOverTime * Time.deltaTime;
			
		Clamp();
	}
}



/// <summary>
/// On every unpaused frame, hands its effects and m_source to each live, non-excluded entity within
/// m_size on the x-z plane, and only to humans when m_humansOnly is set.
/// </summary>
public class EntityEffectZone : MonoBehaviour
{
	public float m_size;
	public List<Entity> m_excludeEntities;
	public List<string> m_effectsToApply;
	public bool m_humansOnly = false;
	public Entity m_source = null;
	
	private List<Effect> m_effects = null;
	
	void Update()
	{
		if ( BrainsssLevel.Paused )
			return;
		
		if ( m_excludeEntities == null )
			m_excludeEntities = new List<Entity>();
		
		if( BrainsssLevel.EntityManger != null )
		{
			float dist = m_size * m_size;
			Vector2 pos = new Vector2(transform.position.x, transform.position.z);
			
			List<Entity> entities;
			if( m_humansOnly )
				entities = BrainsssLevel.EntityManger.GetEntitySet( typeof(Human) );
			else
				entities = BrainsssLevel.EntityManger.GetEntitySet( typeof(Entity) );
			
			// Built once, from the first valid def of each name, so later changes to
			// m_effectsToApply are not seen.
			if ( m_effects == null ) 
			{
				m_effects = new List<Effect> ( );
				foreach ( string eachEffectName in m_effectsToApply )
				{
					List<EffectDef> defs = EffectDef.Get ( eachEffectName );
					
					if ( defs == null || defs.Count == 0 || !defs[0].IsValid ) 
						continue;
					
					Effect newEffect = Effect.GetBase ( defs[0] );
					if ( newEffect == null ) continue;
					m_effects.Add ( newEffect );
				}
			}
			
			
			foreach ( Entity eachEntity in entities )
			{
				if ( eachEntity == null || eachEntity.Killed ) 
					continue;
				if ( m_excludeEntities.Count > 0 && m_excludeEntities.Contains( eachEntity ) )
						continue;
							
				Vector2 pos2 = new Vector2(eachEntity.Position.x, eachEntity.Position.z);
				// Squared distances avoid a square root: m_size 3 gives 9, so an entity 2 units
				// off on both x and z (8) is inside.
				if ( Vector2.SqrMagnitude ( pos2 - pos ) < dist )
				{
					eachEntity.AddEffect ( m_effects, m_source );
				} // close if sqrmag)
			} // close each loop
		}
	}
}

/// <summary>
/// Runs the same scan over all entities, with no pause check, and sets the health of each entity it
/// hits to float.MinValue.
/// </summary>
public class EntityKiller : MonoBehaviour
{
	public float m_size;
	public List<Entity> m_excludeEntities;
	
	void Update()
	{
		if ( m_excludeEntities == null )
			m_excludeEntities = new List<Entity>();
		
		if( BrainsssLevel.EntityManger != null )
		{
			float dist = m_size * m_size;
			Vector2 pos = new Vector2(transform.position.x, transform.position.z);
			
			List<Entity> entities = BrainsssLevel.EntityManger.GetEntitySet( typeof(Entity) );
			
			foreach ( Entity eachEntity in entities )
			{
				if ( eachEntity == null || eachEntity.Killed ) 
					continue;
				if ( m_excludeEntities.Count > 0 && m_excludeEntities.Contains( eachEntity ) )
						continue;
							
				Vector2 pos2 = new Vector2(eachEntity.Position.x, eachEntity.Position.z);
				if ( Vector2.SqrMagnitude ( pos2 - pos ) < dist )
				{
					eachEntity.Health.Value = float.MinValue;
				} // close if sqrmag)
			} // close each loop
		}
	}
}

[Serializable]
public class NameGameObject
{
	public string name;
	public GameObject gameObject = null;
	
	public static void CleanList( ref List<NameGameObject> inList )
	{
		// Walks backwards so that RemoveAt never shifts an entry not yet visited.
		for( int i = inList.Count-1; i >= 0 ; --i )
		{
			NameGameObject eachEntry = inList[i];
			
			if ( eachEntry == null ) 
			{
				inList.RemoveAt ( i );
				continue;
			}
			
			eachEntry.name = eachEntry.name.Trim();
		}
	}
}

[Serializable]
public class NameGameObjects
{
	public string name;
	public List<GameObject> gameObjects = null;
	
	public static void CleanList( ref List<NameGameObjects> inList )
	{
		for( int i = inList.Count-1; i >= 0 ; --i )
		{
			NameGameObjects eachMapObject = inList[i];
			
			if ( eachMapObject == null ) 
			{
				inList.RemoveAt ( i );
			}
			else
			{
				eachMapObject.name = eachMapObject.name.Trim();
				
				for ( int j = eachMapObject.gameObjects.Count-1; j >= 0 ; --j )
				{
					GameObject eachObject = eachMapObject.gameObjects[j];
					if( eachObject == null )
					{
						eachMapObject.gameObjects.RemoveAt ( j );
						continue;
					}
					
					// IndexOf finds the first copy, so a later duplicate is dropped and the
					// earliest one kept: [A, B, A] becomes [A, B].
					if ( eachMapObject.gameObjects.IndexOf ( eachObject ) != j )
					{	
						eachMapObject.gameObjects.RemoveAt ( j );
						continue;
					}
					
					
				}
			}			
			
		}
	}
}
