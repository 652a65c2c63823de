/*
 * Each LateUpdate takes a fresh snapshot of every loaded object, of several asset and object
 * types, and of the scene's objects, and OnGUI shows their counts as labels. Three inspector flags
 * act as one-shot triggers: when set, the next LateUpdate unloads unused assets, runs a garbage
 * collection or calls ForceClean, then clears all three. ForceClean clears three static caches,
 * destroys the navigation objects found in the scene and ends with the same unload and collection.
 */
using UnityEngine;

public class ObjectFinder : MonoBehaviour 
{
	Object[] m_all;
	Texture[] m_texture;
	AudioClip[] m_audioClip;
	Mesh[] m_mesh;
	Material[] m_material;
	GameObject[] m_gameObject;
	Component[] m_component;
	Object[] m_sceneObjects;
	
	public bool m_unloadUnused;
	public bool m_GC;
	public bool m_forceClean;
	
	void OnGUI()
	{
		// Nothing is drawn until the first LateUpdate has filled the arrays; the other arrays are
		// taken to be filled whenever m_all is.
		if (m_all == null || m_all.Length == 0)
			return;

		GUILayout.Label("All " + m_all.Length);
		GUILayout.Label("Textures " + m_texture.Length);
		GUILayout.Label("AudioClips " + m_audioClip.Length);
		GUILayout.Label("Meshes " + m_mesh.Length);
		GUILayout.Label("Materials " + m_material.Length);
		GUILayout.Label("GameObjects " + m_gameObject.Length);
		GUILayout.Label("Components " + m_component.Length);
		GUILayout.Label("Scene Objects " + m_sceneObjects.Length);
	}

	public static void ForceClean()
	{
		PrefabLoader.Clear();
		NavManager.Clear();
		UnityCache.Clear();
		
		NavNode[] navNodes = (NavNode[])Object.FindSceneObjectsOfType(typeof(NavNode));
		NavFillNode[] navFillNodes = (NavFillNode[])Object.FindSceneObjectsOfType(typeof(NavFillNode));
		NavGroup[] navGroups = (NavGroup[])Object.FindSceneObjectsOfType(typeof(NavGroup));
		NavManager[] navManagers = (NavManager[])Object.FindSceneObjectsOfType(typeof(NavManager));
		BrainsssApplication.DestroyNavElements<NavNode>(navNodes);
		BrainsssApplication.DestroyNavElements<NavFillNode>(navFillNodes);
		BrainsssApplication.DestroyNavElements<NavGroup>(navGroups);
		BrainsssApplication.DestroyNavElements<NavManager>(navManagers);
		
		// Comes after the clears and destroys above, so anything they let go of can be unloaded as
		// unused.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	void LateUpdate()
	{
		// Resources.FindObjectsOfTypeAll also returns assets and objects that are not in the
		// scene, unlike FindSceneObjectsOfType below, so the two counts differ.
		m_all = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

		m_texture = (Texture[])Resources.FindObjectsOfTypeAll(typeof(Texture));
		m_audioClip = (AudioClip[])Resources.FindObjectsOfTypeAll(typeof(AudioClip));
		m_mesh = (Mesh[])Resources.FindObjectsOfTypeAll(typeof(Mesh));
		m_material = (Material[])Resources.FindObjectsOfTypeAll(typeof(Material));
		m_gameObject = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
		m_component = (Component[])Resources.FindObjectsOfTypeAll(typeof(Component));
		
		m_sceneObjects = Object.FindSceneObjectsOfType(typeof(UnityEngine.Object));
		
		if(m_unloadUnused)
			Resources.UnloadUnusedAssets();
		if(m_GC)
			System.GC.Collect();
		if(m_forceClean)
			ForceClean();
		
		// Cleared every pass whether or not they were set, so ticking one in the inspector fires
		// its action exactly once.
		m_unloadUnused = false;
		m_GC = false;
		m_forceClean = false;
	}
}
