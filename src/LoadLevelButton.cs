using UnityEngine;

/// <summary>
/// <para>
/// This class is quite simple, simply attach a script to a game
/// object that will activate on tap and it will automatically
/// load the passed in level name and deactivate an object
/// (providing you tell it to).
/// </para>
/// <para>
/// Note: I felt that the functionality provided here should be reusable,
///       and less hard-coded and makes things easier to create on the fly.
/// </para>
/// </summary>
public class LoadLevelButton : MonoBehaviour
{
    // the name of the level to load
    public string level;

    // the game object to active when a touch has occurred
    public GameObject activateObject;

    // the object(s) to deactivate in the inspector,
    // if you have please note that the "loadingText"
    // is not a child of the main_menu level buttons,
    // and is therefore needed to be adjusted in the inspector.
    public GameObject deactivateObject;
    
    // only allow taps to count
    public bool tapOnly;
    
    private System.Collections.Generic.List<GameObject> activateObjects;
    private System.Collections.Generic.List<GameObject> deactivateObjects;

    void Awake()
    {
        // activation objects
        activateObjects = new System.Collections.Generic.List<GameObject>();
        // The targets are the object's children. The object itself is used only when no children
        // were returned.
        activateObjects.AddRange(TransformHelper.GetChildrenGameObjects(activateObject));
        if (activateObject != null && activateObjects.Count == 0)
        {
            activateObjects.Add(activateObject);
        }

        // deactivation objects
        deactivateObjects = new System.Collections.Generic.List<GameObject>();
        deactivateObjects.AddRange(TransformHelper.GetChildrenGameObjects(deactivateObject));
        if (deactivateObject != null && deactivateObjects.Count == 0)
        {
            deactivateObjects.Add(deactivateObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // if we didn't mark the level then do nothing
        if (level == null || level == string.Empty)
        {
            // With no level name the component switches itself off, so Update stops running.
            enabled = false;
            return;
        }
        
        // if there has been some activity (probably not for a forced Vibration)
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            // mouse
            Vector2 screenPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // Mouse values are the defaults. The first touch overrides them when one exists.
            bool released = Input.GetMouseButtonUp(0);
            
            // touch
            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];
                screenPos = touch.position;
                // Only the first touch is considered. It counts as released only in the frame its
                // phase is Ended.
                released = (touch.phase == TouchPhase.Ended);
            }

            // Needs a GUITexture on this object. The test uses screen coordinates.
            bool collide = guiTexture.HitTest(screenPos);
            
            // Fires only when the press ends over the button, not on press or drag.
            if(released && collide)
            {
                // Disable each object that we need to disable, if any.
                for (int index = 0; index < deactivateObjects.Count; index++)
                {
                    // Deactivation runs before activation, so an object in both lists ends up
                    // active.
                    deactivateObjects[index].active = false;
                }

                // enable each object that we need to enable, if any.
                for (int index = 0; index < activateObjects.Count; index++)
                {
                    activateObjects[index].active = true;
                }

                // load the level.
                BrainsssLevel.LoadLevel(level, activateObjects);
            }
        }
    }
}
