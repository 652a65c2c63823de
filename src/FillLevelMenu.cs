/*
 * Builds a horizontally scrolling level-select strip: Reset clones baseGroup once per level of the
 * selected phase, fills each clone's number, description, buttons, level-type icon and star
 * display, registers it on the slide canvas and loads its icon after a short delay. Spacing goes
 * through ScaleVal so the layout follows screen resolution, and the canvas scroll range and snap
 * step are set to match. Setting reset triggers a rebuild on the next Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FillLevelMenu : MonoBehaviour
{
	public bool reset;
	public GameObject baseGroup;
	public SlideCanvas slideCanvas; 
	public List<GameObject> created;
	public float spacing;
	public Texture	m_levelTypeTowerDefenseIcon;
	public Texture	m_levelTypeSurvivalIcon;
	public Texture	m_levelTypeTimeTrialIcon;
	public List<ScreenResScaleKey> m_scaleKeys;
	public float	m_xScreenWidthBase = 960.0f;
	public float	m_yScreenHeightBase = 640.0f;
	public int phaseMask=1;

	public void ClearFill()
	{
		if ( created == null )
			return;
		
		for ( int i = 0; i < created.Count; i++ )
			DestroyImmediate(created[i]);
	}
	
	/// <summary>
	/// Converts a base-resolution value to a fraction of screen width: p*960, scaled by
	/// screenHeight/640 times the key scale, then divided by screen width. E.g. 0.5 at 1136x640
	/// with scale 1 gives 480*1/1136 ≈ 0.42; float.MinValue passes through unchanged.
	/// </summary>
	private float ScaleVal( float p_val)
	{
		if ( p_val == float.MinValue )
			return p_val;
		float val = p_val*m_xScreenWidthBase;

		Vector2 screenRes = ScreenHelper.Get().GetVec2();
		float val_scale = ScreenResScaleKey.GetScale(m_scaleKeys, 1.0f);
		float val_ratio = 1.0f;
		val_ratio =  screenRes.y  / m_yScreenHeightBase * val_scale;
		val *= val_ratio;
		
		return val/screenRes.x;
	}
	
	float Spacing()
	{
		return ScaleVal( spacing );
	}
	
	public void Reset ()
	{
		if ( baseGroup == null )
			return;
		if ( created == null )
			created = new List<GameObject>();
		
		// Remove all created items.
		for ( int i = 0; i < created.Count; i++ )
			DestroyImmediate(created[i]);
		created.Clear();
		
		// Set up a canvas if necessary.
		if ( slideCanvas.m_attachedGUIs == null )
			slideCanvas.m_attachedGUIs = new List<GameObject>();
		// The destroyed items leave the canvas too.
		slideCanvas.m_attachedGUIs.RemoveAll( go => go == null );
		
		List<LevelDef> levels = PhaseDef.Get(phaseMask).m_levels;
		
		GUIText modeTitle = ObjectRegister.GetComponent<GUIText>("LevelsGUI.GameModeTitle");
		if (BrainsssGlobals.CasualMode == false)
		{
			modeTitle.text = "Strategy Mode";
		}
		else
		{
			modeTitle.text = "Casual Mode";
		}
		
		for ( int i = 0; i < levels.Count; i++ )
		{
			// Make an instance level up.
			GameObject go = (GameObject)Instantiate( baseGroup );
			// The name is phase+1, a dash, the 1-based slot, an underscore and the UID, e.g. phase
			// 0 at index 2 gives "1-3_" followed by the UID.
			go.name = string.Empty + (levels[i].Phase+1) + "-" + (i+1) + "_" + levels[i].UID;
			created.Add(go);

			// Set up positioning.
			go.transform.localPosition += new Vector3( Spacing()*i, 0.0f, 0.0f);
			
			// Set up text
			LevelMenuGroup group = go.GetComponent<LevelMenuGroup>();
			group.number.text = string.Empty + (levels[i].Phase+1) + '-' + (i+1);
			group.description.text = levels[i].Description;
			if ( group.m_buttons != null && group.m_buttons.Count > 0 )
			{
				foreach ( BrainsssMenu button in group.m_buttons )
				{
					button.parameters = levels[i].UID;
					button.enabled = true;
				}
			}
			
			// Add to a canvas.
			slideCanvas.m_attachedGUIs.Add(go);
			
			// Set up level Type
			if ( levels[i].Type == LevelType.TowerDefense )
			{
				group.m_levelType.texture = m_levelTypeTowerDefenseIcon;
			}
			else if ( levels[i].Type == LevelType.Survival )
			{
				group.m_levelType.texture = m_levelTypeSurvivalIcon;
			}
			else if ( levels[i].Type == LevelType.TimeTrial )
			{
				group.m_levelType.texture = m_levelTypeTimeTrialIcon;
			}
			
			group.m_upgradesButton.parameters = levels[i].UID;
			// Set up stars.
			int stars = BrainsssUserStats.GetLevelStarsCollected( levels[i].UID, 0);
			// Only the star group matching the count stays active; a count outside 0 to 4 hides
			// all five.
			if (stars != 0)
				group.zeroStars.SetActiveRecursively(false);
			if ( stars != 1 )
				group.oneStar.SetActiveRecursively(false);
			if ( stars != 2 )
				group.twoStars.SetActiveRecursively(false);
			if ( stars != 3 )
				group.threeStars.SetActiveRecursively(false);
			if ( stars != 4 )
				group.fourStars.SetActiveRecursively(false);
			
			// Set up level icon
			string iconPath = "Images/LevelIcons/"+ levels[i].UID +"_icon";
			// LOAD TIME
			
			StartCoroutine(UpdateTextureAsync(iconPath, group.icon, 0.15f ));
			
			GUIWobble[] wobbles = go.GetComponentsInChildren<GUIWobble>(true); // find all children
			float wobbledelay = -1.0f;
			// Once set, wobbledelay never goes back below zero, so every wobble gets 0.2 seconds
			// and no random delay.
			foreach(GUIWobble wobble in wobbles )
			{
				if(wobbledelay < 0.0f ) // first one!
				{	
					wobbledelay = 0.2f;
				}
				wobble.m_delay = wobbledelay;
				wobble.m_randomDelay = 0.0f;
			}
		}
		// Readjust canvas range and step to the scaled spacing the items are placed with.
		slideCanvas.minX = -Spacing()*(levels.Count-1) - slideCanvas.maxX;
		slideCanvas.snapX = Spacing();
		
		// De-activate the base group and all children.
		baseGroup.SetActiveRecursively(false);
	}

	static IEnumerator UpdateTextureAsync( string p_texturePath, GUITexture p_GUITexture, float p_delay)
	{
		yield return new WaitForSeconds(p_delay);
		
		// Lazy load of the texture async.
		if ( p_GUITexture != null )
		{
			Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32,false);
			TextAsset data = PrefabLoader.Get<TextAsset>(p_texturePath);
			// LoadImage resizes the 1x1 placeholder to the decoded image, after which the source
			// TextAsset is unloaded.
			tex.LoadImage(data.bytes);
			
			p_GUITexture.texture = tex;
			Resources.UnloadAsset(data);
			
			data = null;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if ( reset )
		{
			reset = false;
			Reset();
		}
	}
}
