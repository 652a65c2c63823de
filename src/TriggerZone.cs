/*
 * In the editor, each Update rebuilds a world-space XZ rectangle from the object's position and
 * scale, forces its rotation to identity and draws the box. In play mode, each frame scans the
 * level's entities and fires DoTrigger for every living one inside the rectangle, filtered to
 * zombies when m_zombiesOnly is set. DoTrigger plays the listed animations, fires the listed
 * zombie triggers and disables the component. The bounds are serialized, so the rectangle computed
 * in the editor is what play mode tests against.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class TriggerZone : MonoBehaviour
{
    [HideInInspector][SerializeField] Vector2 m_min;
    [HideInInspector][SerializeField] Vector2 m_max;


    void Awake()
    {
    }
    
    
    void UpdateEditor()
    {
	   // Extents come from localScale, so the scale is taken as the box size. Position (10,0,4)
	   // with scale (6,1,2) gives min (7,3) and max (13,5).
	   Vector3 extents = transform.localScale / 2;
	   Vector3 pos = transform.position;
	   Vector3 posMax = pos + extents;
	   Vector3 posMin = pos - extents;
	   
	   
	   // Don't worry about rotation
	   transform.rotation = Quaternion.identity;
	   
	   
	   // Min and Max keep the bounds ordered even when a scale axis is negative; each Vector2's y
	   // holds world z.
	   m_max = new Vector2(Mathf.Max(posMax.x, posMin.x), Mathf.Max(posMax.z, posMin.z));
	   m_min = new Vector2(Mathf.Min(posMax.x, posMin.x), Mathf.Min(posMax.z, posMin.z));


	   Vector3 drawMax = new Vector3(m_max.x, 0, m_max.y);
	   Vector3 drawMin = new Vector3(m_min.x, 0, m_min.y);
	   Vector3 middle = drawMax - drawMin;
	   DrawHelper.DrawCube(drawMin + (middle / 2), drawMax - drawMin, Color.red, 1);
    }

    public List<Animation> m_animationTargets = null;
    public List<ZombieTrigger> m_zombieTriggerTargets = null;


    public bool m_zombiesOnly = true;
    void DoTrigger(Entity p_ent)
    {
	   if (m_animationTargets != null && m_animationTargets.Count > 0)
	   {
		  foreach (Animation anim in m_animationTargets)
		  {
			 anim.Play();
		  }
	   }


	   if (m_zombieTriggerTargets != null && m_zombieTriggerTargets.Count > 0)
	   {
		  foreach (ZombieTrigger zTrigger in m_zombieTriggerTargets)
		  {
			 zTrigger.DoTrigger();
		  }
	   }

	   // Disabling stops later frames but not the loop already running in Update, so other
	   // qualifying entities in that frame trigger again.
	   enabled = false;
    }


    void Update()
    {
	   if (!Application.isPlaying)
	   {
		  UpdateEditor();
		  return;
	   }
	   
	   
	   if (BrainsssLevel.EntityManger == null) { return; }


	   foreach (Entity thisEnt in BrainsssLevel.EntityManger.Entities)
	   {
		  if (thisEnt == null || thisEnt.Killed) { continue; }
		  if (m_zombiesOnly && !thisEnt.IsType(EntityType.Zombie)) { continue; }
		  Vector3 thisPos = thisEnt.Position;
		  // Bounds are inclusive, and only x and z are tested, so height is ignored.
		  if (thisPos.x < m_min.x) { continue; }
		  if (thisPos.z < m_min.y) { continue; }
		  if (thisPos.x > m_max.x) { continue; }
		  if (thisPos.z > m_max.y) { continue; }

		  DoTrigger(thisEnt);
	   }
    }
}
