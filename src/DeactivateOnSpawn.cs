using UnityEngine;

/// <summary>
/// Deactivate on Spawn:
/// Put any object with this script to deactivate it on first frame, prevent it from having an active state.  It's still there, just fully deactivated.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("Automated/Deactivate On Spawn")]
public class DeactivateOnSpawn : MonoBehaviour 
{

	public bool m_selfDestruct = false;
	public bool m_recursive = false;
	public bool m_applyInEditor = true;
	
	/// <summary>
	/// Runs on every enable, in edit mode too unless m_applyInEditor is off, so the object is switched
	/// off again each time it is activated.
	/// </summary>
	void OnEnable()
	{
		if( !m_applyInEditor && !Application.isPlaying )
			return;
		
		if( m_recursive )
            gameObject.SetActiveRecursively( false );
        else
            gameObject.active = false;
		
		if ( m_selfDestruct )
			DestroyImmediate ( this );	
		
		enabled = false;
	}
}
