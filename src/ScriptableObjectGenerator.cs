/*
 * Also runs in edit mode: setting m_create destroys the instances made before and creates m_count
 * ScriptableObject instances of the type named by m_type, kept in a serialized array.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScriptableObjectGenerator : MonoBehaviour 
{

	
	public bool m_create;
	[SerializeField] private ScriptableObject[] m_objects;
	public int m_count = 1;
	public string m_type = string.Empty;

	private void Clear()
	{
		if (m_objects == null)
		{
			return;
		}

		foreach(ScriptableObject obj in m_objects)
		{
			DestroyImmediate(obj);
		}
		m_objects = null;
	}

	private void Update()
	{
		if (m_create)
		{
			Clear();

			m_objects = new ScriptableObject[m_count];
			for(int i = 0; i < m_count; i++)
			{
				m_objects[i] = ScriptableObject.CreateInstance(m_type);
			}
			m_create = false;
		}
	}
}
