using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups a character part's named variation sets and named detail-level definitions; names are
/// matched exactly and case-sensitively.
/// </summary>
[AddComponentMenu("Brainsss/Characters/Entity Part")]
[ExecuteInEditMode()]
public class EntityPart : MonoBehaviour {
	public string partType;
    public List<GameObject> subObjects;
	public List<NameGameObjects> subVariationSets;
	public List<NameGameObject> LODDefs;
	
	/// <summary>
	/// Replaces the object of an existing definition with this name, otherwise appends a new one,
	/// so each name keeps a single entry.
	/// </summary>
	public void AddLODDef(string name, GameObject inDef) {
		// init lod def
		if (this.LODDefs == null)
			this.LODDefs = new List<NameGameObject>();
		
		// replace an existing def
		NameGameObject customDef = this.GetLODDef(name);
		if (customDef != null) {
			customDef.gameObject = inDef;
			NameGameObject.CleanList(ref this.LODDefs);
			return;
		}
		
		// create a new def
		customDef = new NameGameObject();
		customDef.name = name;
		customDef.gameObject = inDef;
		
		// add it 
		this.LODDefs.Add(customDef);
		
		// clean
		NameGameObject.CleanList(ref this.LODDefs);
	}
	
	/* fetch a named LODDef
	 * returns null if name is not found
	 */
	public NameGameObject GetLODDef(string name) {
		// LODDefs must be non-null here; AddLODDef creates it. The first entry with a matching
		// name wins.
		for (int i = 0; i < this.LODDefs.Count; i++) {
			if (this.LODDefs[i].name == name)
				return this.LODDefs[i];
		}
		return null;
	}
	
	public bool gameObjectActive = true;
	
	// adds a named set of extra game objects, merging into an existing set
	public void AddSubVariationSet(string name, List<GameObject> inSet) {
		// init
		if (this.subVariationSets == null)
			this.subVariationSets = new List<NameGameObjects>();
		
		// merge into the existing set
		NameGameObjects nameSet = this.GetSubVariationSet(name);
		if (nameSet != null) {
			// Merging appends, so an object already in the set can be added a second time.
			nameSet.gameObjects.AddRange(inSet);
			NameGameObjects.CleanList(ref this.subVariationSets);
			return;
		}

		// create a new variation set
		nameSet = new NameGameObjects();
		nameSet.name = name;
		// Copies the caller's list, so later changes to inSet do not alter the stored set.
		nameSet.gameObjects = new List<GameObject>(inSet);
		
		// add it to our list
		this.subVariationSets.Add(nameSet);
		
		// clean it up
		NameGameObjects.CleanList(ref this.subVariationSets);
	}
	
	public NameGameObjects GetSubVariationSet(string name) {
		for (int i = 0; i < this.subVariationSets.Count; i++) {
			if (this.subVariationSets[i].name == name)
				return this.subVariationSets[i];
		}
		return null;
	}
	
	// cleanup the entity settings
	private void CleanLODDefs() {
		// clean the variations sets
		for (int i = this.subVariationSets.Count-1; i >= 0; i--) {
			// bad var
			NameGameObjects varSet = this.subVariationSets[i];
			if (varSet == null) {
				this.subVariationSets.RemoveAt(i);
				continue;
			}
			
			// cleanup the var name
			varSet.name = varSet.name.Trim();
			
			// clean the game objects
			for (int j = varSet.gameObjects.Count-1; j >= 0; j--) {
				// bad game object
				GameObject go = varSet.gameObjects[j];
				if (go == null) {
					varSet.gameObjects.RemoveAt(j);
					continue;
				}
				
				// remove duplicates
				if (varSet.gameObjects.IndexOf(go) != j)
					varSet.gameObjects.RemoveAt(j);
			}
		}
	}
	
	/// <summary>
	/// The first list holds only this part's own object; each variation set adds one list after it,
	/// in stored order. The set lists themselves are passed, not copies.
	/// </summary>
	public List<List<GameObject>> GetAllVariations() {
		// build the data
		List<List<GameObject>> data = new List<List<GameObject>>();
		
		// add the first datapoint
		List<GameObject> current = new List<GameObject>();
		current.Add(this.gameObject);
		data.Add( current );
		
		// loop over all our variations
		for (int i = 0; i < this.subVariationSets.Count; i++) {
			// add the variation set
			data.Add(this.subVariationSets[i].gameObjects);	
		}
		// get all combinations
		return ArrayFunc.GetAllCombinations(data);
	}
}
