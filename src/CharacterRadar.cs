/*
 * Draws edge-of-screen markers for characters that are off screen. Awake collects the live
 * characters not flagged to skip the radar and builds parallel per-character lists (positions,
 * rects, valid, showIcon, overlapCounts) that share one index. It also makes sure there is a
 * pooled GUITexture for each entry. Every frame UpdatePositions projects each character to the
 * screen and pins off-screen ones to the nearest edge. It then merges markers lined up along an
 * edge. DoRedraw follows and sizes each visible marker by how much it absorbed. Update reruns
 * Awake when m_refresh is set or when the entity manager's zombie or human counts change.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CharacterRadar : MonoBehaviour 
{
	/// <summary>
	/// This is the base pixel distance along an edge within which two markers merge. It grows with
	/// both markers' overlap counts.
	/// </summary>
	public float m_mergeDistance = 10;
	/// <summary>
	/// Every marker's overlap count restarts at this value each frame. The product m_mergeScale *
	/// m_maxScale caps the counts, which is 2 with the defaults.
	/// </summary>
	public float m_mergeScale = 0.2f;
	public float m_maxScale = 10;
	public float m_baseScale = 1;
	/// <summary>
	/// The minimum distance, in pixels times the resolution scale, kept between a marker's centre
	/// and the screen edge.
	/// </summary>
	public float m_padding = 24;
	/// <summary>
	/// Setting this makes the next Update rebuild the lists. UpdatePositions sets it when a tracked
	/// character dies or opts out of the radar.
	/// </summary>
	public bool m_refresh;
	
	public List<Character> m_characters;
	public int m_zombieCount;
	public int m_humanCount;
	
	public List<Vector2> m_positions;
	public List<Rect> m_rects;
	public List<bool> m_valid;
	public List<bool> m_showIcon;
	public List<float> m_overlapCounts;
	
	public Camera m_camera;
	
	public Texture m_humanRadarPoint;
	public Texture m_zombieRadarPoint;
	
	/// <summary>
	/// Pooled textures, indexed like m_characters. The pool only grows, and on each rebuild every
	/// entry is hidden until DoRedraw shows it again.
	/// </summary>
	private List <GUITexture> m_blitCacheGUITextures;
	
	public List<ScreenResScaleKey> m_scaleKeys; //how big is the point based on display res
	private bool m_initialized;

	void Awake() 
	{
		// The component also runs in edit mode, but characters are only tracked during play.
		if(!Application.isPlaying)
		{
			return;
		}
		
		//first time
		if( m_characters == null || m_refresh == true )
		{
			m_characters = new List<Character>();
			m_positions = new List<Vector2>();
			m_valid = new List<bool>();
			m_showIcon = new List<bool>();
			m_rects = new List<Rect>();
			m_overlapCounts = new List<float>();
			m_humanCount = 0;
			m_zombieCount = 0;
			
			List<Entity> characters = new List<Entity>();
			if( BrainsssLevel.EntityManger != null )
			{
				characters = BrainsssLevel.EntityManger.GetEntitySet(typeof(Character));
			}
			
			//filter out killed entities
			for( int i = 0; i < characters.Count; i++ )
			{
				if( characters[i] == null )
				{
					continue;
				}
				
				Character character = (Character)characters[i];
				
				if( character.Killed == true || character.m_skipRadar == true )
				{
					continue;
				}
				
				m_characters.Add(character);
			}
			
			//setup on list
			foreach( Character character in m_characters )
			{
				m_positions.Add( Vector2.zero );
				m_showIcon.Add( false );
				m_rects.Add( new Rect( 0,0,m_humanRadarPoint.width, m_humanRadarPoint.height ) );
				m_overlapCounts.Add( 1 );
				
				if( character == null || character.Killed == true )
				{
					m_valid.Add( false );
				}
				else
				{
					m_valid.Add( true );
					
					// Counts use the exact runtime type. Update compares them with the entity
					// manager's Zombie and Human sets to notice additions and removals.
					if( character.GetType() == typeof( Zombie ) )
					{
						m_zombieCount++;
					}
					else if( character.GetType() == typeof( Human ) )
					{
						m_humanCount++;
					}
				}
			}
		}
		
		if( m_camera == null )
		{
			enabled = false;
			return;
		}
		
		if( m_humanRadarPoint == null )
		{
			enabled = false;
			return;
		}
		
		// Each rect is reset to the texture's pixel size. DoRedraw scales copies of these rects.
		for( int i = 0; i < m_rects.Count; i++ )
		{
			m_rects[i] = new Rect( 0,0,m_humanRadarPoint.width, m_humanRadarPoint.height );
		}
		
		//create an array of our gui textures
		int listBeginIndex = 0;
		int listTotalElements = m_rects.Count;
		
		if( m_blitCacheGUITextures == null )
		{
			m_blitCacheGUITextures = new List<GUITexture>();
		}
		else
		{	
			foreach( GUITexture tex in m_blitCacheGUITextures )
			{
				tex.enabled = false;
			}
		}
		
		// Only the shortfall is created. For example, with 5 cached textures and 8 characters,
		// textures 5 to 7 are added.
		listBeginIndex = m_blitCacheGUITextures.Count;

		Vector3 localPos = transform.localPosition;
		
		localPos.x = 0;
		localPos.y = 0;

		for( int i = listBeginIndex; i < listTotalElements; i++ )
		{
			GameObject newObj = new GameObject("_radarBlitCache"+i+"_");
			
			GUITexture texture = newObj.AddComponent<GUITexture>();
			
			m_blitCacheGUITextures.Add( texture );
			
			newObj.layer = gameObject.layer;
			// With zero scale, the texture's screen size comes only from the pixelInset that
			// DoRedraw sets.
			newObj.transform.localScale = Vector3.zero;
			newObj.transform.localPosition = localPos;
		}
		
		m_initialized = true;
	}
	
	void UpdatePositions()
	{
		int index = 0;
		
		foreach( Character character in m_characters )
		{
			// The index is captured before it is incremented, so it matches the parallel lists.
			int pos = index;
			
			index++;
			
			if( m_valid[pos] == false )
			{
				continue;
			}
			
			if( character == null || character.Killed == true || character.m_skipRadar == true )
			{
				m_valid[pos] = false;
				m_refresh = true;
				// Later markers keep last frame's values for one frame. The set m_refresh makes
				// the next Update rebuild the lists.
				return; //bail in case of list change
			}
			
			Vector3 pos3d = m_camera.WorldToScreenPoint( character.Position );
			Vector2 point = new Vector2( pos3d.x, pos3d.y);

			//if on opposite side from screen, reverse around the screen centre
			if( pos3d.z < 0.0f ) 
			{
				// Points behind the camera are reflected through the screen centre so the marker
				// lands on the character's side. For example, (100, 50) on a 1920x1080 screen
				// becomes (1820, 1030).
				point = new Vector2( ScreenHelper.Get().m_width, ScreenHelper.Get().m_height ) - point;
			}
			
			m_showIcon[pos] = false;
			
			ScreenRes res = ScreenHelper.Get();
			
			bool maxY = point.y >= res.m_height;
			bool minY = point.y <= 0.0f;
			bool maxX = point.x >= res.m_width;
			bool minX = point.x <= 0.0f;
			
			bool edgeCross = maxY || minY || maxX || minX;
			
			// On-screen characters keep showIcon false, so no marker is drawn for them.
			if( edgeCross == false )
			{
				//on screen
				continue;
			}
			
			if( maxY )
			{
				point.y = res.m_height;
			}
			else if( minY )
			{
				point.y = 0.0f;
			}
			
			if( maxX )
			{
				point.x = res.m_width;
			}
			else if( minX )
			{
				point.x = 0.0f;
			}
			
			m_showIcon[pos] = true;
			m_positions[pos] = point;
		}
		
		for( int e1 = 0; e1 < m_characters.Count; e1++ )
		{
			// Counts restart every frame, so merges do not carry over from the previous frame.
			m_overlapCounts[e1] = m_mergeScale;
		}
		
		//merge tigether the icons
		for( int e1 = 0; e1 < m_characters.Count; e1++ )
		{
			if( m_valid[e1] == false || m_showIcon[e1] == false )
			{
				continue;
			}
			
			// Starting at e1 and skipping e1 itself visits each pair once.
			for( int e2 = e1; e2 < m_characters.Count; e2++ )
			{
				if( e1 == e2 )
				{
					continue;
				}
				
				if( m_valid[e2] == false || m_showIcon[e2] == false )
				{
					continue;
				}
				
				float xDelta = m_positions[e1].x - m_positions[e2].x;
				float yDelta = m_positions[e1].y - m_positions[e2].y;
				
				// Pinned markers share an exact x on the left or right edge, or an exact y on the
				// top or bottom edge. That is what these near-equality tests detect.
				bool xStack = (xDelta < 0.0001f && xDelta > -0.0001f);
				bool yStack = (yDelta < 0.0001f && yDelta > -0.0001f);
				
				if( xStack == false && yStack == false )
				{
					continue;
				}
				
				bool doMerge = false;
				
				//x and y are equal
				if( xStack == true && yStack == true )
				{
					doMerge = true;
				}
				
				// With the defaults and two fresh markers this is 10 * min(2, 1.2) * min(2, 1.2) =
				// 14.4 pixels. Larger merged counts widen the reach up to the cap.
				float mergeDist = m_mergeDistance * Mathf.Min(m_mergeScale * m_maxScale, 1.0f+m_overlapCounts[e1]) * Mathf.Min( m_mergeScale * m_maxScale, 1.0f + m_overlapCounts[e2] );
				
				if( doMerge == false && xStack == true )
				{
					if( Mathf.Abs( yDelta ) <= mergeDist )
					{
						doMerge = true;
					}
				}
				
				if( doMerge == false && yStack == true )
				{
					if( Mathf.Abs( xDelta ) <= mergeDist )
					{
						doMerge = true;
					}
				}
				

				
				if( doMerge == true )
				{
					//don't show the later one
					int takeAwayFrom = e2;
					int addTo = e1;
					
					//if second one has a higher count, swap
					if( m_overlapCounts[e2] > m_overlapCounts[e1] ) 
					{
						takeAwayFrom = e1;
						addTo = e2;
					}
					
					System.Type type1 = m_characters[e1].GetType();
					System.Type type2 = m_characters[e2].GetType();
					
					bool keptIcon1 = m_characters[e1].m_radarKeep;
					bool keptIcon2 = m_characters[e2].m_radarKeep;
					
					//here we want to choose the priority icon unless it was a character we want to ignore or the priority
					//icon is not a human
					if( type1 != type2 || keptIcon1 != keptIcon2 )
					{
						if( keptIcon1 == true && keptIcon2 == false )
						{
							addTo = e1;
							takeAwayFrom = e2;
						}
						else if( keptIcon2 == true && keptIcon1 == false )
						{
							addTo = e2;
							takeAwayFrom = e1;
						}
						else if( type1 == typeof(Human) && addTo != e1 )
						{
							addTo = e1;
							takeAwayFrom = e2;
						}
						else if( type2 == typeof(Human) && addTo != e2 )
						{
							addTo = e2;
							takeAwayFrom = e1;
						}
					}
					
					// Counts add up and are capped. For example, 0.2 + 0.2 gives 0.4, and the cap
					// is m_mergeScale * m_maxScale. The absorbed marker is hidden.
					m_overlapCounts[addTo] += m_overlapCounts[takeAwayFrom];
					m_overlapCounts[addTo] = Mathf.Min( m_mergeScale*m_maxScale, m_overlapCounts[addTo] );
					m_showIcon[takeAwayFrom] = false;
				}
			}
		}
	}
	
	void OnDestroy()
	{
		if( m_blitCacheGUITextures == null )
		{
			return;
		}
		
		foreach( GUITexture tex in m_blitCacheGUITextures )
		{
			if( tex == null )
			{
				continue;
			}
			
			if( tex.gameObject == null )
			{
				continue;
			}
			
			// DestroyImmediate works in edit mode as well as in play.
			DestroyImmediate( tex.gameObject );
		}
	}
	
	void DoRedraw()
	{
		if( m_initialized == false )
		{
			return;
		}
		
		int index = 0;

		ScreenRes res = ScreenHelper.Get();
		
		foreach( Character character in m_characters )
		{
			int pos = index;
			
			index++;
			
			GUITexture tex = m_blitCacheGUITextures[pos];
			
			// Pooled textures for hidden or invalid entries are disabled, so no stale marker from
			// a previous frame remains.
			if( m_showIcon[pos] == false || m_valid[pos] == false )
			{
				tex.enabled = false;
				continue;
			}
			
			Vector2 point = m_positions[pos];
			Rect size = m_rects[pos];
			
			float scale = ScreenResScaleKey.GetScale( m_scaleKeys, 1.0f );
			
			// With overlap 0.2, base scale 1 and resolution scale 1, the marker is drawn at 1.2
			// times the texture size.
			float sizeMulti =  (1.0f + m_overlapCounts[pos]) * m_baseScale * scale;
		
			//scale the size
			size.width *= sizeMulti;
			size.height *= sizeMulti;
			
			//figure out our offset
			float halfWidth = size.width / 2.0f;
			float halfHeight = size.height / 2.0f;

			// The centre is kept at least the scaled padding from each edge, and the rect is then
			// centred on that point.
			point.x = Mathf.Clamp( point.x, m_padding*scale, res.m_width-m_padding*scale );
			point.y = Mathf.Clamp( point.y, m_padding*scale, res.m_height-m_padding*scale );
			
			float newX = point.x - halfWidth;
			float newY = point.y - halfHeight;
			
			size.x = newX;
			size.y = newY;
			
			//choose our icon
			Texture icon = m_humanRadarPoint;
			
			// The character's override texture wins, then the zombie texture for exact Zombie
			// types, and the human texture otherwise.
			if( character.m_radarOverride != null )
			{
				icon = character.m_radarOverride;
			}
			else if( character.GetType() == typeof( Zombie ) )
			{
				icon = m_zombieRadarPoint;
			}
			
			if( tex.texture != icon )
			{
				tex.texture = icon;
			}
			
			tex.pixelInset = size;
			
			if( tex.enabled == false )
			{
				tex.enabled = true;
			}
		}
	}

	void Update() 
	{
		if( Application.isPlaying == false )
		{
			return;
		}
		
		if( BrainsssLevel.EntityManger != null )
		{
			//figure out if we need to reinit
			if( m_refresh == false )
			{
				if( BrainsssLevel.EntityManger.GetEntitySet(typeof(Zombie)).Count != m_zombieCount )
				{
					m_refresh = true;
				}
			}
			
			if( m_refresh == false )
			{
				if( BrainsssLevel.EntityManger.GetEntitySet(typeof(Human)).Count != m_humanCount )
				{
					m_refresh = true;
				}
			}
		}

		//need to init
		if( m_refresh == true )
		{
			// m_refresh is cleared after Awake, so a refresh that UpdatePositions flags in this
			// same frame carries over to the next one.
			Awake();
			m_refresh = false;
			UpdatePositions();
			DoRedraw();
		}
		else
		{
			UpdatePositions();
			DoRedraw();
		}
	}
}
