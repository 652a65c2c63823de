/*
 * Edit-mode test component that gives each object its own ScriptableObjectTest node and links that
 * node to up to two other nodes in the scene. Each frame it keeps the node's position equal to the
 * transform's, with y flattened and the position snapped. It destroys the node along with itself.
 * Update and OnDrawGizmos call Awake again whenever m_link is null, so clearing a link produces a
 * fresh node on the next call. Ticking m_purge snapshots ScriptableObjectTest.all into
 * m_masterList and removes every other TestSOLink object.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class TestSOLink : MonoBehaviour
{
    public ScriptableObjectTest m_link = null;
    public TestSOLink m_linkerDrop = null;


    public bool m_purge = false;
    public List<ScriptableObjectTest> m_masterList = null;

    public float m_snap = 1f;
    public bool m_zeroY = true;
    public bool m_autoConnect = true;


    void Awake()
    {
	   List<TestSOLink> allRelatedComponents = GameObjectHelper.FindObjectsOfType<TestSOLink>(true);
	   for (int i = 0; i < allRelatedComponents.Count; ++i)
	   {
		  // If another component holds the same node reference, this one drops it and gets its own
		  // new node below instead of sharing.
		  if (allRelatedComponents[i] == this) { continue; }
		  if (allRelatedComponents[i].m_link != m_link) { continue; }
		  m_link = null;
		  break;
	   }
	   if (m_link == null)
	   {
		  m_link = ScriptableObject.CreateInstance<ScriptableObjectTest>();
	   }

	   if (m_autoConnect)
	   {
		  int count = 0;
		  // The link list is replaced, not added to, each time Awake runs. At most two other nodes
		  // are linked, taken in the order FindObjectsOfType returns them.
		  m_link.m_links = new List<ScriptableObjectTest>();
		  for (int i = 0; i < allRelatedComponents.Count; ++i)
		  {
			 if (allRelatedComponents[i] == this) { continue; }
			 m_link.Link(allRelatedComponents[i].m_link);
			 ++count;
			 if (count == 2) { break; }
		  }
	   }
    }


    void Update()
    {
	   if (m_link == null)
	   {
		  Awake();
	   }

	   if (m_purge)
	   {
		  List<TestSOLink> allRelatedComponents = GameObjectHelper.FindObjectsOfType<TestSOLink>(true);
		  m_masterList = new List<ScriptableObjectTest>(ScriptableObjectTest.all);
		  for (int i = 0; i < allRelatedComponents.Count; ++i)
		  {
			  // Links are cleared before destroying, so the destroyed components' OnDestroy finds
			  // null and leaves their nodes in place.
			  allRelatedComponents[i].m_link = null;
			  if (allRelatedComponents[i] != this)
			  {
				 DestroyImmediate(allRelatedComponents[i].gameObject);
			  }
		  }
		  m_purge = false;
		  return;
	   }


	   if (m_linkerDrop != null)
	   {
		  m_link.Link(m_linkerDrop.m_link);
		  // One-shot drop slot: the dropped component's node is linked once, and then the slot is
		  // emptied.
		  m_linkerDrop = null;
	   }


	   Vector3 newPos = transform.position;
	   if (m_zeroY) { newPos.y = 0; }
	   // A snap value of zero or less turns snapping off.
	   if (m_snap > 0)
	   {
		  newPos = newPos.Snap(m_snap);
	   }
	   transform.position = newPos;

	   m_link.m_position = newPos;
    }


    void OnDestroy()
    {
	   if (m_link != null)
	   {
		  DestroyImmediate(m_link);
	   }
    }


    void OnDrawGizmos()
    {
	   if (m_link == null)
	   {
		  Awake();
	   }
	   
	   m_link.OnDrawGizmos();
    }
}
