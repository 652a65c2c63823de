/*
 * Keeps a global game clock. Initialize creates one GameObject whose component calls Update each
 * frame; Update adds the frame time to GameTime unless paused, and to TimeSinceInit always. Clear
 * unpauses, zeroes GameTime and destroys that object, leaving TimeSinceInit as it is.
 */
using UnityEngine;


public static class GlobalGameManager
{
	static private bool s_paused = false;
	static private float s_gameTime = 0.0f;
	static private float s_timeSinceInit = 0.0f;
	static GlobalGameManagerGO s_GOInstance = null;

	public static void Clear()
	{
		s_paused = false;
		s_gameTime = 0;
		
		if(s_GOInstance != null)
		    s_GOInstance.Destroy();
		    
		s_GOInstance = null;
	}
	
	public static bool Paused
	{
		get{ return s_paused; }
		
		set
		{
			s_paused = value;
		}
	}

	public static float DeltaGameTime
	{
		get
		{
			if(s_paused)
			{
				return 0.0f;
			}
			
			return Time.deltaTime;
		}
	}
	
	public static float GameTime
	{
		get
		{
			return s_gameTime;
		}
	}
	
	public static float TimeSinceInit
	{
		get
		{
			return s_timeSinceInit;
		}
	}

    public static void Initialize()
    {
		if(s_GOInstance == null)
		{
		    GameObject obj = new GameObject("_GGMGO_");
		    s_GOInstance = obj.AddComponent<GlobalGameManagerGO>();
		}
    }

	public static void Update()
	{
		s_gameTime += DeltaGameTime;
		s_timeSinceInit += Time.deltaTime;
	}
}


public class GlobalGameManagerGO : MonoBehaviour
{
	public void Destroy()
	{
	    // this == null uses Unity's check for an already destroyed component, so a second Destroy
	    // does nothing.
	    if(this == null || gameObject == null)
	        return;
	        
	    DestroyImmediate(gameObject);
	}
	
	void Update()
	{
	    GlobalGameManager.Update();
	}
}
