/*
 * Each frame, raises the minimum flee and scare offsets of every live character within m_size of
 * this object. Distance is measured on the ground plane, using x and z only. Characters in the
 * excluded list or with an excluded entity type are skipped, and so are humans or zombies when
 * their flag is off.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterFearer : MonoBehaviour 
{
	public float m_size;
	public List<Character> m_excludedCharacters;
	public List<EntityType> m_excludedTypes;
	public float m_multiplier = 1.0f;
	public bool m_affectHumans = true;
	public bool m_affectZombies = true;
	
	void Update()
	{
		// The lists are created on first use, so fields left unset in the inspector do not fail
		// the checks below.
		if( m_excludedCharacters == null )
		{
			m_excludedCharacters = new List<Character>();
		}
		
		if( m_excludedTypes == null )
		{
			m_excludedTypes = new List<EntityType>();
		}
		
		if( BrainsssLevel.EntityManger != null )
		{
			// Distances are compared squared, so characters outside the radius cost no square
			// root.
			float sqrSize = m_size * m_size;
			Vector2 pos = new Vector2(transform.position.x, transform.position.z);
			foreach( Character character in BrainsssLevel.EntityManger.GetEntitySet( typeof(Character) ) )
			{
				if( character == null || character.Killed == true )
				{
					continue;
				}
				
				if( m_excludedCharacters.Count > 0 )
				{
					if( m_excludedCharacters.Contains( character ) == true )
					{
						continue;
					}
				}
				
				if( m_excludedTypes.Count > 0 )
				{
					if( ArrayFunc.HasShared( m_excludedTypes, character.Types ) == true )
					{
						continue;
					}
				}
				
				if( m_affectHumans == false && character.IsType( EntityType.Human ) == true )
				{
					continue;
				}
				
				if( m_affectZombies == false && character.IsType( EntityType.Zombie ) == true )
				{
					continue;
				}
				
				Vector2 charPos = new Vector2(character.Position.x, character.Position.z);
				float sqrMag = Vector2.SqrMagnitude( charPos - pos );

				if( sqrMag < sqrSize )
				{
					// Strength grows with distance as 1 - 1/d, floored at zero, so anything within
					// one unit gets nothing. For example, d = 4 gives 0.75 times m_multiplier. The
					// amount is added again on every frame the character stays in range.
					float multiplier = Mathf.Max( 0.0f, 1.0f - (1.0f / Mathf.Sqrt(sqrMag)) ) * m_multiplier;
					
					character.Flee.OffsetMin += multiplier;
					character.Scared.OffsetMin += multiplier;
				}
			}
		}
	}
}
