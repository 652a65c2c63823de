/*
 * Keeps a static registry from names to GameObjects. Each component with a name and a stored
 * object adds that object on Awake and removes it on OnDestroy, and Get looks objects up by name
 * from anywhere. Because of ExecuteInEditMode, the registry also fills in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GameObjectRegister : MonoBehaviour
{
	static private Dictionary<string, GameObject> m_items;
	public string m_name;
	public bool m_ignore = false;

	[SerializeField][HideInInspector]
	private GameObject m_gameObject;
	
	static public void Register(GameObjectRegister pGameObject)
	{
		if(pGameObject == null)
			return;
		
		string name = pGameObject.m_name;
		
		if(name == string.Empty || name == null)
			return;

		if(m_items == null)
		{  
			m_items = new Dictionary<string, GameObject>();
		}
		else
		{
			// Registering a name that is already held replaces the earlier object and logs a
			// warning.
			if(m_items.ContainsKey(name))
			{
				m_items[name] = pGameObject.m_gameObject;
				GlobalDebug.LogWarning("Overriding \"" + name + "\" existing registration");
				return;
			}
		}
		
		m_items.Add(name, pGameObject.m_gameObject);
	}
	
	static public void Unregister(GameObjectRegister pGameObject)
	{
		if(pGameObject == null || m_items == null)
			return;
		
		string name = pGameObject.m_name;
		
		if(name == string.Empty || name == null)
			return;

		// Only this object's entry goes, not a later registration that overrode it.
		if(m_items.ContainsKey(name) == false || m_items[name] != pGameObject.m_gameObject)
			return;
		
		m_items.Remove(name);
	}
	
	static public GameObject Get(string name)
	{		
		if(m_items == null || m_items.Count == 0)
			return null;
		
		if(m_items.ContainsKey(name) == false)
			return null;
		
		// Entries whose object has been destroyed compare equal to null in Unity, and the first
		// lookup drops them.
		if(m_items[name] == null)
		{
			m_items.Remove(name);
			return null;
		}
			
		return m_items[name];
	}
	
	public virtual void SetFromGameObject()
	{
	}
	
	void Awake()
	{
		// m_gameObject is hidden from the Inspector, so it must be set from code or the component
		// never registers.
		if(m_ignore || m_name == string.Empty || m_gameObject == null)
			return;
		
		Register(this);
	}
	
	void OnDestroy()
	{
		if(m_ignore || m_name == string.Empty || m_gameObject == null)
			return;

		Unregister(this);
	}
}
