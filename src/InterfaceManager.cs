/*
 * Turns touch, mouse-wheel and key input into unit selection, move orders, numbered unit groups
 * and camera pan and zoom. Update runs once per frame. It retries lazy initialization, then calls
 * UpdateInputStatus, which drives the ControlState machine and leaves flags behind. Update then
 * acts on those flags: DoSelection while paint-selecting, PanCamera while two fingers pan, the
 * static zoom requests, and ShowTarget or SetTarget after a tap. The current selection is the
 * selectedZombies list, which AddSelection, ClearSelection, SelectAll, SplitSelection and the
 * group methods all change; numbered groups keep their own lists in m_selectionGroups. Camera
 * state is held in static fields so the static ApplyCameraConstraints can use it, and OnDestroy
 * resets those statics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class InterfaceManager {
	#region Public variables

	/// <summary>
	/// panningCamera is set by PanCamera on every panning frame and cleared by EndPanCamera on the
	/// first frame after the pan stops.
	/// </summary>
	public bool inputPanActive = false;
	public bool panningCamera = false;

	/// <summary>
	/// True from the first DoSelection call of a paint gesture until EndSelection; Update uses it
	/// to notice the frame when painting has stopped.
	/// </summary>
	public bool selectingActive = false;
	public bool inputSelectReleased = false;
	public float inputSelectStartTime = 0;
	public Vector2 inputSelectStartPos = Vector2.zero;

	public bool doubleTap = false;
	public bool inputZombieTargetActivated = false;

	public Vector3 zombieTarget = new Vector3();
	public Camera cameraObj;

	/// <summary>
	/// EntityGroup pair: StopGroupSelection promotes the buffer to activeSelection and starts a new
	/// empty buffer; Update recreates either one if it is null.
	/// </summary>
	public EntityGroup activeSelection = null;

	public GameObject stepObject;
	public GameObject pathObject;
	public GameObject selectionDecal;

	#endregion

	private EntityGroup bufferSelection = null;
	private List<EntityGroup> allSelections = null;

    public TrackInput m_selectionTouchTracker;

    /// <summary>
    /// When true, SetTarget, ShowTarget and ShowFailedTarget return without doing anything.
    /// </summary>
    public bool m_blockTarget;
	
	/// <summary>
	/// Grid position of the last order. Vector3.zero counts as "no order yet", so an extend tap
	/// does not drop a waypoint at that point.
	/// </summary>
	private Vector3 m_lastPathSetPos = Vector3.zero;

    /// <summary>
    /// Set at the start of a paint gesture. The first AddSelection call then discards the old
    /// selection and clears this flag again by creating a new list.
    /// </summary>
    private bool startNewSelection = false;
    public float m_lastSelectionStarted = -1f;

	private bool m_initialized = false;
	
	private GameObject[] createdSelectionDecals;
    private Vector2 screenPos;
	public static Transform s_cameraPanTransform;
	private Vector2 m_relCameraPan;
	public static OBB2D[] s_cameraCollisions;
	public static OBB2D s_curCameraOBB2D;
	
	/// <summary>
	/// Maps hit colliders to their Zombie, so repeated sphere-cast hits skip the parent
	/// GetComponent lookup.
	/// </summary>
	private Dictionary<Collider , Zombie> m_colliderEntityCache;

    /// <summary>
    /// Multiplies the pan distance in PanCamera.
    /// </summary>
    public float m_curZoomPanScale = 1f;

	/// <summary>
	/// Current selection. It can be null: DeselectAll sets it to null, and so does Update once
	/// every member has died. Callers create it again when they need it.
	/// </summary>
	public List<Zombie> selectedZombies;

	/// <summary>
	/// Time of the last issued order. Update issues at most one order per 0.25 s.
	/// </summary>
	private float m_lastSetTarget = 0f;

	private bool m_twoTouchActive;
	private Vector2 m_touchStartPos0;
	private Vector2 m_touchStartPos1;
	private float m_touchStartTime0;
	private float m_touchStartTime1;
	private Vector2 m_touchLastPos0;
	private Vector2 m_touchLastPos1;
	private int m_lastFirstTouchIndex;
	private int m_lastTouchCount;
	private bool m_paintSelectActive;
	/// <summary>
	/// Set by the ControlState machine in UpdateInputStatus and read later in the same frame by
	/// Update to preview or issue a move order.
	/// </summary>
	private bool m_targetSet;
	private bool m_showInitialTarget;
	private bool m_extendTargetSet;

	/// <summary>
	/// True while the state machine is in PANNING; Update pans only while it is set and no zoom is
	/// running.
	/// </summary>
	public static bool s_cameraPanActive;
	private bool m_cameraPanWasActive;
	private bool m_cameraZoomActive;

	/// <summary>
	/// Parallel lists: index i holds a waypoint marker and its "disabled" twin. SetTarget keeps at
	/// most 10 pairs.
	/// </summary>
	private List<GameObject> m_spawnedTargetWaypoints;
	private List<GameObject> m_spawnedTargetWaypointDisables;
	
	/// <summary>
	/// s_doZoomIn and s_doZoomOut are requests set by the pinch logic and consumed by Update;
	/// s_zooming blocks all zoom handling while it is true.
	/// </summary>
	public static bool s_zooming = false;
	public static bool s_doZoomIn = false;
	public static bool s_doZoomOut = false;

    /// <summary>
    /// Rubber zoom gives partial pinch feedback. The factor is signed (positive for pinch out,
    /// negative for pinch in) and Update decays it back to zero.
    /// </summary>
    private static bool s_doRubberZoomIn = false;
    private static bool s_doRubberZoomOut = false;
    private static float s_rubberZoomFactor = 0f;
	
	/// <summary>
	/// World position the pan transform was last moved to after limit correction.
	/// </summary>
	public static Vector3 s_cameraPositionTarget = Vector3.zero;

    /// <summary>
    /// Group id to member list. Members are not removed when they die, so counts can include dead
    /// units.
    /// </summary>
    private Dictionary<int, List<Zombie>> m_selectionGroups;

	public static bool s_firstAction = false;
    /// <summary>
    /// Midpoint of the last zooming pinch, as a fraction of the screen. The initializer puts it at
    /// the screen centre (0.5, 0.5).
    /// </summary>
    public static Vector2 s_pinchCenter = Vector2.one / 2;

	#region Constructors

	/// <summary>
	/// Initialize may defer itself; Update calls it again every frame until it completes.
	/// </summary>
	public InterfaceManager() {
		Initialize();
	}

	#endregion

	#region Helper Methods

	/// <summary>
	/// inScreenPos is a viewport position (0..1 on each axis), not pixels. The ray is limited to
	/// 1000 units and one layer; for example, layerIndex 10 gives mask 1024.
	/// </summary>
	private bool DoHit(Vector2 inScreenPos, int layerIndex, out RaycastHit inHit) {
		int layerMask = 1 << layerIndex;
		Ray r = cameraObj.ViewportPointToRay(new Vector3(inScreenPos.x, inScreenPos.y, 0));

		return Physics.Raycast(r, out inHit, 1000, layerMask);
	}

    /// <summary>
    /// Sphere cast of radius width along the viewport ray. It returns true only when at least one
    /// collider was hit.
    /// </summary>
    private bool DoHit(Vector2 inScreenPos, float width, int layerIndex, out RaycastHit[] inHits)
    {
        int layerMask = 1 << layerIndex;
        Ray ray = cameraObj.ViewportPointToRay(new Vector3(inScreenPos.x, inScreenPos.y, 0));
        inHits = Physics.SphereCastAll(ray, width, 1000, layerMask);
        if (inHits != null && inHits.Length > 0)
        {
            return true;
        }
        return false;
    }

	#endregion

	#region Entity Selection

	private void StopGroupSelection() {
		activeSelection = bufferSelection;
		bufferSelection = new EntityGroup();
	}

	#endregion

	#region Interface Update

	/// <summary>
	/// Sets up selection groups, camera limits, the collider cache and the camera references once.
	/// The m_initialized flag makes later calls return immediately.
	/// </summary>
	private void Initialize()
	{
		if (m_initialized)
		{
			return;
		}

		// Setup is deferred while any finger is on the screen, so it runs on the first frame with
		// no touches.
		if (Input.touchCount > 0)
		{
			return;
		}

		s_firstAction = false;
		DeadZoneRegister.Initialize();

		activeSelection = new EntityGroup();
		bufferSelection = new EntityGroup();

		m_selectionTouchTracker = BrainsssLevel.SelectionTouchTracker;
		s_cameraPanTransform = BrainsssLevel.CameraPanTransform;

		// SetCameraLimits must run before any camera move, because ApplyCameraConstraints and
		// PanCamera read s_cameraCollisions.
		SetCameraLimits();

		m_colliderEntityCache = new Dictionary<Collider, Zombie>();

		cameraObj = BrainsssLevel.InterfaceCamera;

		// Starts the camera target at the pan transform's current position; this requires
		// BrainsssLevel.CameraPanTransform to be set.
		s_cameraPositionTarget = s_cameraPanTransform.position;

		m_initialized = true;
	}

	/// <summary>
	/// Destroys every decal object and drops the array; an empty or null array is left as it is.
	/// </summary>
	private void ClearSelectionDecals() {
		if(createdSelectionDecals == null || createdSelectionDecals.Length == 0) {
			return;
		}

		for(int i = 0; i < createdSelectionDecals.Length; i++) {
			Object.Destroy(createdSelectionDecals[i]);
		}

		createdSelectionDecals = null;
	}


	/// <summary>
	/// Stores a copy of the current selection under p_groupID, replacing any earlier group with
	/// that id. Because it is a copy, later selection changes do not alter the group. It then plays
	/// the group's highlight effect and refreshes the count labels.
	/// </summary>
	public void GroupSet(int p_groupID)
	{
		if (m_selectionGroups == null)
		{
			m_selectionGroups = new Dictionary<int, List<Zombie>>();
		}

		if (selectedZombies == null)
		{
			selectedZombies = new List<Zombie>();
		}

		if (m_selectionGroups.ContainsKey(p_groupID))
		{
			m_selectionGroups[p_groupID] = new List<Zombie>(selectedZombies);
		}
		else
		{
			m_selectionGroups.Add(p_groupID, new List<Zombie>(selectedZombies));
		}

		// Ids 2, 3 and 4 have their own effect; id 1 and any other id use the first one. A missing
		// effect is skipped.
		string effectName = "Grouping.Highlight01";
		if (p_groupID == 2)
		{
			effectName = "Grouping.Highlight02";
		}
		else if (p_groupID == 3)
		{
			effectName = "Grouping.Highlight03";
		}
		else if (p_groupID == 4)
		{
			effectName = "Grouping.Highlight04";
		}

		ParticleSystem ps = ObjectRegister.GetComponent<ParticleSystem>(effectName);
		if (ps != null) {
			ps.Play();
		}

		
		UpdateGroupText();
	}


	/// <summary>
	/// Replaces the selection with the live members of a group. Null and killed members are skipped
	/// but stay in the group.
	/// </summary>
	public void GroupSelect(int p_groupID)
	{
		if (m_selectionGroups == null || m_selectionGroups.Count == 0)
		{
			return;
		}

		List<Zombie> group = null;
		if (!m_selectionGroups.TryGetValue(p_groupID, out group))
		{
			return;
		}

		// A copy is needed because ClearSelection empties this same list object.
		List<Zombie> oldSelection = selectedZombies != null ? new List<Zombie>(selectedZombies) : new List<Zombie>();

		ClearSelection();
		if (selectedZombies == null)
		{
			selectedZombies = new List<Zombie>();
		}

		// Example: the selection is {A,B}. Recalling the group {A,B} adds no new units, so the
		// camera jumps to them. Recalling {A,C} adds C, so it does not jump. If every member is
		// dead, the new selection is empty and SelectedCenter returns the last remembered centre.
		bool noNewUnits = true;
		foreach (Zombie m in group)
		{
			if (m == null || m.Killed)
			{
				continue;
			}

			if (selectedZombies.Contains(m))
			{
				continue;
			}

			// noNewUnits stays true only when every live unit of the group
			// was already selected, and only then does the camera jump.
			if (noNewUnits && oldSelection.Contains(m) == false)
			{
				noNewUnits = false;
			}

			selectedZombies.Add(m);
			m.SetSelection(true);
		}

		if (noNewUnits)
		{
			PanCameraToInstant(SelectedCenter(), BrainsssLevel.CasualCameraOffset);
		}
	}

	
	/// <summary>
	/// Adds one live zombie to a group, creating the group if needed and skipping duplicates.
	/// Unlike GroupsAdd, it accepts any id.
	/// </summary>
	public void GroupAdd(Zombie p_zombie, int p_groupID)
	{
		if (p_zombie == null || p_zombie.Killed)
		{
			return;
		}

		if (m_selectionGroups == null)
		{
			m_selectionGroups = new Dictionary<int, List<Zombie>>();
		}

		if (m_selectionGroups.ContainsKey(p_groupID))
		{
			if (m_selectionGroups[p_groupID] == null)
			{
				m_selectionGroups[p_groupID] = new List<Zombie>();
			}

			if (!m_selectionGroups[p_groupID].Contains(p_zombie))
			{
				m_selectionGroups[p_groupID].Add(p_zombie);
			}
		}
		else
		{
			m_selectionGroups.Add(p_groupID, new List<Zombie>());

			m_selectionGroups[p_groupID].Add(p_zombie);
		}

		UpdateGroupText();
	}

	/// <summary>
	/// Adds a live zombie to several groups at once; ids below 1 are skipped and duplicates are not
	/// added twice.
	/// </summary>
	public void GroupsAdd(Zombie p_zombie, List<int> p_groupIDs)
	{
		if (p_zombie == null || p_zombie.Killed)
		{
			return;
		}

		if (m_selectionGroups == null)
		{
			m_selectionGroups = new Dictionary<int, List<Zombie>>();
		}

		foreach (int groupID in p_groupIDs)
		{
			if (groupID < 1)
			{
				continue;
			}

			if (m_selectionGroups.ContainsKey(groupID))
			{
				if (m_selectionGroups[groupID] == null)
				{
					 m_selectionGroups[groupID] = new List<Zombie>();
				}

				if (!m_selectionGroups[groupID].Contains(p_zombie))
				{
					m_selectionGroups[groupID].Add(p_zombie);
				}
			}
			else
			{
				m_selectionGroups.Add(groupID, new List<Zombie>());

				m_selectionGroups[groupID].Add(p_zombie);
			}
		}

		UpdateGroupText();
	}

	/// <summary>
	/// Returns the key of whichever group containing p_zombie the dictionary enumerates first, or
	/// -1 if there are no groups or no match.
	/// </summary>
	public int GroupGet(Zombie p_zombie)
	{
		if (m_selectionGroups == null || m_selectionGroups.Count == 0)
		{
			return -1;
		}

		foreach (KeyValuePair<int, List<Zombie>> kvp in m_selectionGroups)
		{
			if (kvp.Value == null || kvp.Value.Count == 0)
			{
				continue;
			}

			if (kvp.Value.Contains(p_zombie))
			{
				return kvp.Key;
			}
		}

		return -1;
	}
    /// <summary>
    /// Same search as GroupGet, but returns every matching key. The result is an empty list, not
    /// null, when there is no match.
    /// </summary>
    public List<int> GroupsGet(Zombie p_zombie)
    {
        List<int> groups = new List<int>();

        if (m_selectionGroups == null || m_selectionGroups.Count == 0)
        {
            return groups;
        }

        foreach (KeyValuePair<int, List<Zombie>> kvp in m_selectionGroups)
        {
            if (kvp.Value == null || kvp.Value.Count == 0)
            {
                continue;
            }

            if (kvp.Value.Contains(p_zombie))
            {
                groups.Add(kvp.Key);
            }
        }

        return groups;
    }

	/// <summary>
	/// Writes each group's member count to its label as two digits; for example, 3 becomes "03".
	/// Ids other than 2, 3 and 4 write to the first label.
	/// </summary>
	public void UpdateGroupText()
	{
		if (m_selectionGroups == null || m_selectionGroups.Count == 0)
		{
			return;
		}

		foreach (KeyValuePair<int, List<Zombie>> kvp in m_selectionGroups)
		{
			int groupCount = 0;
			if (kvp.Value != null)
			{
				groupCount = kvp.Value.Count;
			}

			string controlName = "Grouping.Text01";
			if (kvp.Key == 2)
			{
				controlName = "Grouping.Text02";
			}
			else if (kvp.Key == 3)
			{
				controlName = "Grouping.Text03";
			}
			else if (kvp.Key == 4)
			{
				controlName = "Grouping.Text04";
			}

			ObjectRegister.GetComponent<GUIText>(controlName).text = string.Format("{0:00}", groupCount);
		}
	}

	/// <summary>
	/// Adds every live, selectable zombie to the selection without duplicates, keeping the units
	/// already selected. Each entity from the Zombie set is cast directly to Zombie.
	/// </summary>
	public void SelectAll()
	{
		List<Entity> entities = BrainsssLevel.EntityManger.GetEntitySet(typeof(Zombie));
		if (selectedZombies == null)
		{
			selectedZombies = new List<Zombie>();
		}

		foreach (Entity e in entities)
		{
			Zombie z = (Zombie)e;
			if (z == null || z.Killed || z.m_unselectable)
			{
				continue;
			}

			if (selectedZombies.Contains(z))
			{
				continue;
			}

			selectedZombies.Add(z);
			z.SetSelection(true);
		}
	}

	/// <summary>
	/// Keeps the first half of the selection and deselects the rest. The hero is never dropped.
	/// </summary>
	public void SplitSelection()
	{
		if (selectedZombies == null || selectedZombies.Count < 2)
		{
			return;
		}

		for (int i = selectedZombies.Count -1; i >=0; i--)
		{
			if (selectedZombies[i] == null || selectedZombies[i].Killed || selectedZombies[i].m_unselectable)
			{
				selectedZombies.RemoveAt(i);
			}
		}
		// Example: [A,B,C,H,E] gives splitIndex 2. E is removed. H is skipped and splitIndex drops
		// to 1, so C and B are also removed, leaving [A,H]: two units, the same count as without a
		// hero.
		int splitIndex = Mathf.Max(0, Mathf.FloorToInt(selectedZombies.Count / 2f));
		bool hasHero = false;

		Zombie hero = BrainsssEntityManager.m_hero;
		if (hero != null && hero.Killed == false && selectedZombies.Contains(hero))
		{
			hasHero = true;
		}

		for (int i = selectedZombies.Count - 1; i >= splitIndex; i--)
		{
			if (selectedZombies[i] == hero)
			{
				splitIndex = Mathf.Max(0, splitIndex - 1);
				continue;
			}

			selectedZombies[i].SetSelection(false);
			selectedZombies.RemoveAt(i);
		}
	}

	#endregion


	/// <summary>
	/// Converts pixels to a fraction of the screen; for example, (480,320) on a 960x640 screen
	/// gives (0.5,0.5).
	/// </summary>
	private Vector2 GetRelativeScreenPos(Vector2 p_pos)
	{
		Vector2 rel = new Vector2(float.MinValue, float.MinValue);

		rel.x = p_pos.x / ScreenHelper.Get().m_width;
		rel.y = p_pos.y / ScreenHelper.Get().m_height;

		return rel;
	}

	/// <summary>
	/// States of the touch gesture machine run by UpdateInputStatus.
	/// </summary>
	private enum ControlState
	{
		NONE = 0,
		SELECTING,
		SET_TARGET_WAIT_FOR_EXTEND,
		SET_TARGET,
		SET_TARGET_EXTEND,
		PANNING,
		PANNING_0,
		PANNING_1
	}

	private ControlState m_currentState;

	/// <summary>
	/// Per-frame flags for the touch with fingerId 0 (suffix 0) and the first touch with a higher
	/// fingerId (suffix 1). UpdateInputStatus rebuilds them every frame.
	/// </summary>
	private bool m_bDown0;
	private bool m_bUp0;
	private bool m_bDrag0;
	/// <summary>
	/// m_bDragStart0 is -1 while no one-finger drag is being measured; m_bDragPos0 is where that
	/// drag started, in pixels.
	/// </summary>
	private float m_bDragStart0 = -1;
	private Vector2 m_bDownPos0 = Vector2.zero;
	private Vector2 m_bDragPos0 = Vector2.zero;
	private Vector2 m_bDownRelPos0 = Vector2.zero;
	private Vector2 m_bDownLastPos0 = Vector2.zero;

	private bool m_bDown1;
	private bool m_bUp1;
	private bool m_bDrag1;
	private Vector2 m_bDownPos1 = Vector2.zero;
	private Vector2 m_bDownRelPos1 = Vector2.zero;
	private Vector2 m_bDownLastPos1 = Vector2.zero;

	/// <summary>
	/// Time of the last tap release; a second tap within 0.2 s turns the order into an extended
	/// path.
	/// </summary>
	private float m_bUpBufferTime0;

	/// <summary>
	/// Previous two-finger midpoint in pixels; zero means "no baseline yet", which gives a zero pan
	/// step.
	/// </summary>
	private Vector2 m_lastCameraPan = Vector2.zero;
	/// <summary>
	/// Viewport distance between the fingers when the pinch was measured from; 0 means the next
	/// frame takes a new baseline.
	/// </summary>
	private float m_zoomStartDistance;
	/// <summary>
	/// Debounces one mouse button into down, up, drag and double events. A press is held back until
	/// either it has been held for p_dragValiateTime (it becomes a drag) or p_doubleValidateTime
	/// has passed (it becomes a down). A release is held back for p_doubleValidateTime, and a
	/// second release inside that window reports a double instead.
	/// </summary>
	private static void UpdateButtonStatus(int p_buttonIndex, float p_dragValiateTime, float p_doubleValidateTime,
										   ref bool p_bDown, ref bool p_bUp, ref bool p_bDouble, ref bool p_bDrag,
										   ref bool p_bDownBuffer, ref float p_bDownBufferTime, ref Vector2 p_bDownPos,
										   ref bool p_bUpBuffer, ref float p_bUpBufferTime, ref Vector2 p_bUpPos,
										   ref Vector2 p_bDragPos, ref Vector2 p_bDoublePos)
	{
		bool inbDown = false;
		bool inbDrag = false;
		bool inbUp = false;
		Vector2 pos = Vector2.zero;

		inbDown = Input.GetMouseButtonDown(p_buttonIndex);
		inbDrag = Input.GetMouseButton(p_buttonIndex);
		inbUp = Input.GetMouseButtonUp(p_buttonIndex);
		pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		// A drag that is already running continues while the button stays held; releasing it ends
		// the drag.
		if (p_bDrag && inbDrag)
		{
			inbDrag = false;
			p_bDragPos = pos;
		}
		else
		{
			p_bDrag = false;
		}

		//Simple
		p_bDown = false;
		p_bUp = false;
		p_bDouble = false;

		// A second press while the first is still held back cancels both, so neither press is
		// reported as a down.
		if (inbDown)
		{
			if (p_bDownBuffer)
			{
				inbDown = false;
				p_bDownBuffer = false;
			}
		}

		if (inbUp)
		{
			if (p_bUpBuffer)
			{
				p_bUpBuffer = false;
				p_bDouble = true;
				p_bDoublePos = pos;
			}
		}

		if (inbDown && p_bDownBuffer == false)
		{
			p_bDownBufferTime = Time.realtimeSinceStartup;
			p_bDownBuffer = inbDown;
		}

		if (inbUp && p_bUpBuffer == false)
		{
			p_bUpBufferTime = Time.realtimeSinceStartup;
			p_bUpBuffer = true;
			p_bUpPos = pos;
		}

		// Dragging needs the button held with no release pending; a drag time of 0 or less turns
		// the press into a drag at once.
		if (p_bDownBuffer)
		{
			if (inbDrag && p_bUpBuffer == false)
			{
				if (p_dragValiateTime <= 0 || Time.realtimeSinceStartup - p_bDownBufferTime >= p_dragValiateTime)
				{
					p_bDownBuffer = false;
					inbDown = false;
					p_bDrag = true;
					p_bDragPos = pos;
				}
			}
		}
		
		// A press that was neither cancelled nor turned into a drag is reported as a down once the
		// double window has passed.
		if (p_bDownBuffer)
		{
			if (p_doubleValidateTime <= 0 || Time.realtimeSinceStartup - p_bDownBufferTime >= p_doubleValidateTime)
			{
				p_bDownBuffer = false;
				p_bDown = true;
				p_bDownPos = pos;
			}
		}

		if (p_bUpBuffer)
		{
			if (p_doubleValidateTime <= 0 || Time.realtimeSinceStartup - p_bUpBufferTime >= p_doubleValidateTime)
			{
				p_bUpBuffer = false;
				p_bUp = true;
			}
		}
	}

	/// <summary>
	/// Reads up to two touches, fills the per-finger flags and advances the ControlState machine.
	/// Update reads what it leaves in the selection, target and pan fields in the same frame.
	/// </summary>
	private void UpdateInputStatus()
	{
		//Zero out buttons
		m_bDown0 = false;
		m_bDrag0 = false;
		m_bUp0 = false;
		m_bDown1 = false;
		m_bDrag1 = false;
		m_bUp1 = false;
		m_bDownPos0 = Vector2.zero;
		m_bDownPos1 = Vector2.zero;

		bool touch0Missing = true;
		bool touch1Missing = true;
		Touch touch0 = new Touch();
		Touch touch1 = new Touch();
		if (Input.touchCount > 0)
		{
			// The loop stops at the first touch with fingerId above 0. A missing touch keeps
			// position zero, which the PANNING state reads as "no position".
			foreach (Touch t in Input.touches)
			{
				if (t.fingerId == 0)
				{
					touch0 = t;
					touch0Missing = false;
				}
				else if (t.fingerId > 0)
				{
					touch1 = t;
					touch1Missing = false;
					break;
				}
			}
		}

		if (touch0Missing == false)
		{
			m_bDown0 = touch0.phase == TouchPhase.Began;
			m_bDrag0 = touch0.phase == TouchPhase.Moved || touch0.phase == TouchPhase.Stationary;
			m_bUp0 = touch0.phase == TouchPhase.Ended || touch0.phase == TouchPhase.Canceled;
			m_bDownPos0 = touch0.position;
			m_bDownRelPos0 = touch0.deltaPosition;
		}

		if (touch1Missing == false)
		{
			m_bDown1 = touch1.phase == TouchPhase.Began;
			m_bDrag1 = touch1.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Stationary;
			m_bUp1 = touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled;
			m_bDownPos1 = touch1.position;
			m_bDownRelPos1 = touch1.deltaPosition;
		}

		// Distance in viewport units, so pinch thresholds do not depend on screen resolution. It
		// is only used when both fingers are held.
		float distanceBetweenTouches = Vector2.Distance(Camera.mainCamera.ScreenToViewportPoint(m_bDownPos0), Camera.mainCamera.ScreenToViewportPoint(m_bDownPos1));

		switch (m_currentState)
		{
			//IDLE
			case ControlState.NONE:
				// Idle: all gesture output is cleared. A second finger starts a pan; a one-finger
				// move starts paint selection; a release outside the dead zones starts a tap
				// order.
				m_targetSet = false;
				m_extendTargetSet = false;
				s_cameraPanActive = false;
				m_paintSelectActive = false;
				m_relCameraPan = Vector2.zero;
				m_lastCameraPan = Vector2.zero;
				m_zoomStartDistance = 0;

				//Pan Mode
				if (m_bDrag1) //2 touch detected
				{
					m_currentState = ControlState.PANNING;
					s_cameraPanActive = true;
				}
				else
				{
					//ID Mode
					if (m_bDrag0) //1 touch move
					{
						// The first frame of a one-finger drag records the start time and
						// position; selection starts only after the finger moves at least 600
						// squared pixels (about 24.5 px) from there.
						if (m_bDragStart0 < 0)
						{
							m_bDragStart0 = Time.realtimeSinceStartup;
							m_bDragPos0 = m_bDownPos0;
						}
						else if ((m_bDownPos0 - m_bDragPos0).sqrMagnitude >= 600f)
						{
							// The break skips the tap check below, so a drag is never treated as a
							// tap.
							m_currentState = ControlState.SELECTING;
							m_paintSelectActive = true;
							m_touchLastPos0 = m_bDownPos0;
							break;
						}
					}
					else
					{
						m_bDragStart0 = -1;
					}

					//Set Target Mode
					if (m_bUp0 && InDeadZone(m_bDownPos0) == false)
					{
						// The first frame of this state also shows the target preview in Update.
						m_currentState = ControlState.SET_TARGET_WAIT_FOR_EXTEND;
						m_showInitialTarget = true;
						m_touchLastPos0 = m_bDownPos0;
						m_bUpBufferTime0 = Time.realtimeSinceStartup;
					}
				}

				break;
		

			//ID MODE
			case ControlState.SELECTING:
				// Painting stops when the finger lifts, or is abandoned in favour of panning when
				// a second finger arrives.
				if (m_bDrag1)
				{
					//If 2nd finger hits abort selecting and go to pan.
					m_currentState = ControlState.PANNING;
					s_cameraPanActive = true;
					m_paintSelectActive = false;
				}
				else if (m_bUp0)
				{
					//Finger lifted, end selecting.
					m_paintSelectActive = false;
					m_currentState = ControlState.NONE;
				}
				else
				{
					//Keep doing selection paint
					m_touchLastPos0 = m_bDownPos0;
				}
				break;

			//SET TARGET MODE
			case ControlState.SET_TARGET_WAIT_FOR_EXTEND:
				// The preview is shown for one frame only.
				m_showInitialTarget = false;
				// With no second tap within 0.2 s, a normal order is issued. m_targetSet stays
				// true through the following SET_TARGET frame; the 0.25 s gap in Update keeps that
				// frame from issuing the order twice.
				if (Time.realtimeSinceStartup - m_bUpBufferTime0 > 0.2f)
				{
					m_currentState = ControlState.SET_TARGET;
					m_targetSet = true;
				}
				else if (m_bUp0) //2nd tap while still in wait for extend state
				{
					// A second tap within 0.2 s makes the order extend the current path instead of
					// replacing it.
					m_currentState = ControlState.SET_TARGET_EXTEND;
					m_extendTargetSet = true;
					m_targetSet = true;
					m_touchLastPos0 = m_bDownPos0;
					m_bUpBufferTime0 = Time.realtimeSinceStartup;
				}

				break;
			// Lasts one frame; NONE then clears m_targetSet.
			case ControlState.SET_TARGET:
				m_currentState = ControlState.NONE;
				break;
			case ControlState.SET_TARGET_EXTEND:
				// Stays here for 0.2 s after the extend tap, with m_targetSet still true, before
				// returning to idle.
				if (Time.realtimeSinceStartup - m_bUpBufferTime0 > 0.2f)
				{
					m_currentState = ControlState.NONE;
				}
				break;


			//PAN MODE
			case ControlState.PANNING:
				//Go back to normal mode if 2nd finger is lifted
				if (m_bDrag0 == false && m_bDrag1 == false)
				{
					// Both fingers have lifted, so the pan ends and its baselines are cleared.
					m_currentState = ControlState.NONE;
					m_relCameraPan = Vector2.zero;
					m_lastCameraPan = Vector2.zero;
				}
				else
				{
					// Zoom
					if (m_bDrag0 && m_bDrag1)
					{
						// The pinch baseline is taken on the first frame after it is reset.
						if (m_zoomStartDistance == 0)
						{
							m_zoomStartDistance = distanceBetweenTouches;
						}
						if (distanceBetweenTouches != 0)
						{
							// Thresholds are in viewport units. Example: a baseline of 0.30 and a
							// current distance of 0.46 gives delta 0.16, a full zoom-in step, and
							// the baseline resets. A current distance of 0.38 gives delta 0.08 and
							// a rubber factor of (0.08-0.01)/0.14 = 0.5.
							const float c_RubberZoomStart = .01f;
							const float c_FullZoomDelta = .15f;

							float delta = distanceBetweenTouches - m_zoomStartDistance;
							bool hasZoom = false;
							// At the zoom limit the full step is refused and the rubber branch
							// runs instead, so its factor can go above 1; for example, delta 0.22
							// gives 1.5.
							if (delta >= c_FullZoomDelta && BrainsssLevel.AtZoomMin() == false)
							{
								m_zoomStartDistance = 0;
								s_doZoomIn = true;
								hasZoom = true;
							}
							else if (delta <= -c_FullZoomDelta && BrainsssLevel.AtZoomMax() == false)
							{
								m_zoomStartDistance = 0;
								s_doZoomOut = true;
								hasZoom = true;
							}
							else if (delta >= c_RubberZoomStart)
							{
								s_doRubberZoomIn = true;
								hasZoom = true;
								s_rubberZoomFactor = ((delta - c_RubberZoomStart)/(c_FullZoomDelta - c_RubberZoomStart));
							}
							else if (delta <= -c_RubberZoomStart)
							{
								// Pinching in gives a negative factor; for example, delta -0.08
								// gives -0.5.
								s_doRubberZoomOut = true;
								hasZoom = true;
								s_rubberZoomFactor = ((delta + c_RubberZoomStart) / (c_FullZoomDelta - c_RubberZoomStart));
							}

							if (hasZoom)
							{
								// The pinch midpoint is stored as a screen fraction for the zoom
								// code to centre on.
								s_pinchCenter = GetRelativeScreenPos((m_bDownPos0 + m_bDownPos1) / 2);
							}
						}
					}

					//End interface, return to normal
					if (m_bUp1 && m_bDrag0 == false)
					{
						// One finger lifts while the other is no longer held, so panning ends.
						m_currentState = ControlState.NONE;
						m_relCameraPan = Vector2.zero;
						m_lastCameraPan = Vector2.zero;
					}
					else if (m_bUp0 && m_bDrag1 == false)
					{
						m_currentState = ControlState.NONE;
						m_relCameraPan = Vector2.zero;
						m_lastCameraPan = Vector2.zero;
					}
					else
					{
						// When the second finger lifts or lands, the midpoint jumps, so the
						// baseline is reset instead of producing a large pan step.
						if (m_bUp1)
						{
							m_lastCameraPan = Vector2.zero;
							m_relCameraPan = Vector2.zero;
						}
						else if (m_bDown1)
						{
							m_lastCameraPan = Vector2.zero;
							m_relCameraPan = Vector2.zero;
						}
						else
						{
							Vector2 avg = (m_bDownPos0 + m_bDownPos1)/2;
							// If a finger's position is missing, the midpoint is replaced by the
							// last one, giving a zero step.
							if (m_bDownPos0 == Vector2.zero || m_bDownPos1 == Vector2.zero)
							{
								avg = m_lastCameraPan;
							}
							if (m_lastCameraPan == Vector2.zero)
							{
								m_relCameraPan = Vector2.zero;
							}
							else
							{
								m_relCameraPan = avg - m_lastCameraPan;
							}

							m_lastCameraPan = avg;
						}
						
					}
				}
				break;
		}
	}

	/// <summary>
	/// Builds the oriented boxes the camera view must not overlap, one for each child of the object
	/// tagged "CameraLimits". With no such object the array stays empty.
	/// </summary>
	public static void SetCameraLimits()
	{
		s_cameraCollisions = new OBB2D[0];
		GameObject collisions = GameObject.FindGameObjectWithTag("CameraLimits");
		if (collisions == null)
		{
			return;
		}

		Transform[] limits = collisions.GetComponentsInChildren<Transform>(true);
		if (limits == null || limits.Length == 0)
		{
			return;
		}

		// GetComponentsInChildren also returns the tagged object's own Transform, which the loop
		// skips by starting at 1. For example, a parent with 4 children gives 5 transforms and 4
		// boxes.
		s_cameraCollisions = new OBB2D[limits.Length - 1];
		for (int i = 1; i < limits.Length; i++)
		{
			s_cameraCollisions[i - 1] = new OBB2D(limits[i]);
		}
	}

	/// <summary>
	/// Debug view: draws a line from each buffered entity to the average position of all of them.
	/// </summary>
	public void DebugDrawSelected() {

		Vector3[] positions = new Vector3[bufferSelection.Entities.Count];
		Vector3 center = Vector3.zero;

		for(int i = 0; i < positions.Length; i++) {
			positions[i] = bufferSelection.Entities[i].Position;
			center += positions[i];
		}

		center /= positions.Length;

		for(int j = 0; j < positions.Length; j++) {
			GlobalDebug.DrawLine(positions[j], center, Color.magenta);
		}
	}

	/// <summary>
	/// Deselects every unit but keeps the list object, unlike DeselectAll, which sets it to null.
	/// </summary>
	public void ClearSelection()
	{
		if (selectedZombies == null || selectedZombies.Count == 0)
		{
			return;
		}

		foreach (Zombie z in selectedZombies)
		{
			z.SetSelection(false);
		}
		selectedZombies.Clear();
	}

	/// <summary>
	/// Projects the four viewport corners onto layer 31 and fits an oriented 2D box to the ground
	/// area they enclose. The result is stored in s_curCameraOBB2D, which the panning and
	/// constraint code read.
	/// </summary>
	public void UpdateCameraOBB2D()
	{
		Vector3 tl, tr, bl, br, tm, bm, tm2, bm2;
		Vector3 centerPoint = Vector3.zero;

		RaycastHit rh_tl;
		RaycastHit rh_br;
		RaycastHit rh_tr;
		RaycastHit rh_bl;

		DoHit(Vector2.zero, 31, out rh_tl);
		DoHit(Vector2.one, 31, out rh_br);
		DoHit(Vector2.right, 31, out rh_tr);
		DoHit(Vector2.up, 31, out rh_bl);

		tl = rh_tl.point;
		br = rh_br.point;
		tr = rh_tr.point;
		bl = rh_bl.point;

		tm = (br - tl) / 2;

		// The first two are the edges from viewport (0,0) to (1,0) and from (0,1) to (1,1). The
		// second two are the edges from (0,0) to (0,1) and from (1,0) to (1,1).
		Vector3 hRefVector = tr - tl;
		Vector3 vRefVector = br - bl;
		Vector3 vRefVector2 = bl - tl;
		Vector3 hRefVector2 = br - tr;

		Vector3 hMajor = hRefVector;
		Vector3 vMinor = vRefVector2;

		// The box centre is halfway between the midpoints of the two side edges.
		tm = tl + vRefVector2 / 2;
		tm2 = tr + hRefVector2 / 2;
		Vector3 mTranslation = tm2 - tm;
		Vector3 center = tm + mTranslation / 2;

		// Each box size keeps the shorter of its pair of opposite edges, so a perspective
		// trapezoid is covered by its narrower side.
		bool hMagLarger = hRefVector.magnitude > vRefVector.magnitude;
		bool vMagLarger = vRefVector2.magnitude > hRefVector2.magnitude;

		if (hMagLarger && !vMagLarger)
		{
			hMajor = vRefVector;
		}
		else if (hMagLarger && vMagLarger)
		{
			hMajor = vRefVector;
			vMinor = hRefVector2;
		}
		else if (vMagLarger)
		{
			vMinor = hRefVector2;
		}

		Vector3 diff = center - tm;
		Vector3 normDiff = diff.normalized;
		Vector3 refVector = Vector3.right;

		// Rotation is the angle from world X to the direction from the side-edge midpoint to the
		// centre. It is negated when that direction points towards +Z, then converted to radians.
		float angle = Vector3.Angle(refVector, normDiff);
		if (Vector3.Angle(Vector3.forward, normDiff) < 90)
		{
			angle = -angle;
		}

		s_curCameraOBB2D = new OBB2D(center, hMajor.magnitude, vMinor.magnitude, Mathf.Deg2Rad * angle);
		s_curCameraOBB2D.Draw(Color.red);
	}

	/// <summary>
	/// Offset from the target to the current view centre, in XZ ground coordinates.
	/// </summary>
	public Vector2 GetCameraTargetOffset(Vector2 p_target)
	{
		return s_curCameraOBB2D.Center - p_target;
	}


	public Vector3 GetCameraTargetOffset(Vector3 p_target)
	{
		Vector2 f = s_curCameraOBB2D.Center - new Vector2(p_target.x, p_target.z);
		Vector3 fullOffset = new Vector3(f.x, 0, f.y);

		return fullOffset;
	}

	private void EndPanCamera() {
		panningCamera = false;
	}

	/// <summary>
	/// Moves the pan transform by this frame's two-finger drag, then pushes it back out of any
	/// limit box.
	/// </summary>
	private void PanCamera()
	{
		Vector2 dir = GetRelativeScreenPos(m_relCameraPan);
		Vector3 full3dDir = new Vector3(m_relCameraPan.x, 0, m_relCameraPan.y);

		panningCamera = true;
		Vector2 dragDir = dir;
		// Steps smaller than 0.000001 in squared screen fraction are ignored.
		if (dragDir.sqrMagnitude <= 0.000001f)
		{
			return;
		}

		// Vertical movement is scaled by height/width so the same finger distance pans the same
		// ground distance on both axes; for example, 960x640 gives 0.667.
		float screenScaler = (float)ScreenHelper.Get().m_height / ScreenHelper.Get().m_width;

		// The negative factor moves the camera against the drag. Example: a 96 px drag to the
		// right on a 960 px screen gives 0.1, which moves the camera -7.5 local X units at scale
		// 1.
		const float c_panSpeedFactor = -75;
		float horzPan = c_panSpeedFactor * m_curZoomPanScale;
		float vertPan = horzPan * screenScaler;

		Vector3 movement = new Vector3(dragDir.x * horzPan, 0, dragDir.y * vertPan);
		Vector3 newPosition = s_cameraPanTransform.TransformPoint(movement);
		s_cameraPanTransform.position = newPosition;
		UpdateCameraOBB2D();

		// A result of float.MaxValue on both axes means no correction is applied.
		Vector2 offset = OBB2DCollision.GetOffset(s_curCameraOBB2D, s_cameraCollisions);
		if (offset.x == float.MaxValue && offset.y == float.MaxValue)
		{
			return;
		}

		Vector3 fullOffset = new Vector3(offset.x, 0, offset.y);

		// When the push is 2 units or more, the part beyond 2 is applied first and the last 2
		// units after. The final position still equals the moved position plus the whole push.
		float maxOffset = 2;
		if (fullOffset.magnitude >= maxOffset)
		{
			Vector3 diff = fullOffset.normalized;
			newPosition += fullOffset - diff * maxOffset;
			s_cameraPanTransform.position = newPosition;

			fullOffset = diff * maxOffset;
		}

		s_cameraPositionTarget = newPosition + fullOffset;
		s_cameraPanTransform.position = s_cameraPositionTarget;
	}

	private void PanCameraTo(Vector2 p_point)
	{
		PanCameraTo(p_point, 0);
	}

	/// <summary>
	/// The target point is shifted along the camera's forward direction in XZ by p_zOffset; the
	/// move compares it with the view centre, not with the transform position.
	/// </summary>
	private void PanCameraTo(Vector2 p_point, float p_zOffset)
	{
		Vector2 vOffset = new Vector2(s_cameraPanTransform.forward.x, s_cameraPanTransform.forward.z);

		Vector2 newPos = p_point + vOffset * p_zOffset;
		Vector2 delta = newPos - s_curCameraOBB2D.Center;
		// Each frame covers a fraction smoothDeltaTime*2 of the remaining distance (about 0.033 at
		// 60 fps), so the camera eases towards the target over many frames.
		Vector3 targetMovement = Vector3.Lerp(s_cameraPanTransform.position, s_cameraPanTransform.position + new Vector3(delta.x, 0, delta.y), Time.smoothDeltaTime * 2);
		s_cameraPanTransform.position = targetMovement;

		// The box must be updated before the constraints, because ApplyCameraConstraints reads
		// s_curCameraOBB2D.
		UpdateCameraOBB2D();
		ApplyCameraConstraints();
	}


	/// <summary>
	/// Same as PanCameraTo but jumps in one frame; used when a recalled group adds nothing to the
	/// previous selection.
	/// </summary>
	private void PanCameraToInstant(Vector2 p_point, float p_zOffset)
	{
		Vector2 vOffset = new Vector2(s_cameraPanTransform.forward.x, s_cameraPanTransform.forward.z);

		Vector2 newPos = p_point + vOffset * p_zOffset;
		Vector2 delta = newPos - s_curCameraOBB2D.Center;
		Vector3 targetMovement = s_cameraPanTransform.position + new Vector3(delta.x, 0, delta.y);
		s_cameraPanTransform.position = targetMovement;

		UpdateCameraOBB2D();
		ApplyCameraConstraints();
	}

	/// <summary>
	/// Pushes the pan transform out of any limit box that overlaps the view box last stored by
	/// UpdateCameraOBB2D.
	/// </summary>
	public static void ApplyCameraConstraints()
	{
		Vector2 offset = OBB2DCollision.GetOffset(s_curCameraOBB2D, s_cameraCollisions);
		if (offset.x == float.MaxValue && offset.y == float.MaxValue)
		{
			return;
		}
		
		Vector3 fullOffset = new Vector3(offset.x, 0, offset.y);
		s_cameraPositionTarget = s_cameraPanTransform.position + fullOffset;
		s_cameraPanTransform.position = s_cameraPositionTarget;
	}

	/// <summary>
	/// Adds the entities to the buffer group and marks them selected. The foreach casts each entry
	/// to Zombie, so the list must hold only zombies.
	/// </summary>
	private void BufferSelection( List<Entity> pEnts ) {
		bufferSelection.AddEntities(pEnts);
		foreach(Zombie z in pEnts) {
			z.SetSelection(true);
		}
	}

	private void DeselectAll() {
		if(selectedZombies != null) {
			for(int i = 0; i < selectedZombies.Count; i++) {
				selectedZombies[i].SetSelection(false);
			}

			// Setting the list to null makes the next AddSelection create a new list and clear
			// startNewSelection.
			selectedZombies = null;
		}
	}

	/// <summary>
	/// On the first call of a new paint gesture, the old selection and the target marker are
	/// dropped. Later calls in the same gesture append.
	/// </summary>
	public void AddSelection( Zombie pZombie ) {
        
		if(startNewSelection) {
			DeselectAll();
            HideTarget();
		}
        
        if (selectedZombies == null)
        {
            selectedZombies = new List<Zombie>();
            startNewSelection = false;
		}

        BrainsssApplication.Event_ZombieSelect(pZombie);
		
		selectedZombies.Add(pZombie);
		pZombie.SetSelection(true);
	    // The settle index is the unit's position in the selection; SetTarget recalculates it.
	    pZombie.m_settleIndex = selectedZombies.Count - 1;
	}
	#region MonoBehaviour Methods
	/// <summary>
	/// Resets every static field so the next instance starts without stale camera, zoom or pan
	/// state.
	/// </summary>
	public void OnDestroy()
	{
		DeadZoneRegister.Clear();

		s_zooming = false;
		s_cameraCollisions = null;
		s_cameraPanActive = false;
		s_cameraPanTransform = null;
		s_cameraPositionTarget = Vector3.zero;
		s_curCameraOBB2D = new OBB2D(Vector3.zero, 0);
		s_doRubberZoomIn = false;
		s_doRubberZoomOut = false;
		s_doZoomIn = false;
		s_doZoomOut = false;
		s_firstAction = false;
		s_pinchCenter = Vector2.zero;
		s_rubberZoomFactor = 0;
	}
		
	/// <summary>
	/// Runs once per frame while paint-selecting. It points the on-screen arrows at the nearest
	/// unselected visible zombies and adds every zombie caught by a sphere cast under the finger.
	/// </summary>
	private void DoSelection()
	{
		Vector2 relPos = GetRelativeScreenPos(m_touchLastPos0);

		// Frames where the finger is over a registered dead zone are ignored.
		if (InDeadZone(m_touchLastPos0))
		{
			return;
		}

		// The first frame of the gesture shows the tracker and marks a new selection.
		if (selectingActive == false) {
			selectingActive = true;
			m_selectionTouchTracker.gameObject.active = true;
			startNewSelection = true;
			m_lastSelectionStarted = Time.realtimeSinceStartup;
		}

		List<Entity> ents = BrainsssLevel.EntityManger.GetEntitySet(typeof(Zombie));
		if (ents == null)
		{
			ents = new List<Entity>();
		}

		// Only as many nearby zombies as there are pointer arrows are kept.
		int zombiePointersCount = BrainsssLevel.ZombiePointers.Count;

		List<Zombie> activeZombies = new List<Zombie>();
		List<float> activeZombieDists = new List<float>();
		List<Vector3> activeZombiePoints = new List<Vector3>();

		// Candidates for arrows are live, visible zombies; within a gesture that is already adding
		// to the selection, units already chosen are left out.
		foreach( Entity e in ents ) {
			if(e == null || e.Killed) continue;

			Zombie z = e as Zombie;
		    if (z == null)
		    {
		        continue;
		    }
		    
			//Ignore zombies selected already
			if (startNewSelection == false && selectedZombies != null && selectedZombies.Contains(z))
			{
				continue;
			}
		    
			//Ignore non visible zombies
			if ( z.m_rendererCheck == null || !z.m_rendererCheck.isVisible ) continue;
			
			activeZombies.Add(z);
			
			// The screen point is shifted by the tracker's start position and converted by the
			// tracker before being compared with the tracker's position.
			Vector3 p = Camera.mainCamera.WorldToScreenPoint(z.Position);

            Vector3 offsetP = m_selectionTouchTracker.ConvertToScreenPos(m_selectionTouchTracker.startPos + p);

			float dist = (offsetP - m_selectionTouchTracker.gameObject.transform.position).sqrMagnitude;
            // Squared-distance cut-off; with DPIScaler and SelectionScale both at 1, it is 30000,
            // about 173 units.
            float pixelMaxMagnitudeConstraint = BrainsssLevel.DPIScaler;
			//Ignore non selection picker distance zombies
            if (dist > 30000f * pixelMaxMagnitudeConstraint * BrainsssLevel.SelectionScale)
            {
				continue;
			}

			activeZombieDists.Add(dist);
			activeZombiePoints.Add(offsetP);
		}

		if(activeZombieDists.Count > 0 && activeZombiePoints.Count > 0) 
			ArrayFunc.Sort<float, Vector3>(activeZombieDists, ref activeZombiePoints);

		// Trimming keeps the first zombiePointersCount points, in the order left by the sort keyed
		// on activeZombieDists.
		if (activeZombiePoints.Count > zombiePointersCount)
		{
			activeZombiePoints = activeZombiePoints.GetRange(0, zombiePointersCount);
		}

		int id = 0;
		foreach (Vector3 p in activeZombiePoints)
		{
			Quaternion rot = Quaternion.LookRotation(p - m_selectionTouchTracker.transform.position, Vector3.back);
			// Each arrow turns a fraction Time.deltaTime*12 of the way towards its zombie per
			// frame, so the arrows swing smoothly.
			BrainsssLevel.ZombiePointers[id].rotation = Quaternion.Lerp(BrainsssLevel.ZombiePointers[id].rotation, rot, Time.deltaTime * 12);
			BrainsssLevel.ZombiePointers[id].gameObject.SetActiveRecursively(true);

			id++;
		}

		// Arrows with no zombie this frame are hidden.
		for (int i = id; i < zombiePointersCount; i++)
		{
			BrainsssLevel.ZombiePointers[i].gameObject.SetActiveRecursively(false);
		}
	    
		float pickDistance = 2.6f * BrainsssLevel.SelectionScale;

	    // Unity reports Screen.dpi as 0 when it is unknown. Only a known DPI rescales the pick
	    // radius and the tracker.
	    if (Screen.dpi != 0)
	    {
	        pickDistance /= BrainsssLevel.ScreenPhysicalScaler;
	        GameObject stt = BrainsssLevel.SelectionTouchTracker.gameObject;
	        GlobalDebug.Log("STT = " + stt);
	            if (stt != null)
	            {
	                stt.transform.localScale = Vector3.one * (100f * BrainsssLevel.DPIScaler);
                    GlobalDebug.Log("STT Scale= " + stt.transform.localScale);
	            }
	    }


		// Zombie collision is enabled only around the sphere cast and disabled again right after
		// it.
		BrainsssLevel.SetZombieCollision(true);

		int layer = 14; // zombies are layer 14
		RaycastHit[] rhs = new RaycastHit[0];
        bool didSingleCast = DoHit(relPos, pickDistance, layer, out rhs);

		if (m_colliderEntityCache == null)
		{
			m_colliderEntityCache = new Dictionary<Collider, Zombie>();
		}
  
        if (didSingleCast)
        {
            for (int i = 0; i < rhs.Length; i++)
            {
                if (rhs[i].collider == null)
                {
                    continue;
                }

				Zombie z;
				Collider c = rhs[i].collider;
				if (!m_colliderEntityCache.TryGetValue(c, out z))
				{
					// Zombie colliders are looked up on their parent; colliders without one are
					// skipped and not cached.
					z = c.transform.parent.GetComponent<Zombie>();
					if (z == null)
					{
						continue;
					}
					m_colliderEntityCache.Add(c, z);
				}

				if (startNewSelection == false)
				{
					if (selectedZombies != null && selectedZombies.Contains(z))
					{
						//Ignore already selected
						continue;
					}
				}

				if (z.Killed || z.m_unselectable)
				{
					//Ignore killed zombies
					continue;
				}

	            AddSelection( z );
            }
        }


		BrainsssLevel.SetZombieCollision(false);
	}

	private void EndSelection()
	{
		startNewSelection = false;
		selectingActive = false;
		m_selectionTouchTracker.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Orders every selected unit to the grid node nearest p_pos. For an extended order it also
	/// leaves a waypoint marker at the previous order's position; otherwise it retires the visible
	/// markers.
	/// </summary>
	private void SetTarget(Vector3 p_pos)
	{
		if (m_blockTarget || selectedZombies == null || selectedZombies.Count == 0)
		{
			return;
		}

		s_firstAction = true;

		// Units get settle indices in reverse selection order, and the hero swaps with the last
		// unit to take 0. Example: [A,H,C,D] first gets A3,H2,C1,D0, and then H becomes 0 and D
		// becomes 2.
		int settle = 0;
		
		int p = selectedZombies.Count - 1;
		for (int i = 0; i < selectedZombies.Count; i++)
		{						
			Zombie z = selectedZombies[i];
			z.m_settleIndex = p - i;
			
			if (z != BrainsssEntityManager.m_hero) continue;
			
			settle = z.m_settleIndex;
			z.m_settleIndex = 0;
		}

		// If the hero is not selected, settle stays 0 and the last unit keeps its index 0.
		selectedZombies[selectedZombies.Count-1].m_settleIndex = settle;

		if (m_extendTargetSet && m_lastPathSetPos != Vector3.zero)
		{
			if (m_spawnedTargetWaypoints == null)
			{
				m_spawnedTargetWaypoints = new List<GameObject>();
			}
			if (m_spawnedTargetWaypointDisables == null)
			{
				m_spawnedTargetWaypointDisables = new List<GameObject>();
			}

			GameObject waypoint = null;
			GameObject waypointDisable = null;

			// With 10 markers in use, the oldest pair is reused. Its disable twin is moved to the
			// old spot and turned on only if the old marker was visible.
			if (m_spawnedTargetWaypoints.Count >= 10)
			{
				waypoint = m_spawnedTargetWaypoints[0];
				waypointDisable = m_spawnedTargetWaypointDisables[0];

				m_spawnedTargetWaypoints.RemoveAt(0);
				m_spawnedTargetWaypointDisables.RemoveAt(0);
				
				waypointDisable.active = false;
				waypointDisable.transform.position = waypoint.transform.position;
				waypointDisable.transform.rotation = waypoint.transform.rotation;

				if (waypoint.active)
				{
					waypointDisable.active = true;
				}
				
				waypoint.active = false;

				waypoint.transform.position = m_lastPathSetPos;
				// The marker sits at the previous order's position and is rotated to look along
				// the vector from the new target to that position.
				waypoint.transform.rotation = Quaternion.LookRotation(m_lastPathSetPos - p_pos);
				waypoint.active = true;
			}
			else
			{
				waypoint = PrefabLoader.InstanceGameObject("Prefabs/Widgets/targetWaypoint");
				waypoint.transform.position = m_lastPathSetPos;
				waypoint.transform.rotation = Quaternion.LookRotation(m_lastPathSetPos - p_pos);

				waypointDisable = PrefabLoader.InstanceGameObject("Prefabs/Widgets/targetWaypointDisable");
				waypointDisable.active = false;
			}

			m_spawnedTargetWaypoints.Add(waypoint);
			m_spawnedTargetWaypointDisables.Add(waypointDisable);
		}
		else if (m_spawnedTargetWaypoints != null && m_spawnedTargetWaypoints.Count > 0)
		{
			// A normal order swaps each visible waypoint for its disabled twin at the same place.
			for (int i = 0; i < m_spawnedTargetWaypoints.Count; i++)
			{
				if (m_spawnedTargetWaypoints[i].active == false)
				{
					continue;
				}

				m_spawnedTargetWaypointDisables[i].active = false;
				m_spawnedTargetWaypointDisables[i].transform.position = m_spawnedTargetWaypoints[i].transform.position;
				m_spawnedTargetWaypointDisables[i].transform.rotation = m_spawnedTargetWaypoints[i].transform.rotation;

				m_spawnedTargetWaypoints[i].active = false;
				m_spawnedTargetWaypointDisables[i].active = true;
			}
		}

		// Every selected unit gets the same grid-aligned end node, the extend flag and a restart
		// of its path.
		Vector3 gridPos = NavManager.ClosestNode(NavManager.GridAlign(p_pos), true).Position;

		for (int i = 0; i < selectedZombies.Count; i++)
		{
			selectedZombies[i].m_newPathEnd = gridPos;
			selectedZombies[i].m_extendPath = m_extendTargetSet;
			selectedZombies[i].FollowPath(0);
			
		}

		// Stored as the start of the next extended order's waypoint.
		m_lastPathSetPos = gridPos;
	}
	#endregion
	#region Target Functions
	/// <summary>
	/// Tests a pixel position against the screen rects of the registered GUI textures. Null entries
	/// are skipped, and the first rect containing the position returns true.
	/// </summary>
	public bool InDeadZone(Vector2 p_inPos)
	{
		List<GUITexture> dz = DeadZoneRegister.Get();

		foreach (GUITexture rect in dz)
		{
			if (rect == null)
			{
				continue;
			}

			Rect r = rect.GetScreenRect();
			if (r.Contains(p_inPos))
			{
				return true;
			}
		}

		return false;
	}

	private void HideTarget() {
		BrainsssLevel.ZombieTarget.active = false;
	}
	
	/// <summary>
	/// The marker is hidden and then placed and re-enabled at pPos, with two audio cues, the second
	/// delayed by 0.85 s.
	/// </summary>
	private void ShowTarget( Vector3 pPos ) {

		if (m_blockTarget)
		{
			return;
		}


		HideTarget();

		BrainsssApplication.PlayAudioClipPicker("TargetArrow");
		BrainsssApplication.PlayAudioClipPickerDelay("TargetSuccess", 0.85f);

		BrainsssLevel.ZombieTarget.transform.position = pPos;
		BrainsssLevel.ZombieTarget.active = true;
	}

	/// <summary>
	/// Shows the failed-target marker at pPos with its own sound. ShowTarget is not called here, so
	/// the success marker stays where it is.
	/// </summary>
	private void ShowFailedTarget( Vector3 pPos )
	{
		if (m_blockTarget)
		{
			return;
		}

		BrainsssLevel.ZombieTargetFailed.active = false;

		BrainsssApplication.PlayAudioClipPicker("TargetArrowFail");

		BrainsssLevel.ZombieTargetFailed.transform.position = pPos;
		BrainsssLevel.ZombieTargetFailed.active = true;
	}

	public Vector2 m_lastSelectedCenter = Vector2.zero;
	/// <summary>
	/// Average XZ position of the live selected units; for example, (0,0) and (4,2) give (2,1).
	/// With no selection it returns the last stored centre. When every selected unit is dead, it
	/// returns zero and keeps the stored centre.
	/// </summary>
	private Vector2 SelectedCenter()
	{
		Vector2 target = Vector2.zero;

		if (selectedZombies == null || selectedZombies.Count == 0)
		{
			return m_lastSelectedCenter;
		}

		int countReal = 0;
		foreach (Zombie z in selectedZombies)
		{
			if (z == null || z.Killed)
			{
				continue;
			}

			Vector3 p = z.Position;
			target += new Vector2(p.x, p.z);
			countReal++;
		}

		if (countReal == 0)
		{
			return target;
		}

		m_lastSelectedCenter = target / countReal;

		return m_lastSelectedCenter;
	}

	/// <summary>
	/// Per-frame driver. The order matters: initialization, then pause handling, then input, then
	/// zoom, then selection (which returns early), then camera pan (which returns early), then
	/// pruning, then the order preview, then issuing the order.
	/// </summary>
	public void Update(bool p_waitingForFirstAction)
	{
		Initialize();

		if (m_initialized == false)
		{
			return;
		}

		// While paused (unless the caller is still waiting for the first action), any paint
		// selection is ended and nothing else runs.
		if (BrainsssLevel.Paused && p_waitingForFirstAction == false)
		{
			if (selectingActive)
			{
				EndSelection();
			}

			return;
		}

		if (activeSelection == null) {
			activeSelection = new EntityGroup();
		}

		if (bufferSelection == null) {
			bufferSelection = new EntityGroup();
		}

		if (allSelections == null) {
			allSelections = new List<EntityGroup>();
		}
		
		UpdateInputStatus();

		// Casual mode has no paint selection, and an empty selection is refilled with every
		// selectable unit.
		if (BrainsssGlobals.CasualMode)
		{
			m_paintSelectActive = false;

			if (selectedZombies == null || selectedZombies.Count == 0)
			{
				SelectAll();
			}
		}

		int layer = 10; // invisible NavRayCast layer (2^10)

		Vector2 cameraCenter = s_curCameraOBB2D.Center;
		// At most one zoom action runs per frame. In priority order: a full zoom in (pinch, plus
		// keys or wheel up), a full zoom out, a rubber out, a rubber in, then decay.
		if (s_zooming == false && (s_doZoomIn || Input.GetKeyUp(KeyCode.Plus) || Input.GetKeyUp(KeyCode.KeypadPlus) || Input.GetAxis("Mouse ScrollWheel") > 0f))
		{
			s_doZoomIn = false;
			BrainsssLevel.ZoomIn();
            s_rubberZoomFactor = 0;
		}
		else if (s_zooming == false && (s_doZoomOut || Input.GetKeyUp(KeyCode.Minus) || Input.GetKeyUp(KeyCode.KeypadMinus) || Input.GetAxis("Mouse ScrollWheel") < 0f))
		{
			s_doZoomOut = false;
			BrainsssLevel.ZoomOut();
		    s_rubberZoomFactor = 0;
		}
	    else if (s_zooming == false && s_doRubberZoomOut)
	    {
	        GlobalDebug.Log("Zoom out.. " + s_rubberZoomFactor);
            BrainsssLevel.RubberZoom(s_rubberZoomFactor);
            s_doRubberZoomOut = false;
	    }
	    else if (s_zooming == false && s_doRubberZoomIn)
	    {
            GlobalDebug.Log("Zoom in.. " + s_rubberZoomFactor);
            BrainsssLevel.RubberZoom(s_rubberZoomFactor);
            s_doRubberZoomIn = false;
	    }
        else if (s_zooming == false && !Mathf.Approximately(s_rubberZoomFactor, 0))
        {
            // Decay halves the factor each frame until it drops below 0.001; for example, 0.5
            // reaches zero after 9 halvings.
            s_rubberZoomFactor *= .5f;
            if (Mathf.Abs(s_rubberZoomFactor) < .001f)
            {
                s_rubberZoomFactor = 0;
            }
            BrainsssLevel.RubberZoom(s_rubberZoomFactor);
        }

        if (BrainsssLevel.ShakeCheck.ProcessShakeDetected())
        {
            BrainsssApplication.TriggerRage();
        }

		// While painting, the frame does nothing else; on the first frame after painting, the
		// selection is ended and the frame stops there.
		if (m_paintSelectActive)
		{
			DoSelection();
			return;
		}
		else if (selectingActive)
		{
			EndSelection();
			return;
		}

		// In casual mode the camera follows the centre of the selection whenever the player is not
		// panning or zooming.
		if (p_waitingForFirstAction == false && BrainsssLevel.StartPaused == false && s_cameraPanActive == false && s_zooming == false && BrainsssGlobals.CasualMode)
		{
			PanCameraTo(SelectedCenter(), BrainsssLevel.CasualCameraOffset);
		}

		// On the frame after a pan stops, the frame only clears panningCamera.
		if (s_cameraPanActive && s_zooming == false)
		{
			PanCamera();
			return;
		}
		else if (panningCamera)
		{
			EndPanCamera();
			return;
		}

		// Dead units leave the selection; once it is empty, the list becomes null and the target
		// marker is hidden.
		if (selectedZombies != null)
		{
			for (int i = selectedZombies.Count - 1; i >= 0; i--)
			{
				if (selectedZombies[i] == null || selectedZombies[i].Killed)
				{
					selectedZombies.RemoveAt(i);
				}
			}

			if (selectedZombies.Count == 0)
			{
				selectedZombies = null;
				HideTarget();
			}
		}

		// Preview on the first tap frame: a nav-layer ray is snapped to the grid. A node within 3
		// units (squared distance 9) shows the success marker; otherwise the failed marker is
		// shown at the hit point.
		if (m_showInitialTarget && BrainsssLevel.IgnoreFirstTap == false)
		{
			Vector2 relPos = GetRelativeScreenPos(m_touchLastPos0);
			RaycastHit hit = new RaycastHit();
			bool didNavHit = DoHit(relPos, layer, out hit);

			if (didNavHit)
			{
				zombieTarget = NavManager.GridAlign(hit.point);
				Vector3 raycastTarget = hit.point;

				//Hijack check
				NavNode closeNode = NavManager.GetNodeAtPoint(zombieTarget, true);
				// With no node at the point, the marker moves to the closest node's position.
				if (closeNode == null)
				{
					closeNode = NavManager.ClosestNode(zombieTarget, true, false);

					raycastTarget = closeNode.Position;
				}


				if (selectedZombies != null && closeNode.SqrDistance(zombieTarget) <= 9)
				{
					ShowTarget(raycastTarget);
				}
				else
				{
					ShowFailedTarget(hit.point);
				}
			}
		}


		// When the level asks to ignore the first tap, the first order is consumed here without
		// being issued.
		if (m_targetSet && BrainsssLevel.IgnoreFirstTap)
		{
			BrainsssLevel.IgnoreFirstTap = false;
			m_targetSet = false;
		}

		if (m_targetSet)
		{
			Vector2 relPos = GetRelativeScreenPos(m_touchLastPos0);
			RaycastHit hit = new RaycastHit();
			bool didNavHit = DoHit(relPos, layer, out hit);

			// At least 0.25 s must pass between orders; this also stops the same tap from issuing
			// one order on each frame that m_targetSet stays true.
			if (didNavHit && Time.realtimeSinceStartup - m_lastSetTarget >= 0.250f)
			{
				m_lastSetTarget = Time.realtimeSinceStartup;
				zombieTarget = NavManager.GridAlign(hit.point);

				//Hijack check
				NavNode closeNode = NavManager.GetNodeAtPoint(zombieTarget, true);
				// For an order, an unpathable node at the point also falls back to the closest
				// node.
				if (closeNode == null || closeNode.m_notPathable)
				{
					closeNode = NavManager.ClosestNode(zombieTarget, true, false);
				}

				if (selectedZombies != null && closeNode.SqrDistance(zombieTarget) <= 9)
				{
					SetTarget(hit.point);
				}
			}

			return;
		}
	}
	#endregion
}
