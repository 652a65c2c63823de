/*
 * Holds a GameObject list and two GameObject references as inspector-set public fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharPartDef : MonoBehaviour
{
	public List<GameObject> subSet;
	
	public GameObject swapLink;
	public GameObject highResolutionLink;
}
