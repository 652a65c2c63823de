/*
 * Marks entities as escaped when they stand inside the object's XZ footprint, filtered by the
 * humans and zombies flags. Awake turns position and localScale into a world rectangle; each
 * Update scans the entity manager, escapes matching entities once, records them and spawns a
 * particle effect at each.
 */
using UnityEngine;
using System.Collections.Generic;

public class EscapeZone : MonoBehaviour {
		
		public ParticleSystem m_particleSystemPrefab;
		public List<Entity> m_escapedEntities;
		public bool m_humans;
		public bool m_zombies;
		
		private void Awake()
		{
			m_escapedEntities = new List<Entity>();
			
			Vector3 halfScale = transform.localScale / 2.0f;
			Vector3 pos = transform.position;
			Vector3 max = pos + halfScale;
			Vector3 min = pos - halfScale;
			
			// Stay non rotated for awhile.
			transform.rotation = Quaternion.identity;
			
			// Build a world rectangle.
			m_max = new Vector2(Mathf.Max(max.x, min.x), Mathf.Max(max.z, min.z));
			m_min = new Vector2(Mathf.Min(max.x, min.x), Mathf.Min(max.z, min.z));
		}
		
		void Update ()
		{
			List<Entity> escapees = new List<Entity>();
			
			// Check the entities for anyone in my bounds.
			if ( BrainsssLevel.EntityManger == null )
				return;
			foreach ( Entity entity in BrainsssLevel.EntityManger.Entities )
			{
				if ( entity == null )
					continue;
				if ( entity.Killed)
					continue;
				if( entity.IsType(EntityType.Human) && m_humans == false )
					continue;
				if( entity.IsType(EntityType.Zombie) && m_zombies == false)
					continue;
				Vector3 new_p = entity.Position;
				// Bounds are inclusive, so a position exactly on an edge counts as inside.
				if ( new_p.x < m_min.x )
					continue;
				if ( new_p.z < m_min.y )
					continue;
				if ( new_p.x > m_max.x )
					continue;
				if ( new_p.z > m_max.y )
					continue;
				escapees.Add(entity);
			}
			
			// Escape the escapee!
			foreach ( Entity entity in escapees )
			{
				if ( entity.m_escaped )
					continue;
				entity.Escape();
				// Escape may leave m_escaped false, so only entities it actually flags are
				// recorded and get particles.
				if ( entity.m_escaped )
				{
					m_escapedEntities.Add(entity);
					// ESCAPE PARTICLES
					if ( m_particleSystemPrefab != null )
					{
						ParticleSystem particle = (ParticleSystem)Object.Instantiate( m_particleSystemPrefab, entity.Position, entity.Rotation * m_particleSystemPrefab.transform.rotation );
						// Translate works in the particle's own space, so this moves the effect
						// two units along its own negative up axis.
						particle.transform.Translate(Vector3.up * -2.0f);
					}
				}
			}
		}
		
		private Vector2 m_min;
		private Vector2 m_max;
	}
