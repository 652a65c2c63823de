/*
 * Scene component that destroys its NavElement when it is itself destroyed and marks the manager's
 * links dirty.
 */
using UnityEngine;

[AddComponentMenu("Navigation/NavElementGUI")]
[ExecuteInEditMode]
public class NavElementGUI : MonoBehaviour
{
	public NavManager m_manager = null;
	public NavElement m_navElement = null;

	void OnDestroy()
	{
		if(m_navElement != null)
		{
			DestroyImmediate(m_navElement);
			NavManager.LinksDirty = true;
		}
	}
}
