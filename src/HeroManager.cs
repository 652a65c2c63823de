/*
 * Handles hero selection. It swaps a living hero-slot Zombie in the level for the chosen hero
 * prefab. It also builds a sliding hero menu by cloning template GUI elements once per hero
 * definition, one snap width apart on a SlideCanvas, each page with a 3D hero preview. Static
 * fields keep state between calls: s_clonedElements holds the menu clones removed on the next
 * rebuild, s_clonedHeroes caches previews by UID, and s_active records that the canvas bounds are
 * already set. Picking a locked hero opens a popup that disables GUI hit checks until
 * HideHeroLockedStars restores them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class HeroManager
{

    /// <summary>
    /// Set after the first build and cleared on close. It lets the slide bounds and start page be
    /// set once per opening, so a rebuild keeps the current scroll.
    /// </summary>
    private static bool s_active;
    /// <summary>
    /// Every GUI clone made for the menu. Each rebuild destroys and clears these before cloning
    /// again.
    /// </summary>
    private static List<GameObject> s_clonedElements;

    /// <summary>
    /// Hero preview instances keyed by hero UID, so a rebuild retargets an existing preview instead
    /// of instantiating a new one.
    /// </summary>
    private static Dictionary<string, GameObject> s_clonedHeroes;
    /// <summary>
    /// Assigned right after the heroesGUI prefab is first loaded and built.
    /// </summary>
    public static BrainsssMenu s_backButton;

    
    static GameObject GetGameObject( string pName )
    {
        return ObjectRegister.GetObject<GameObject>( pName );
    }

    /// <summary>
    /// Replaces only the first living Zombie marked as a hero slot, in the order FindObjectsOfType
    /// returns them. When no such Zombie exists, nothing happens.
    /// </summary>
    public static void InsertHero( GameObject p_heroPrefab )
    {
        // The "as" cast yields null if the result is not a Zombie array, and the check below
        // covers that.
        var existing = Object.FindObjectsOfType( typeof( Zombie ) ) as Zombie[];

        if( existing == null || existing.Length == 0 )
            return;

        foreach( var current in existing )
        {
            if( current != null && current.Killed == false && current.m_heroSlot == true )
            {
                Replace( current, p_heroPrefab );
                return;
            }
        }
    }

    /// <summary>
    /// The hero spawns at the old Zombie's position and rotation. Its Zombie component is then
    /// registered with the entity manager and becomes the current hero, so the prefab must carry a
    /// Zombie.
    /// </summary>
    static void Replace( Zombie p_current, GameObject p_heroPrefab )
    {
        var parent = p_current.transform.parent;
        var pos = p_current.transform.position;
        var rot = p_current.transform.rotation;

        var go = BrainsssLevel.InstantiateCharacter( p_heroPrefab, pos, rot ) as GameObject;
        Object.Destroy( p_current.gameObject );
        
        BrainsssLevel.EntityManger.Add( go.GetComponent<Zombie>() );
        BrainsssEntityManager.m_hero = go.GetComponent<Zombie>();
    }

    public static GameObject GetHeroPrefab()
    {
        // Looks up the current hero's UID in the "heroes" prefab group.
        return PrefabLinks.Get( "heroes", GetHeroID() ) as GameObject;
    }

    public static string GetHeroID()
    {
        return BrainsssGlobals.Hero.UID;
    }

    /// <summary>
    /// Makes an active copy under the source's parent, shifted by p_offset from the source's local
    /// position. When a canvas is given, the copy joins its attached GUIs, and it is always
    /// recorded so the next rebuild destroys it.
    /// </summary>
    static GameObject CloneMenuElement( GameObject p_source, Vector3 p_offset, SlideCanvas p_canvas )
    {
        if( s_clonedElements == null )
            s_clonedElements = new List<GameObject>();

        var clone = Object.Instantiate( p_source ) as GameObject;
        clone.SetActiveRecursively( true );
        clone.transform.parent = p_source.transform.parent;

        clone.transform.localPosition = p_source.transform.localPosition + p_offset;

        if( p_canvas != null )
            p_canvas.m_attachedGUIs.Add( clone );

        s_clonedElements.Add( clone );

        return clone;
    }


    /// <summary>
    /// p_params is a hero UID, as set on each page button. Example: with 12 stars collected and a
    /// hero needing 20, the popup receives "20" and shows 8 more needed, and the selection does not
    /// change.
    /// </summary>
    public static void ToggleHero( string p_params )
    {
        var curStars = BrainsssUserStats.TotalStarsCollected;
        var def = HeroDef.Get( p_params );

        if( def == null )
            return;

        if( BrainsssUserStats.UnlockAllHeroes == false && curStars < def.m_stars )
        {
            ShowHeroLockedStars( def.m_stars.ToString() );
            return;
        }
        
        BrainsssGlobals.Hero = def;
        // A rebuild moves the checkmark and selected background to the new hero.
        EnableHeroMenu( true );
    }

    /// <summary>
    /// Passing true builds the menu or rebuilds it in place. Passing false drops the caches,
    /// destroys the menu object and clears s_active, so the next opening sets the slide bounds
    /// again.
    /// </summary>
    public static void EnableHeroMenu( bool p_value )
    {
        var menu      = GetGameObject( "heroesGUI" );

        if( s_clonedElements == null )
            s_clonedElements = new List<GameObject>();

        if( p_value == true )
        {
            // The menu is not loaded yet, so the prefab is instanced and the call repeats. The
            // second call finds heroesGUI and does the actual build.
            if( menu == null )
            {
                PrefabLoader.InstanceGameObject( "Prefabs/GUI/HeroesGUI" );
                EnableHeroMenu( p_value );

                s_backButton = ObjectRegister.GetComponent<BrainsssMenu>("heroesGUI.backButton");
            }
            else
            {
                // Old clones go first so that each rebuild starts from the templates alone.
                for( int i=0;i < s_clonedElements.Count;++i )
                {
                    var current = s_clonedElements[i];
                    Object.Destroy( current );
                }
                s_clonedElements.Clear();

                HeroDef.ParseGameData();

                var slideCanvas = ObjectRegister.GetComponent<SlideCanvas>("heroesGUI.slideCanvas");
                
                var sourceTitle      = ObjectRegister.GetComponent<GUIText>("heroesGUI.name");
                var sourceDesc       = ObjectRegister.GetComponent<GUIText>("heroesGUI.description");
                var sourceBackground = ObjectRegister.GetComponent<GUITexture>("heroesGUI.background");
                var sourceButton     = ObjectRegister.GetComponent<BrainsssMenu>("heroesGUI.button");
                var sourceChecked    = ObjectRegister.GetComponent<GUITexture>("heroesGUI.checked");
                var sourceLocked     = ObjectRegister.GetComponent<GUITexture>("heroesGUI.lockedTag");
                var sourceStar       = ObjectRegister.GetComponent<GUITexture>("heroesGUI.lockedStar");
                var sourceStarsText  = ObjectRegister.GetComponent<GUIText>("heroesGUI.starsNeeded");

                var sourcePrefab     = GetGameObject( "heroesGUI.heroPrefab" );
                var globalEnable     = ObjectRegister.GetComponent<LinkEnable>( "heroesGUI.global" );
                // The templates it hid at the end of the last build are shown again to be cloned.
                globalEnable.enabled = true;

                // The template preview stays hidden; only per-hero previews are shown.
                sourcePrefab.SetActiveRecursively( false );

                var prefab3d         = GetGameObject( "heroesGUI.3DPiv" );
                var prefabTarget     = GetGameObject( "heroesGUI.heroPosTarget" );

                var bgTextureSelect   = ObjectRegister.GetObject<Texture2D>("heroesGUI.bgTextureSelected");
                var bgTextureUnselect = ObjectRegister.GetObject<Texture2D>("heroesGUI.bgTextureUnselected");
                var bgTextureLocked   = ObjectRegister.GetObject<Texture2D>("heroesGUI.bgTextureLocked");

                
                var screenVec = ScreenHelper.Get().GetVec2();
                // sx is the page width: page n sits n times sx to the right of the templates.
                float sx      = slideCanvas.SnapX();

                prefab3d.transform.localScale = new Vector3( screenVec.x, screenVec.y, 1.0f );

                var offset  = new Vector3( sx, 0, 0 );

                int placeIndex = 0;

                var curHero = GetHeroID();
                var curStars = BrainsssUserStats.TotalStarsCollected;

                // Page index of the current hero, used below to choose the starting scroll
                // position.
                int defaultChoice = 0;

                var unlockAll = BrainsssUserStats.UnlockAllHeroes;
                
                // One page per hero definition, in list order. placeIndex counts the pages.
                foreach( var def in HeroDef.s_instancedDefs )
                {

                    var cloned = new List<GameObject>();
                    var bgTexture = bgTextureUnselect;

                    // Example: 12 stars against a requirement of 20 means locked, unless
                    // everything has been bought unlocked.
                    var isLocked = curStars < def.m_stars;
                    var isCurrent = curHero == def.UID;

                    if( unlockAll == true )
                        isLocked      = false;

                    // These are the templates cloned for the page. Lock tag, star and star text
                    // are added only for locked heroes, and the checkmark only for an unlocked
                    // current hero.
                    cloned.Add( sourceButton.gameObject );
                    cloned.Add( sourceBackground.gameObject );
                    cloned.Add( sourceTitle.gameObject );
                    cloned.Add( sourceDesc.gameObject );
                    cloned.Add( prefabTarget );

                    if( isLocked )
                    {
                        cloned.Add( sourceLocked.gameObject );
                        cloned.Add( sourceStar.gameObject );
                        cloned.Add( sourceStarsText.gameObject );
                    }
                    else if( isCurrent )
                    {
                        cloned.Add( sourceChecked.gameObject );
                    }

                    // The loop below pairs cloned[i] with gos[i], so it relies on the clones
                    // coming back in input order.
                    var gos = CloneHelper.CloneAsSet( cloned );
                    
                    if( s_clonedElements == null )
                        s_clonedElements = new List<GameObject>();

                    s_clonedElements.AddRange( gos );

                    // Maps each template to its clone on this page, so page parts can be found by
                    // template.
                    var dict = new Dictionary<GameObject, GameObject>();

                    for( int i = 0; i < cloned.Count; ++i )
                    {
                        dict.Add( cloned[i], gos[i] );
                        // Example: with sx 480, page 2's clones sit 960 right of their templates,
                        // plus the canvas's current slide.
                        slideCanvas.m_attachedGUIs.Add( gos[i] );

                        // The canvas moves its GUIs by changes only, so a rebuild on a slid page adds its offset.
                        gos[i].transform.localPosition = cloned[i].transform.localPosition + offset*placeIndex + new Vector3( slideCanvas.totalSlideX, 0, 0 );
                        // The page suffix keeps clone names distinct across pages.
                        gos[i].name += "_" + placeIndex;
                    }

                    var newButton = dict[ sourceButton.gameObject ].GetComponent<BrainsssMenu>();
                    // Pressing the button passes this UID to ToggleHero.
                    newButton.parameters = def.UID;

                    // Locked pages get the locked background and show the star requirement.
                    if( isLocked == true )
                    {
                        bgTexture = bgTextureLocked;
                        dict[ sourceStarsText.gameObject ].GetComponent<GUIText>().text = "" + def.m_stars;
                    }
                    else if( isCurrent == true )
                    {
                        bgTexture = bgTextureSelect;
                        // The current hero's button is switched off, so it cannot be picked again.
                        dict[ sourceButton.gameObject ].active = false;
                        defaultChoice = placeIndex;
                    }
                        
                    var newBg = dict[ sourceBackground.gameObject ];
                    var newBgGUITexture = newBg.GetComponent<GUITexture>();
                    newBgGUITexture.texture = bgTexture;

                    var newTitle = dict[ sourceTitle.gameObject ];
                    var newTitleGUIText = newTitle.GetComponent<GUIText>();
                    newTitleGUIText.text = def.m_name;

                    var newDesc = dict[ sourceDesc.gameObject ];
                    var newDescGUIText = newDesc.GetComponent<GUIText>();
                    newDescGUIText.text = def.m_description;

                    // make prefabs - clone

                    if( s_clonedHeroes == null )
                        s_clonedHeroes = new Dictionary<string, GameObject>();

                    GameObject hero = null;
                    // TryGetValue leaves hero null when the UID is not cached yet.
                    s_clonedHeroes.TryGetValue( def.UID, out hero );

                    if( hero == null )
                    {
                        // clone the prefab
                        hero = ( Object.Instantiate( PrefabLinks.Get( "heroesGUI", def.UID ) as GameObject) as GameObject );
                        // The preview's ConstrainPos source is this page's clone of the position
                        // target.
                        var constrainPos = hero.AddComponent<ConstrainPos>();

                        hero.transform.parent        = sourcePrefab.transform.parent;
                        hero.transform.localRotation = sourcePrefab.transform.localRotation;
                        hero.transform.localScale    = sourcePrefab.transform.localScale;
                        constrainPos.m_sourceTransform = dict[prefabTarget].transform;
                        hero.name = def.UID;

                        s_clonedHeroes.Add( def.UID, hero );
                    }
                    else
                    {
                        var constrainPos = hero.GetComponent<ConstrainPos>();
                        // The old target clone was destroyed at the start of this rebuild, so a
                        // cached preview must point at the new one.
                        constrainPos.m_sourceTransform = dict[prefabTarget].transform;
                    }

                    placeIndex++;
                }

                if( s_active == false )
                {
                    // Example: snapX 480, 4 heroes, maxX 0 gives minX = -1440 - 0 + 480 = -960,
                    // then maxX = -480. minX must be computed first, because it reads the original
                    // maxX.
                    slideCanvas.minX = -slideCanvas.snapX * (HeroDef.s_instancedDefs.Count-1) - slideCanvas.maxX + slideCanvas.snapX;
                    slideCanvas.maxX = -slideCanvas.snapX + slideCanvas.maxX;

                    // The start page is clamped to 1..Count-1, so a current hero at index 0 still
                    // starts at -1.
                    slideCanvas.SetSnappedSlidePosition( -Mathf.Clamp( defaultChoice, 1, HeroDef.s_instancedDefs.Count-1) );
                }

                s_active = true;

                // The templates are hidden again once all pages are cloned.
                globalEnable.enabled = false;
            }
        }
        else
        {
            if( s_clonedHeroes != null )
            {
                s_clonedHeroes.Clear();
                s_clonedHeroes = null;
            }

            if( s_clonedElements != null )
            {
                s_clonedElements.Clear();
                s_clonedElements = null;
            }

            Object.Destroy( menu );
            s_active = false;
        }
    }

    /// <summary>
    /// Costs 5000 bucks. With too few bucks, or when already unlocked, only the unavailable sound
    /// plays. Otherwise the cost is deducted, the popup is closed and the menu is rebuilt with
    /// every page unlocked.
    /// </summary>
    public static void UnlockAllHeroes()
    {
        int price = 5000;
        int bucks = BrainsssUserStats.TotalBrainsssBucks;

        if( bucks < price || BrainsssUserStats.UnlockAllHeroes == true )
        {
            BrainsssApplication.PlayAudioClipPicker( "MenuUnavailable" );
            return;
        }

        BrainsssUserStats.TotalBrainsssBucks += -1 * price;
        BrainsssUserStats.UnlockAllHeroes = true;

        HideHeroLockedStars();
        EnableHeroMenu( true );
    }

    /// <summary>
    /// Does nothing when no popup is present. Otherwise it restores the hit-check states saved on
    /// show and destroys the popup at once.
    /// </summary>
    public static void HideHeroLockedStars()
    {
        var mainContainer = GetGameObject( "HeroLockedStarsGroup" );

        if( mainContainer == null )
            return;

        if( s_heroLockedStarsState != null )
            GUIHitCheck.RestoreState( s_heroLockedStarsState );
        
        BrainsssApplication.PlayAudioClipPicker( "MenuForward" );
        Object.DestroyImmediate( mainContainer );
        mainContainer = null;
    }

    /// <summary>
    /// GUI hit-check states captured when the locked-stars popup opens.
    /// </summary>
    private static Dictionary<GUIHitCheck, bool> s_heroLockedStarsState;

    /// <summary>
    /// p_parameters is the required star count as text. If it does not parse, or the text object is
    /// missing, the shown number is left unchanged.
    /// </summary>
    public static void ShowHeroLockedStars( string p_parameters )
    {
        var mainContainer = GetGameObject( "HeroLockedStarsGroup" );

        if( mainContainer == null )
        {
            PrefabLoader.InstanceGameObject( "Prefabs/GUI/HeroLockedStarsGUI" );

            mainContainer = GetGameObject( "HeroLockedStarsGroup" );
        }

        // The state is stored before disabling so that hiding the popup can restore the earlier
        // state.
        s_heroLockedStarsState = GUIHitCheck.StoreState();
        GUIHitCheck.DisableAll();

        var linkEnable = mainContainer.GetComponent<LinkEnable>();

        if( linkEnable != null )
            linkEnable.enabled  = true;

        var starRemaining = ObjectRegister.GetComponent<GUIText>( "HeroLockedStarsText" );

        int amountForLock = -1;
        
        if( starRemaining != null && int.TryParse( p_parameters, out amountForLock ) )
        {
            starRemaining.text = "" + (amountForLock - BrainsssUserStats.TotalStarsCollected );
        }
    }
}
