/*
 * Holds a level's inspector settings and camera rig for the current scene, and exposes them
 * through static accessors backed by one registered instance. Start calls Initialize, which
 * registers that instance, builds the interface and entity managers, inserts the hero and sets up
 * zoom and fast forward. Each frame, Update first passes input handling to the interface manager,
 * even while paused. When not paused, it then applies a test zoom, fast forward, ambience audio
 * and star display, and starts whichever start-of-level pause coroutine is pending. Zoom levels
 * are indices into m_zoomStates tracked by the static s_zoomCurrent, and ApplyZoomOverTime
 * animates the camera transforms between them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region BrainsssLevel

public class BrainsssLevel : MonoBehaviour
{
	// Assigned in inspector
    public bool m_startPaused = false;
	/// <summary>
	/// Seconds that StartPauseDelayer keeps the game paused, counted in 0.1 s checks.
	/// </summary>
	public float m_startPausedDelay = 0.0f;
    /// <summary>
    /// Update starts PauseUntilFirstAction only while this is true and m_startPaused is false; the
    /// coroutine clears it, so it runs once.
    /// </summary>
    public bool m_pauseUntilFirstAction = true;
    /// <summary>
    /// Reported through IgnoreFirstTap only when BrainsssGlobals.CasualMode is true.
    /// </summary>
    public bool m_ignoreFirstTap = false;
    /// <summary>
    /// ApplyZoom overwrites this with a value chosen by zoom index.
    /// </summary>
    public float m_selectionScale = 1.0f;
	public float m_casualCameraOffset = 3.0f;
	public AudioClip music;

	/// <summary>
	/// Clip picker name passed to BrainsssApplication.PlayAudioClipPicker; an empty string turns
	/// ambience off.
	/// </summary>
	public string m_ambienceAudioClipPicker;
	/// <summary>
	/// CheckAmbience uses only the difference between max and min as the random wait, so min does
	/// not act as a lower bound on the gap.
	/// </summary>
	public float m_ambienceMin = 10.0f;
	public float m_ambienceMax = 20.0f;
	/// <summary>
	/// Game time at which the next ambience clip plays; Initialize seeds it and CheckAmbience
	/// advances it.
	/// </summary>
	float m_ambienceNext = 0.0f;

	/// <summary>
	/// These accessors return null, false or zero when no instance is registered, so they can be
	/// called before Start or after LoadLevel clears the instance.
	/// </summary>
	public static ShakeCheck ShakeCheck { get { if (_instance == null) return null; return _instance.m_shakeCheck; } }
	/// <summary>
	/// The getter is false outside casual mode even when the field is true, while the setter writes
	/// the field in any mode.
	/// </summary>
	public static bool IgnoreFirstTap { get { if (!BrainsssGlobals.CasualMode) return false; if (_instance == null) return false; return _instance.m_ignoreFirstTap; }
		set { if (_instance == null) return; _instance.m_ignoreFirstTap = value; } }

	public static float CasualCameraOffset { get { if (_instance == null) return 0.0f; return _instance.m_casualCameraOffset; } }

	public static bool IsNullInstance { get { return _instance == null; } }

    public static bool StartPaused { get { if (_instance == null) return false; return _instance.m_startPaused; }
        set { if (_instance == null) return; _instance.m_startPaused = value; } }
	public static float StartPausedDelay { get { if (_instance == null) return 0.0f; return _instance.m_startPausedDelay; } }

	public static AudioClip Music { get { if (_instance == null) return null; return _instance.music; } }

	public static BrainsssApplication ApplicationInstance { get { if (_instance == null) return null; return _instance.brainsssApplication; }
                                                            set { if (_instance == null) return; _instance.brainsssApplication = value; } }
    /// <summary>
    /// Null until Initialize builds it; PauseGame and SetZombieCollision check for this.
    /// </summary>
    public static BrainsssEntityManager EntityManger { get { if (_instance == null) return null; return _instance.entityManger; } }

	// This should equate to a single "player instance"
    [SerializeField,HideInInspector]
    public TrackInput m_selectionTouchTracker;
    [HideInInspector, SerializeField]
    public GameObject zombieTarget;
    [SerializeField,HideInInspector]
    public GameObject zombieTargetFailed;
    [SerializeField,HideInInspector]
	public Camera interfaceCamera;

    [SerializeField,HideInInspector]
    public Transform cameraPanTransform;
    [HideInInspector, SerializeField]
    public Transform cameraZoomTransform;
	public List<Transform> m_zombiePointers;
    /// <summary>
    /// Holds the X rotation of a zoom state; the pan transform holds the Y rotation and X/Z
    /// position, and the zoom transform holds a Z position taken from positionOffset.y.
    /// </summary>
    public Transform cameraXRotator;

    /// <summary>
    /// Ordered zoom levels: ZoomIn moves toward index 0 and ZoomOut toward the last index, and
    /// SelectionScale grows with the index.
    /// </summary>
    public List<BrainsssGameCameraZoomState> m_zoomStates;
    public int m_zoomDefault = 0;
    /// <summary>
    /// Index that Update applies once when m_applyZoom is set; ApplyZoom ignores out-of-range
    /// values.
    /// </summary>
    public int m_zoomTest = -1;
    /// <summary>
    /// Static, so it is shared by every instance and keeps its value across scene loads.
    /// </summary>
    static int s_zoomCurrent = -1;
    /// <summary>
    /// One-shot flag that Update clears before applying m_zoomTest.
    /// </summary>
    public bool m_applyZoom = false;

    public ShakeCheck m_shakeCheck;
    public bool debugDraw = false;

    public bool paused = false;

    /// <summary>
    /// Last collider state SetZombieCollision applied; it skips the zombie loop when asked for the
    /// same value.
    /// </summary>
    bool currentZombieCollision = false;
    bool initialized = false;
    LevelDef m_levelDef;
    InterfaceManager m_interfaceManager;
    BrainsssEntityManager entityManger;
    BrainsssApplication brainsssApplication;
    static BrainsssLevel _instance;
    float cacheUpdate = 0.333333f;
    int awarenessLimit = 20;
    /// <summary>
    /// Passed to the interface manager every frame; false once play has begun or while a pause or
    /// upgrade menu is open.
    /// </summary>
    bool m_waitingForFirstAction = true;

    public static int AwarenessLimit
    {
        get { if(_instance == null) return 0; return _instance.awarenessLimit; }
    }
    /// <summary>
    /// Forwards to GlobalGameManager, so it works without a registered instance.
    /// </summary>
    public static bool Paused { get { return GlobalGameManager.Paused; } set { GlobalGameManager.Paused = value; } }

    /// <summary>
    /// The getter reads the instance without a null check; SetZombieCollision reaches it only after
    /// EntityManger was non-null, which implies an instance.
    /// </summary>
    public static bool CurrentZombieCollision
    {
        get { return _instance.currentZombieCollision; }
		set { if (_instance == null) return; _instance.currentZombieCollision = value; }
    }

    /// <summary>
    /// These accessors dereference the instance directly and need Initialize to have run.
    /// </summary>
    public static Transform CameraPanTransform { get { return _instance.cameraPanTransform; } }
    public static Transform CameraZoomTransform { get { return _instance.cameraZoomTransform; } }
	public static InterfaceManager InterfaceManager { get { return _instance.m_interfaceManager; } }

	/// <summary>
	/// Returns float.MaxValue when there is no instance.
	/// </summary>
	public static float CacheUpdate { get { if (_instance == null) return float.MaxValue; return _instance.cacheUpdate; } }
    public static GameObject ZombieTarget { get { return _instance.zombieTarget; } }
    public static GameObject ZombieTargetFailed { get { return _instance.zombieTargetFailed; } }
	public static List<Transform> ZombiePointers { get { return _instance.m_zombiePointers; } }

    public static TrackInput SelectionTouchTracker
    {
        get { return _instance.m_selectionTouchTracker; }
    }
    public static float SelectionScale
    {
        get { if (_instance == null) return 1.0f; return _instance.m_selectionScale; }
        set { if (_instance == null) return; _instance.m_selectionScale = value; }
    }
    public static float DPIScaler
    {
        get
        {
            // Screen.dpi divided by 132; a 264 dpi screen gives 2.0. Unity reports dpi as 0 when
            // it is unknown, which makes the result 0.
            float offset = 132.0f;

            return Screen.dpi / offset;
        }
    }
	public static float ScreenPhysicalScaler
	{
		get
		{
			// ScreenHelper height divided by dpi and then by this value. A height of 1536 at 264
			// dpi gives 1536 / 264 ≈ 5.818, so the result is about 1.0. A dpi of 0 gives infinity.
			float offset = 5.818182f;
			return ScreenHelper.Get().m_height / Screen.dpi / offset;
		}
	}

    public static Camera InterfaceCamera
    {
        get { return _instance.interfaceCamera; }
    }

    public static Vector2 ExtentsCenter
    {
		get { return Vector2.zero; }
    }

    public static Vector2 ExtentsSize
    {
		get { return Vector2.one; }
    }

    public static bool DebugDraw { get { if(_instance == null) return false; return _instance.debugDraw; } set { if (_instance == null) return; _instance.debugDraw = value; } }
    public static float GameTime { get { return GlobalGameManager.GameTime; } }

    static BrainsssGameState GameState { get { return BrainsssGlobals.GameState; }
                                    set { BrainsssGlobals.GameState = value; } }
    public RageMeterGUI m_rageMeterGUI;
    public static RageMeterGUI RageMeterGUI { get { if (_instance == null) return null; return _instance.m_rageMeterGUI; } }
    /// <summary>
    /// Like ApplyRageTime and DoRageDeplete, this does nothing when there is no instance or rage
    /// meter.
    /// </summary>
    public static void RageMeterGUIReset()
    {
        if (_instance == null || _instance.m_rageMeterGUI == null) return;
        _instance.m_rageMeterGUI.Reset();
    }
    public static void ApplyRageTime(float p_time)
    {
        if (_instance == null || _instance.m_rageMeterGUI == null) return;
        _instance.m_rageMeterGUI.ApplyTime(p_time);        
    }
    public static void DoRageDeplete(float p_time)
    {
        if (_instance == null || _instance.m_rageMeterGUI == null) return;
        // The deplete time is set before DoDeplete so that call uses it.
        _instance.m_rageMeterGUI.m_depleteTime = p_time;
        _instance.m_rageMeterGUI.DoDeplete();   
    }

    static IEnumerator Sleep(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    /// <summary>
    /// Checks the name against LevelDef.GetAll first; an unknown name only logs a warning and no
    /// scene is loaded.
    /// </summary>
    public static void PlayMap(string level)
    {
        List<LevelDef> defs = LevelDef.GetAll(level);
        
        if (defs.Count == 0)
        {
            GlobalDebug.LogWarning("No definition for \"" + level + "\"");
            return;
        }

		LoadLevel(level, null);
    }

    /// <summary>
    /// Clears the registered instance first so static accessors fall back to defaults during
    /// teardown. It then deactivates every GameObject not in exclude, unloads unused assets and
    /// loads the scene by name.
    /// </summary>
    public static void LoadLevel(string level, List<GameObject> exclude)
    {
		_instance = null;

        GameObject[] allObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));

        for (int i = 0; i < allObjects.Length; ++i)
        {
            if (allObjects[i] == _instance) continue;
            if (exclude != null && ArrayFunc.Contains(exclude, allObjects[i])) continue;
            allObjects[i].active = false;
        }


		Resources.UnloadUnusedAssets();
        Application.LoadLevel(level);
    }

	/// <summary>
	/// The group methods forward to the interface manager. Negative IDs are ignored, and without an
	/// instance GroupGet returns -1 and GroupsGet returns an empty list.
	/// </summary>
	public static void GroupAdd(Zombie p_zombie, int p_groupID)
	{
		if (_instance == null || _instance.m_interfaceManager == null) return;
		if (p_groupID < 0) return;
		
		InterfaceManager.GroupAdd(p_zombie, p_groupID);
	}
	
	public static void GroupsAdd(Zombie p_zombie, List<int> p_groupIDs)
	{
		if (_instance == null || _instance.m_interfaceManager == null) return;
		if (p_groupIDs == null || p_groupIDs.Count == 0) return;
		
		InterfaceManager.GroupsAdd(p_zombie, p_groupIDs);
	}
	
    public static int GroupGet(Zombie p_zombie)
    {
		if (_instance == null || _instance.m_interfaceManager == null) return -1;
        return InterfaceManager.GroupGet(p_zombie);
    }
    
    public static List<int> GroupsGet(Zombie p_zombie)
    {
		if (_instance == null || _instance.m_interfaceManager == null) return new List<int>();
        return InterfaceManager.GroupsGet(p_zombie);
    }

	public static void GroupSelect(int p_groupID)
	{
		if (_instance == null || _instance.m_interfaceManager == null) return;
		if (p_groupID < 0) return;
		
		InterfaceManager.GroupSelect(p_groupID);
	}

	public static void GroupSet(int p_groupID)
	{
		if (_instance == null || _instance.m_interfaceManager == null) return;
		if (p_groupID < 0) return;
		
		InterfaceManager.GroupSet(p_groupID);
	}
	
	public static void SplitSelection()
	{
		if (_instance == null || _instance.m_interfaceManager == null) return;
		
		InterfaceManager.SplitSelection();
    }

	public static void SelectAll()
	{
		if (_instance == null || _instance.m_interfaceManager == null) return;
		
		InterfaceManager.SelectAll();
	}

    

    public static void ReturnToMenu()
    {
		LoadLevel("levelSelection", null);
    }

    public static void PauseGame(bool pValue)
    {
		PauseGame(pValue, false);
	}
	
	/// <summary>
	/// Pausing clears the fast-forward speed adjustment and unpausing reapplies it. It then sets
	/// the global pause flag and updates every entity that has an animation and no m_dontAnimPose
	/// flag. With p_finishAnim, entities clamp their animation instead of pausing it.
	/// </summary>
	public static void PauseGame(bool pValue, bool p_finishAnim)
	{
		if (pValue)
		{
			BrainsssFastForward.ClearSpeedAdjustment();
		}
		else
		{
			BrainsssFastForward.ApplySpeedAdjustment();
		}

		// Set before the entity manager check, so the global pause changes even when there are no
		// entities.
		Paused = pValue;

		if (EntityManger == null) return;
		
		for (int i = 0; i < EntityManger.Entities.Count; ++i)
		{
			Entity thisEnt = EntityManger.Entities[i];
			
			if (thisEnt == null) continue;
			if (thisEnt.animation == null) continue;
			if (thisEnt.m_dontAnimPose) continue;
			
			if (pValue)
			{
				if (p_finishAnim)
				{
					thisEnt.ClampAnimation();
				}
				else
				{
					thisEnt.PauseAnimation();
				}
			}
			else
			{
				thisEnt.UnpauseAnimation();
			}
		}
    }
    
    /// <summary>
    /// Both result handlers open the matching menu item, named after state.Result.m_name.
    /// </summary>
    public static void LevelFailure(BrainsssLevelStateManager state)
    {
        BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.LEVEL_FAILURE, state.Result.m_name, "LevelFailure");
    }
    
    public static void LevelSuccess(BrainsssLevelStateManager state)
    {
        BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.LEVEL_SUCCESS, state.Result.m_name, "LevelSuccess");
    }

    /// <summary>
    /// Called from Initialize; every static accessor reads the instance stored here.
    /// </summary>
    public static void SetGlobalSettings(BrainsssLevel inBrainsss)
    {
        _instance = inBrainsss;
		
    }
    
    /// <summary>
    /// An instance without a Character component is destroyed and null is returned; otherwise
    /// Character.Initialize runs before the object is returned.
    /// </summary>
    public static GameObject InstantiateCharacter(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        GameObject returnGO = (GameObject)Instantiate(prefab, pos, rot);
        
        if(NullHelper.IsNull(returnGO))
            return null;
        
        Character character = returnGO.GetComponent<Character>();
        
        if(NullHelper.IsNull(character))
        {
            Destroy(returnGO);
            return null;
        }        
        
        character.Initialize();
        
        return returnGO;
    }
    
    /// <summary>
    /// Returns the first definition found for the id, or null when there is none.
    /// </summary>
    public static CharacterDef GetCharacterDef(string id)
    {
        List<CharacterDef> defs = GetCharacterDefs(id);
        
        if(defs == null || defs.Count == 0)
            return null;
        
        return defs[0];
    }
    
    public static List<CharacterDef> GetCharacterDefs(string id)
    {
        return CharacterDef.GetMultiple(id);
    }

    /// <summary>
    /// Returns the first level definition for the id, or null when the list is null or empty.
    /// </summary>
    public static LevelDef GetLevelDef(string id)
    {
        List<LevelDef> defs = GetLevelDefs(id);
        
        if(defs == null || defs.Count == 0)
            return null;
        
        return defs[0];
    }
    
    public static List<LevelDef> GetLevelDefs(string id)
    {
        return LevelDef.GetAll(id);        
    }

	/// <summary>
	/// -1 when there is no instance or interface manager.
	/// </summary>
	public static float LastSelectionStarted { get { if (_instance == null || _instance.m_interfaceManager == null) return -1.0f; return _instance.m_interfaceManager.m_lastSelectionStarted; } }

	/// <summary>
	/// Plays nothing until game time reaches m_ambienceNext, then schedules the next clip a random
	/// 0 to (max − min) seconds later. With min 10 and max 20, the gaps fall between 0 and 10 s.
	/// </summary>
	void CheckAmbience()
	{
		if (m_ambienceAudioClipPicker == string.Empty) return;

		float diff = m_ambienceMax - m_ambienceMin;

		if (diff <= 0.0f) return;

		if (GameTime >= m_ambienceNext)
		{
			BrainsssApplication.PlayAudioClipPicker(m_ambienceAudioClipPicker);

			m_ambienceNext = GameTime + ( Random.value * diff );
		}
	}
	
	/// <summary>
	/// Runs once; the initialized flag makes later calls return at once. It registers this instance
	/// first so that static accessors used further down, such as EntityManger in
	/// SetZombieCollision, find it.
	/// </summary>
	void Initialize()
	{
		if (initialized == true) return;
		
		useGUILayout = false;
		
		SetGlobalSettings(this);

		if (Application.isEditor == false)
		{
			debugDraw = false;
		}
		
		// Turns off shadow casting and receiving on every MeshRenderer in the scene.
		MeshRenderer[] allMeshes = (MeshRenderer[])FindObjectsOfType(typeof(MeshRenderer));
		
		for (int reset = 0; reset < allMeshes.Length; ++reset)
		{
			allMeshes[reset].castShadows = false;
			allMeshes[reset].receiveShadows = false;
		}

		// The first ambience clip plays at a random game time between 0 and (max − min).
		m_ambienceNext = Random.value * (m_ambienceMax - m_ambienceMin);

		// An interface manager that already exists is kept.
		if (NullHelper.IsNull(m_interfaceManager)) m_interfaceManager = new InterfaceManager();

		// The entity manager is built from every Entity in the scene before SetZombieCollision
		// queries it for zombies.
		Entity[] allEnts = (Entity[])FindObjectsOfType(typeof(Entity));
		entityManger = new BrainsssEntityManager();
		entityManger.Add(allEnts, true);
		
		GameObject heroPrefab = HeroManager.GetHeroPrefab();
		HeroManager.InsertHero(heroPrefab);

        SetZombieCollision(false);

        s_zoomCurrent = m_zoomDefault;

        ApplyZoom(s_zoomCurrent);

        BrainsssFastForward.ApplySpeedAdjustment();

        // Runs as a coroutine on this behaviour, so it stops when this object is destroyed.
        StartCoroutine(DeadZoneRegister.OnGUIRender());

		initialized = true;
	}

    /// <summary>
    /// True at index 0, and also at -1 before any state is set.
    /// </summary>
    public static bool AtZoomMin()
    {
        return s_zoomCurrent <= 0;
    }
    
    /// <summary>
    /// Dereferences the instance. With an empty list, Count − 1 is -1, so this is true for any
    /// current index of -1 or more.
    /// </summary>
    public static bool AtZoomMax()
    {
        return s_zoomCurrent >= _instance.m_zoomStates.Count - 1;
    }

    /// <summary>
    /// Moves one index toward 0; does nothing at index 0, without an instance, or with no zoom
    /// states.
    /// </summary>
    public static void ZoomIn()
    {
        if (_instance == null)
            return;

        if (s_zoomCurrent <= 0)
            return;
        if (_instance.m_zoomStates == null || _instance.m_zoomStates.Count == 0)
            return;

        _instance.ApplyZoom(s_zoomCurrent - 1);
    }
    /// <summary>
    /// Moves one index toward the end; does nothing at the last index or with no zoom states.
    /// </summary>
    public static void ZoomOut()
    {
        if (_instance == null)
            return;

        if (_instance.m_zoomStates == null || _instance.m_zoomStates.Count == 0)
            return;

        if (s_zoomCurrent + 1 >= _instance.m_zoomStates.Count)
            return;

        _instance.ApplyZoom(s_zoomCurrent + 1);
    }

    /// <summary>
    /// Ignores out-of-range and current indices. It swaps the active zoom state, refreshes camera
    /// limits and pan scale, and picks a selection scale by index (0→0.7, 1→1.0, 2→1.3, 3 or
    /// more→1.5). It then animates the camera over 0.6 s.
    /// </summary>
    void ApplyZoom(int p_zoomState)
    {
        if (p_zoomState < 0 || p_zoomState >= m_zoomStates.Count) return;
        if (p_zoomState == s_zoomCurrent) return;

        int oldZoom = s_zoomCurrent;

		// The old state is deactivated when there is one (-1 means none yet).
		if (oldZoom >= 0 && oldZoom <= m_zoomStates.Count - 1) m_zoomStates[oldZoom].Deactivate();

        m_zoomStates[p_zoomState].Activate();
		InterfaceManager.SetCameraLimits();

		InterfaceManager.m_curZoomPanScale = m_zoomStates[p_zoomState].m_panningScale;

        s_zoomCurrent = p_zoomState;

        if(s_zoomCurrent == 0)
            SelectionScale = 0.7f;
        else if (s_zoomCurrent == 1)
            SelectionScale = 1.0f;
        else if (s_zoomCurrent == 2)
            SelectionScale = 1.3f;
        else if (s_zoomCurrent >= 3)
            SelectionScale = 1.5f;

        StartCoroutine(ApplyZoomOverTime(p_zoomState, 0.6f, oldZoom));
    }

    /// <summary>
    /// Finds the target pose by snapping the rig to the target state, shifting the pan so the world
    /// point under the pinch center stays put, and applying camera constraints. It then restores
    /// the old pose and blends toward that target, with s_zooming true until it finishes.
    /// </summary>
    IEnumerator ApplyZoomOverTime(int p_toZoomState, float p_time, int p_fromZoomState)
    {
		InterfaceManager.s_zooming = true;

		Vector2 pinchCenter = InterfaceManager.s_pinchCenter;
		if (p_toZoomState < p_fromZoomState)
		{
			// When moving to a lower index, the pinch X is mirrored: 0.2 becomes 0.8.
			pinchCenter = new Vector2(1.0f - pinchCenter.x, pinchCenter.y);
		}
		Vector2 worldPinchCenter = InterfaceManager.s_curCameraOBB2D.GetRelativePosition(pinchCenter);
		Vector3 startCenter = new Vector3(worldPinchCenter.x, 0.0f, worldPinchCenter.y);

		Quaternion curXRot = cameraXRotator.localRotation;
		Quaternion curPanRot = cameraPanTransform.localRotation;
		Vector3 curPanPos = cameraPanTransform.localPosition;
		Vector3 curZoomPos = cameraZoomTransform.localPosition;
		
		Quaternion xRot = Quaternion.Euler(m_zoomStates[p_toZoomState].m_rotationOffset.x,0,0);
		Quaternion panRot = Quaternion.Euler(0,m_zoomStates[p_toZoomState].m_rotationOffset.y,0);
		// The position offset is added to the current pan position, while the target rotations are
		// absolute.
		Vector3 panPos = cameraPanTransform.localPosition + new Vector3(m_zoomStates[p_toZoomState].m_positionOffset.x, 0, m_zoomStates[p_toZoomState].m_positionOffset.z);
        Vector3 zoomPos = new Vector3(0, 0, m_zoomStates[p_toZoomState].m_positionOffset.y);
        
		cameraXRotator.localRotation = xRot;
		cameraPanTransform.localRotation = panRot;
		cameraPanTransform.localPosition = panPos;
		cameraZoomTransform.localPosition = zoomPos;

		InterfaceManager.UpdateCameraOBB2D();

		Vector2 newWorldPinchCenter = InterfaceManager.s_curCameraOBB2D.GetRelativePosition(pinchCenter);
		Vector3 newCenter = new Vector3(newWorldPinchCenter.x, 0.0f, newWorldPinchCenter.y);
		// Moves the pan by the drift of the pinch point: a start center of (5,0,5) and a new
		// center of (7,0,4) shift it by (-2,0,1).
		cameraPanTransform.position += (startCenter - newCenter);

		InterfaceManager.UpdateCameraOBB2D();
		InterfaceManager.ApplyCameraConstraints();

		// Read after the constraints so the animation ends at the constrained position.
		panPos = cameraPanTransform.localPosition;
		cameraXRotator.localRotation = curXRot;
		cameraPanTransform.localRotation = curPanRot;
		cameraPanTransform.localPosition = curPanPos;
		cameraZoomTransform.localPosition = curZoomPos;

        // Elapsed time is measured with the real-time clock, not scaled game time.
        float startTime = Time.realtimeSinceStartup;
        float timeDif = 0.0f;
        float timeStep = 0.0333f;

        bool loop = true;
        
        while (loop)
        {
            float factor = timeDif / p_time;
            
            // Clamping to p_time makes this factor 1 and ends the loop. Example: with 0.6 s
            // and 0.0333 s steps, a step at 0.58 s is clamped to 0.6.
            if (timeDif + timeStep > p_time)
            {
                timeDif = p_time;
                factor = 1.0f;
            }
            
            // Each step lerps from the current, already moved pose by the elapsed fraction, so the
            // motion eases in. A factor of 1 lands exactly on the target.
            cameraXRotator.localRotation = Quaternion.Lerp(cameraXRotator.localRotation, xRot, factor);
            CameraPanTransform.localRotation = Quaternion.Lerp(cameraPanTransform.localRotation, panRot, factor);
            CameraPanTransform.localPosition = Vector3.Lerp(CameraPanTransform.localPosition, panPos, factor);
            CameraZoomTransform.localPosition = Vector3.Lerp(CameraZoomTransform.localPosition, zoomPos, factor);
            
            if (timeDif >= p_time)
                break;
                
            yield return new WaitForSeconds(timeStep);
            
            timeDif = Time.realtimeSinceStartup - startTime;
        }

        InterfaceManager.UpdateCameraOBB2D();

		InterfaceManager.s_zooming = false;
    }

    /// <summary>
    /// Moves the zoom transform along Z from the current state's offset toward offset ± 2 by
    /// |p_factor|; a factor of -0.5 gives offset − 1. It needs s_zoomCurrent to be a valid index.
    /// </summary>
    public static void RubberZoom(float p_factor)
    {
        float zoomDif = 2;

        if (p_factor < 0)
            zoomDif *= -1;

        Vector3 zoomPosMax = new Vector3(0, 0, _instance.m_zoomStates[s_zoomCurrent].m_positionOffset.y + zoomDif);
        Vector3 zoomPosMin = new Vector3(0, 0, _instance.m_zoomStates[s_zoomCurrent].m_positionOffset.y);

        CameraZoomTransform.localPosition = Vector3.Lerp(zoomPosMin, zoomPosMax, Mathf.Abs(p_factor));
    }

    /// <summary>
    /// Enables or disables the collider of each zombie that is not null and not killed. It does
    /// nothing without an entity manager or when the value matches the tracked flag.
    /// </summary>
    public static void SetZombieCollision(bool in_value)
    {
        if (EntityManger == null) return;

        List<Entity> zombies = EntityManger.GetEntitySet(typeof(Zombie));
        
        if (CurrentZombieCollision == in_value) return;
        
        for (int i = 0; i < zombies.Count; ++i)
        {
            if (zombies[i] == null || zombies[i].Killed) continue;
			zombies[i].EntityCollider.enabled = in_value;
        }

        CurrentZombieCollision = in_value;        
    }

	/// <summary>
	/// The level initializes before the global game manager is cleared and re-initialized.
	/// </summary>
	void Start()
	{
		Initialize();
        GlobalGameManager.Clear();
        GlobalGameManager.Initialize();
	}

	/// <summary>
	/// Sets the flag that StartPauseDelayer reads at its next 0.1 s check, and jumps every
	/// animation on the zoom transform's parent to its end. This needs the zoom transform to have a
	/// parent.
	/// </summary>
	public static void EndStartPaused()
	{
		if (_instance == null) return;

		_instance.m_endPauseDelayer = true;

		// Handle the intro anims, better than clamping
		if (_instance.cameraZoomTransform.parent.animation != null)
		{
			foreach (AnimationState animState in _instance.cameraZoomTransform.parent.animation)
			{
				animState.normalizedTime = 1.0f;
			}
		}
	}

    /// <summary>
    /// Clears both start-pause flags so Update does not start it again, then pauses and blocks
    /// targeting. Each fixed update it lifts the block once zombies are selected and tracks whether
    /// a menu is open. It unpauses once the interface manager reports the first action.
    /// </summary>
    IEnumerator PauseUntilFirstAction()
    {
		InterfaceManager.m_blockTarget = true;
		m_pauseUntilFirstAction = false;
        m_startPaused = false;
		PauseGame(true);
		
		m_waitingForFirstAction = true;

		if (EntityManger != null)
		{
			for(int i=0;i<EntityManger.Entities.Count;++i)
			{
				Entity thisEnt = EntityManger.Entities[i];
				
				if (thisEnt == null) continue;
				if (thisEnt.animation == null) continue;
				if (thisEnt.m_dontAnimPose) continue;
				
				thisEnt.animation.Play();
			}
		}

		while (!InterfaceManager.s_firstAction)
		{
			if (InterfaceManager.m_blockTarget)
			{
				if (m_interfaceManager.selectedZombies != null && m_interfaceManager.selectedZombies.Count > 0)
				{
					InterfaceManager.m_blockTarget = false;
				}
			}

			if (GameState == BrainsssGameState.PAUSE_MENU || GameState == BrainsssGameState.GAME_LEVEL_UPGRAGES)
			{
				m_waitingForFirstAction = false;
			}
			else
			{
				m_waitingForFirstAction = true;
			}

			yield return new WaitForFixedUpdate();
		}

		m_waitingForFirstAction = false;
		InterfaceManager.m_blockTarget = false;
		PauseGame(false);
    }

    bool m_endPauseDelayer = false;
    /// <summary>
    /// Clears StartPaused, pauses, then counts up in 0.1 s steps. A 1.0 s delay takes about 10
    /// checks. m_endPauseDelayer pushes the count past the total so the loop exits at the next
    /// check. A delay of 0 unpauses at once.
    /// </summary>
    IEnumerator StartPauseDelayer()
    {
        StartPaused = false;
        PauseGame(true);

        float delayTotal = StartPausedDelay;
        float unpauseCheckInterval = 0.1f;
        float delayTime = 0;

        while (delayTime < delayTotal)
        {
            yield return new WaitForSeconds(unpauseCheckInterval);
            delayTime += unpauseCheckInterval;
            if (m_endPauseDelayer)
            {
                delayTime = delayTotal + unpauseCheckInterval;
            }
            
        }

        m_endPauseDelayer = false;
		PauseGame(false);
    }

    private void OnDestroy()
    {
        GlobalGameManager.Clear();
        if (m_interfaceManager != null)
            m_interfaceManager.OnDestroy();
    }
    /// <summary>
    /// Star count last shown; it starts at 3 so the first drop plays the fall animations.
    /// </summary>
    int m_levelStars = 3;
    /// <summary>
    /// Going from 3 to 1 plays StarFall on both star animations; going from 1 to 3 plays StarAppear
    /// on both; going from 2 to 3 plays only the first.
    /// </summary>
    void UpdateStars()
    {
        if (m_rageMeterGUI == null) return;

        int newStars = BrainsssApplication.GetCurrentLevelStars();


        if (newStars < m_levelStars)
        {
            if (newStars <= 2 && m_levelStars >= 3)            
                m_rageMeterGUI.m_levelGUIStart01_anim.Play("StarFall", PlayMode.StopAll);
            
            if (newStars <= 1)            
                m_rageMeterGUI.m_levelGUIStart02_anim.Play("StarFall", PlayMode.StopAll);

            m_levelStars = newStars;
        }

        if (newStars > m_levelStars)
        {            
            if (newStars == 3)
                m_rageMeterGUI.m_levelGUIStart01_anim.Play("StarAppear", PlayMode.StopAll);
            
            if (m_levelStars < 2)
                m_rageMeterGUI.m_levelGUIStart02_anim.Play("StarAppear", PlayMode.StopAll);

            m_levelStars = newStars;
            
        }

        
    }

	/// <summary>
	/// The interface manager updates even while paused, so menus and input keep working.
	/// </summary>
	void Update()
	{
        if(m_interfaceManager != null)
            m_interfaceManager.Update(m_waitingForFirstAction);

		if (Paused) return;

        if (m_applyZoom)
        {
            m_applyZoom = false;
            ApplyZoom(m_zoomTest);
        }

        BrainsssFastForward.UpdateFastForward(BrainsssGlobals.CurrentLevel);

		CheckAmbience();

        UpdateStars();

		// Each start-pause coroutine clears its own flag and pauses the game, and Update returns
		// early while paused, so each one starts only once.
		if (StartPaused)
		{
            StartCoroutine(StartPauseDelayer());
		}

        else if (m_pauseUntilFirstAction)
        {
            StartCoroutine(PauseUntilFirstAction());
        }
        else
        {
			// With no start-of-level pause pending, the interface manager is told play has begun.
			m_waitingForFirstAction = false;
        }
	}
}

#endregion // BrainsssLevel
