/*
 * Turns a press on this object's GUITexture, by mouse or the first touch, into an action: loading
 * a named level and unloading unused assets, or activating one list of GameObjects and
 * deactivating another, optionally swapping the lists so the next press undoes it.
 */
using UnityEngine;


[AddComponentMenu("GUI/Wireframe")]
public class GUIWireframe : MonoBehaviour
{
	public bool skipChildren = false;
	
	public bool onDown = false;
	public bool onUp = false;
	public bool isToggle = false;
	
	public GameObject[] activate;
	public GameObject[] deactivate;
	
	public bool loadLevel = false;
	public string level;
	
	bool hitfirst = false;
	
	/// <summary>
	/// Recurses through every descendant so each one's own active flag matches; with skipChildren,
	/// DoIt sets only the listed objects.
	/// </summary>
	public void SetChildrenActive(Transform inTransform, bool inVal)
	{
		inTransform.gameObject.active = inVal;
		
		foreach(Transform child in inTransform)
		{
			SetChildrenActive(child, inVal);
		}
	}
	
	private void DoIt ()
	{
		if(loadLevel && level != string.Empty)
		{
			Application.LoadLevel(level);
			Resources.UnloadUnusedAssets();
		}
		else
		{
			if(activate != null)
			{
				for(int i = 0; i < activate.Length; ++i)
				{
					if(activate[i] == null)
						continue;
					
					if(skipChildren)
					{
						activate[i].active = true;
					}
					else
					{
						SetChildrenActive(activate[i].transform, true);
					}
				}
			}
			
			if(deactivate != null)
			{
				for(int i = 0; i < deactivate.Length; ++i)
				{
					if(deactivate[i] == null)
						continue;
					
					if(skipChildren)
					{
						deactivate[i].active = false;
					}
					else
					{
						SetChildrenActive(deactivate[i].transform, false);
					}
				}
			}

			// Swapping after applying makes the next trigger reverse this one.
			if(isToggle)
			{
				GameObject[] swap = activate;
				activate = deactivate;
				deactivate = swap;
			}
		}
	}
	
	public void Update ()
	{
		if(Input.touchCount > 0 || Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
		{
			Vector2 mi = new Vector2(Input.mousePosition.x,
									Input.mousePosition.y);
			bool firstDown = Input.GetMouseButtonDown(0);
			bool released = Input.GetMouseButtonUp(0);
			
			// Any touch overrides the mouse position and press/release state.
			if(Input.touchCount > 0)
			{

				Touch touch = Input.touches[0];
				
				mi = touch.position;

				firstDown = touch.phase == TouchPhase.Began;
				released = touch.phase == TouchPhase.Ended;
				
			}

			bool mouse_in = guiTexture.HitTest(mi);
			
			if(mouse_in && firstDown)
				hitfirst = true;
			
			if(!mouse_in)
				hitfirst = false;
			
			// Fires on release inside with onUp, on first press inside with onDown, or, with
			// onDown off, on release inside after a press that began inside without leaving the
			// texture on any checked frame.
			if((mouse_in && onUp && released )
				|| (mouse_in && onDown && firstDown)
				|| (!onDown && released && hitfirst && mouse_in))
			{
				DoIt();
			}
		}
	}
}
