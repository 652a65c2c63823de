/*
 * Fills a sliding menu with one tile per phase, cloned from four template groups: unlocked,
 * locked, coming soon, and a single buy-pack tile. The buy-pack tile marks the first phase of an
 * unbought pack in the free build. DoReset destroys the previous tiles and places the new ones
 * four to a page in a 2×2 grid. It registers each tile with the SlideCanvas and sets the canvas
 * scroll range from the number of pages used. Spacings are given in reference-resolution units and
 * converted to screen fractions by ScaleXVal and ScaleYVal. Setting reset runs DoReset once on the
 * next Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Based on UnityEngine.MonoBehaviour [ Script ]
/// 
/// When added to a scene or object in the editor, 
/// it will fill the phase menu screen with buttons.
/// </summary>
public class BrainsssFillPhaseMenu : MonoBehaviour
{
	/// <summary>
	/// A trigger flag: Update clears it and runs DoReset once.
	/// </summary>
	public bool reset;

	/// <summary>
	/// The reference resolution that the spacing values are expressed against.
	/// </summary>
	public float m_xScreenWidthBase = 960;
	public float m_yScreenHeightBase = 640;
	
	/// <summary>
	/// Templates cloned for each tile; DoReset hides them once all the clones are made.
	/// </summary>
	public GameObject m_unlockedGroup;
	public GameObject m_lockedGroup;
	public GameObject m_comingSoonGroup;
	public GameObject m_buyLevelPackGroup;
	
	public SlideCanvas slideCanvas;
	
	public Vector2 spacing;
	public float pageSpacing;
	
	public List<ScreenResScaleKey> m_scaleKeys;
	
	/// <summary>
	/// Tiles made by the last DoReset, destroyed at the start of the next run.
	/// </summary>
	public List<GameObject> created;

    /// <summary>
    /// Destroys every tile in created without removing the entries from the list.
    /// </summary>
    public void ClearFill()
    {
        if (created == null) return;

        for (int i = 0; i < created.Count; ++i)
        {
            DestroyImmediate(created[i]);
        }
    }
	
	/// <summary>
	/// float.MinValue passes through unscaled. Otherwise the value is scaled by screen height and
	/// returned as a fraction of screen width. With scale 1, 0.5 on a 1920×1280 screen gives 0.5 ×
	/// 960 × 2 / 1920 = 0.5, and on 1136×640 it gives 480 / 1136 ≈ 0.42.
	/// </summary>
	private float ScaleXVal(float p_val)
	{
		if (p_val==float.MinValue) return p_val;
		
		float val = p_val*m_xScreenWidthBase;
		
		Vector2 newScreenRes = ScreenHelper.Get().GetVec2();
		
		float scale = ScreenResScaleKey.GetScale(m_scaleKeys, 1);
		
		float ratio = 1;
		ratio = (newScreenRes.y/m_yScreenHeightBase)*scale;
		
		val *= ratio;
		
		return val/newScreenRes.x;
	}
	
	/// <summary>
	/// The reference height cancels out, so for any nonzero screen height this returns p_val times
	/// the key scale; for example, 0.25 with scale 1 stays 0.25.
	/// </summary>
	private float ScaleYVal(float p_val)
	{
		if (p_val==float.MinValue) return p_val;
		
		float val = p_val*m_yScreenHeightBase;
		
		Vector2 newScreenRes = ScreenHelper.Get().GetVec2();
		
		float scale = ScreenResScaleKey.GetScale(m_scaleKeys, 1);
		
		float ratio = 1;
		ratio = (newScreenRes.y/m_yScreenHeightBase)*scale;
		
		val *= ratio;
		
		return val/newScreenRes.y;
	}
	
	private float PageSpacing()
	{
		return ScaleXVal(pageSpacing);
	}
	
	private Vector2 Spacing()
	{
		return new Vector2(ScaleXVal(spacing.x), ScaleYVal(spacing.y));
	}
	
	/// <summary>
	/// Creates the menu system.
	/// </summary>
	public void DoReset()
	{
		// Without the unlocked template, nothing is built and the earlier tiles stay.
		if (m_unlockedGroup==null) return;
		
		if (created==null) created = new List<GameObject>();
		for (int i = 0; i < created.Count; ++i)
		{
			DestroyImmediate(created[i]);
		}
		created.Clear();
		if (slideCanvas.m_attachedGUIs==null) slideCanvas.m_attachedGUIs = new List<GameObject>();
		// The destroyed tiles leave the canvas too.
		slideCanvas.m_attachedGUIs.RemoveAll(go => go == null);
		
		// Get the list of phases
		List<PhaseDef> phases = PhaseDef.s_phaseDefs;
		
		int pages = 0;
		int curPhase = 0;
		
		bool unlockAll = BrainsssUserStats.UnlockAllPhases;
		
		bool specialPackShowed = false;
		
		GUIText title = ObjectRegister.GetComponent<GUIText>("PhaseMenu.GameModeTitle");
		if (BrainsssGlobals.CasualMode)
		{
			title.text = "Casual Mode";
		}
		else
		{
			title.text = "Strategy Mode";
		}
		
		Vector2 actualSpacing = Spacing();
		// Assumes symetry of widgets
		Vector2 halfSpacing = new Vector2(actualSpacing.x/2, actualSpacing.y/2);
		float actualPageSpacing = PageSpacing();
		
		// Only the free build without the full game refreshes the store products.
		if (BrainsssGlobals.BrainsssFree && !BrainsssUserStats.FullGameBought)
		{
			BrainsssIAP.UpdateProducts();
		}
		
		// Quarter positions around each page centre: 0 is top left, 1 top right, 2 bottom left and
		// 3 bottom right.
		Vector2 offset0 = new Vector2(-halfSpacing.x, halfSpacing.y);
		Vector2 offset1 = new Vector2(halfSpacing.x, halfSpacing.y);
		Vector2 offset2 = new Vector2(-halfSpacing.x, -halfSpacing.y);
		Vector2 offset3 = new Vector2(halfSpacing.x, -halfSpacing.y);
		
		for (int i = 0; i < phases.Count; ++i)
		{
			// Need to lock this phase
			bool locked = true;
			// A phase unlocks once the total star count reaches its m_starsNeeded, or when
			// everything is unlocked.
			if (unlockAll||BrainsssUserStats.TotalStarsCollected>=phases[i].m_starsNeeded)
			{
				locked = false;
			}
			
			// Index i picks quadrant i % 4 on page i / 4. For example, i = 6 lands bottom left on
			// the second page, one page spacing to the right.
			int offsetIdx = Mathf.FloorToInt(i%4);
			
			Vector2 finalOffset = Vector2.zero;
			if (offsetIdx==0) { finalOffset = offset0; }
			if (offsetIdx==1) { finalOffset = offset1; }
			if (offsetIdx==2) { finalOffset = offset2; }
			if (offsetIdx==3) { finalOffset = offset3; }
			
			float pageOffset = (Mathf.Floor((float)i/4))*actualPageSpacing;
			
			bool buyThisApp = true;
			
			GameObject toAddObj = null;
			
			buyThisApp = BrainsssGlobals.IsPhasePackBought(phases[i].m_packID);
			
			// In the free build, only the first phase of an unbought pack gets a tile, the
			// buy-pack tile. Later unbought phases are skipped entirely, with no wobble setup and
			// no curPhase update.
			if (!buyThisApp && BrainsssGlobals.BrainsssFree)
			{
				if (specialPackShowed==false)
				{
					toAddObj = (GameObject)Instantiate(m_buyLevelPackGroup);
					created.Add(toAddObj);
					
					BrainsssPhaseMenuGroup group = toAddObj.GetComponent<BrainsssPhaseMenuGroup>();
					group.button.parameters = phases[i].m_packID.ToString();
					
					// The tile sits half a spacing right of the page centre, in the right column,
					// whatever the phase's own quadrant; its button carries the pack ID.
					toAddObj.transform.localPosition += new Vector3(pageOffset+actualSpacing.x/2, finalOffset.y, 0);
					slideCanvas.m_attachedGUIs.Add(toAddObj);
					
					toAddObj.GetComponent<LinkEnable>().enabled = true;
					
					specialPackShowed = true;
				}
				else
				{
					continue;
				}
			}
			else if (phases[i].m_comingSoon)
			{
				toAddObj = (GameObject)Instantiate(m_comingSoonGroup);
				created.Add(toAddObj);
				
				toAddObj.transform.localPosition += new Vector3(pageOffset+finalOffset.x, finalOffset.y, 0);
				slideCanvas.m_attachedGUIs.Add(toAddObj);
			}
			else if (locked)
			{
				toAddObj = (GameObject)Instantiate(m_lockedGroup);
				created.Add(toAddObj);
				
				toAddObj.transform.localPosition += new Vector3(pageOffset+finalOffset.x, finalOffset.y, 0);
				BrainsssPhaseMenuGroup group = toAddObj.GetComponent<BrainsssPhaseMenuGroup>();
				group.number.text = ""+(i+1);
				
				slideCanvas.m_attachedGUIs.Add(toAddObj);
				// The locked button carries the stars needed, and the unlocked button carries the
				// zero-based phase index.
				group.lockedButton.parameters = phases[i].m_starsNeeded.ToString();
			}
			else
			{
				toAddObj = (GameObject)Instantiate(m_unlockedGroup);
				created.Add(toAddObj);
				
				toAddObj.transform.localPosition += new Vector3(pageOffset+finalOffset.x, finalOffset.y, 0);
				BrainsssPhaseMenuGroup group = toAddObj.GetComponent<BrainsssPhaseMenuGroup>();
				group.number.text = ""+(i+1);
				
				int starCount = 0;
				foreach (LevelDef level in phases[i].m_levels)
				{
					// Each level counts at most 3 stars, matching the total of three per level
					// shown beside it.
					starCount += Mathf.Min(3, BrainsssUserStats.GetLevelStarsCollected(level.UID, 0));
				}
				
				group.phaseStarsCollected.text = starCount.ToString();
				group.phaseStarsTotal.text = ""+phases[i].m_levels.Count*3;
				
				slideCanvas.m_attachedGUIs.Add(toAddObj);
				group.button.parameters = ""+i;
                // The new-phase label is destroyed once the phase has been entered.
                if (BrainsssUserStats.GetPhaseEntered(i))
                {
                    DestroyImmediate(group.newPhaseText.gameObject);
                }
			}

            // Inactive children are included. Every wobble in a tile gets the same delay, drawn
            // once from the first wobble's m_randomDelay range, and each m_randomDelay is then
            // zeroed.
            GUIWobble[] wobbles = toAddObj.GetComponentsInChildren<GUIWobble>(true);
            float wobbleDelay = -1;
            foreach (GUIWobble wobble in wobbles)
            {
                if (wobbleDelay < 0)
                {
                    wobbleDelay = UnityEngine.Random.Range(0, wobble.m_randomDelay);
                }
                wobble.m_delay = wobbleDelay;
                wobble.m_randomDelay = 0;
            }
			
			toAddObj.GetComponent<LinkEnable>().enabled = true;
			
			// Tiles sit by phase index, so skipped phases leave their slots and count towards the pages.
			curPhase = i+1;
		}
		
		// Counts up to the last tile created; for example a last tile at i = 8 gives 3 pages.
		pages = Mathf.CeilToInt((float)curPhase/4.0f);
		// Range and step follow the scaled page spacing the tiles are placed with.
		slideCanvas.minX = -actualPageSpacing*(pages-1)-slideCanvas.maxX;
		slideCanvas.snapX = actualPageSpacing;
		
		// Templates are hidden only after all clones exist; they stay in the scene for the next
		// DoReset to clone.
		m_unlockedGroup.SetActiveRecursively(false);
		m_lockedGroup.SetActiveRecursively(false);
		m_comingSoonGroup.SetActiveRecursively(false);
		m_buyLevelPackGroup.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	private void Update()
	{
		if (reset)
        {
			reset = false;
			DoReset();
		}
	}
}
