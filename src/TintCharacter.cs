/*
 * Animates the colour of the sibling CharacterVariations' instance material through a list of
 * tints, blending neighbours at speed tints per second after an optional start delay. When the
 * effect ends it either removes itself, restoring the shared material, or disables itself. Setup
 * runs lazily from the first Update, or through Initialize(TintCharacter), which copies another
 * component's settings first. Setup disables the component if the CharacterVariations, the tints
 * or the instance material are missing.
 */
using UnityEngine;
using System.Collections.Generic;


public class TintCharacter : MonoBehaviour
{
    public List<Color> colorTints;
    public float speed;
    public bool loop;
    public float lifeTime;


    public bool selfDestruct = true;
    public float m_startDelay;
    public bool playOnce;


    CharacterVariations thisCharVar;
    float birthTime;
    int curIndex;


    float age;
    float indexAge;
    bool m_initialized = false;


    public void Destroy()
    {
	   thisCharVar.UseSharedMaterial();
	   Destroy(this);
    }
    
    
    void UpdateIndex()
    {
	   // Without looping, the index freezes once it reaches the last tint.
	   if (!loop && curIndex == (colorTints.Count - 1)) { return; }


	   // Example: age 2.5 s, speed 1 and four tints give indexAge 2.5, so tint 2 blends halfway
	   // toward tint 3.
	   indexAge = (age * speed) % colorTints.Count;
	   curIndex = (int)Mathf.Floor(indexAge);
    }


    Color GetColor()
    {
	   if (speed <= 0) { return colorTints[curIndex]; }


	   UpdateIndex();
	   if (!loop && curIndex == (colorTints.Count - 1)) { return colorTints[curIndex]; }


	   int nextIndex = curIndex + 1;
	   if (nextIndex == colorTints.Count) { nextIndex = 0; }
	   float blend = indexAge % 1.0f;
	   return Color.Lerp(colorTints[curIndex], colorTints[nextIndex], blend);
    }


    public void Initialize()
    {
	   if (m_initialized) return;
	   // The flag is set before the checks, so a failed setup leaves the component disabled and is
	   // not attempted again.
	   m_initialized = true;


	   thisCharVar = gameObject.GetComponent<CharacterVariations>();
	   if (thisCharVar == null ||
		  colorTints == null || colorTints.Count == 0 ||
		  thisCharVar.instanceMaterial == null)
	   {
		  enabled = false;
		  return;
	   }


	   // A start delay puts the birth time in the future, so age stays negative and Update waits.
	   birthTime = Time.time + m_startDelay;


	   thisCharVar.instanceMaterial.color = colorTints[0];
	   thisCharVar.UseInstanceMaterial();
    }
    
    
    public void Initialize(TintCharacter inTC)
    {
	   if (inTC == null) { return; }
	   
	   // The tint list is shared by reference with inTC, not copied.
	   colorTints = inTC.colorTints;
	   speed = inTC.speed;
	   loop = inTC.loop;
	   lifeTime = inTC.lifeTime;
	   selfDestruct = inTC.selfDestruct;
	   playOnce = inTC.playOnce;
	   m_startDelay = inTC.m_startDelay;
	   
	   curIndex = 0;
	   m_initialized = false;
	   Initialize();
    }
    


    void Update()
    {
	   if (!m_initialized) { Initialize(); return; }
	   
	   // Update time
	   age = Time.time - birthTime;
	   if (age <= 0) { return; }

	   // Destroy
	   if (lifeTime <= 0 && playOnce && curIndex == (colorTints.Count - 1))
	   {
		  if (selfDestruct) { Destroy(); }
		  else { enabled = false; }
		  return;
	   }


	   if (lifeTime > 0 && age >= lifeTime)
	   {
		  if (selfDestruct) { Destroy(); }
		  else { enabled = false; }
		  return;
	   }


	   // Default update
	   if (thisCharVar.instanceMaterial != null)
	   {
		  thisCharVar.instanceMaterial.color = GetColor();
	   }
    }
}
