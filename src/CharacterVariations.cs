using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Simply handles spawning the correct PartDefs into the game.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu ("Brainsss/Characters/Character Variations")]
public class CharacterVariations : MonoBehaviour
{
	/// <summary>
	/// The base pieces that get spawned in the game.
	/// </summary>
	public List<GameObject> bodyLinks;
	/// <summary>
	/// The body variation the user would like to use.
	/// </summary>
	public int variationIndex = -1;


	/// <summary>
	/// The randomly spawned variation the body mesh is using
	/// </summary>
	[HideInInspector][SerializeField]public GameObject spawnedVariation;

	/// <summary>
	/// If true, a random individual asset will be instantiated.
	/// </summary>
	public bool randomize = false;
	/// <summary>
	/// If true, the user will become a zombie.
	/// </summary>
	public bool showZombie = false;
	/// <summary>
	/// If true, uses the higher resolution LOD.
	/// </summary>
	public bool showHighRes = false;
	/// <summary>
	/// Hide the body in game.
	/// </summary>
	public bool hiddenDefault = false;

	/// <summary>
	/// Keep track of if we are currently a zombie or not
	/// </summary>
	[HideInInspector][SerializeField]public bool isZombie = false;
	/// <summary>
	/// isZombie and isHighRes record what is actually spawned. Update compares them with showZombie
	/// and showHighRes to choose a swap.
	/// </summary>
	[SerializeField][HideInInspector]public bool isHighRes = false;

	[SerializeField][HideInInspector]public List<GameObject> m_spawnedParts;

	public Material sharedMaterial;
	public Material instanceMaterial;
	public float m_baseScale = 1f;

	/// <summary>
	/// -2 matches no valid index and not -1 (random), so the first Update always spawns a
	/// variation.
	/// </summary>
	[SerializeField][HideInInspector]public int usedVariationIndex = -2;

	#region Methods
	/// <summary>
	/// Swaps between zombie and not zombie
	/// </summary>
	private void Swap()
	{
		if (!isZombie)
		{
			SwapLOD("zombieVersion");
		}
		else
		{
			SwapLOD("humanVersion");
		}
	}

	/// <summary>
	/// Parts that are null or have no renderer are skipped.
	/// </summary>
	public void AssignMaterial(Material inMat)
	{
		for (int d = 0; d < m_spawnedParts.Count; d++)
		{
			if (m_spawnedParts[d] == null)
				continue;

			Renderer rend = m_spawnedParts[d].renderer;

			if (rend == null)
				continue;
			
			rend.sharedMaterial = inMat;
		}
	}

	public void UseSharedMaterial()
	{ AssignMaterial(sharedMaterial); }
	public void UseInstanceMaterial()
	{ AssignMaterial(instanceMaterial); }

	/// <summary>
	/// At the beginning of the game, change the variation on this body, and set it to the correct values.
	/// </summary>
	private void Start()
	{
		// ExecuteInEditMode also runs Start in the editor. Material and scale setup only happens
		// in play mode.
		if (!Application.isPlaying)
			return;

		// Update runs first so that spawnedVariation exists before its renderer is read.
		Update();

		if (sharedMaterial == null)
		{
			sharedMaterial = spawnedVariation.renderer.sharedMaterial;
		}

		// In Unity, reading renderer.material creates a per-renderer copy. The copy is kept for
		// UseInstanceMaterial, while the shared material stays applied.
		instanceMaterial = spawnedVariation.renderer.material;
		
		UseSharedMaterial();

		// update the renderer we check to see if it's on screen on start
		Character character = GetComponent<Character>();
		if (character != null && m_spawnedParts != null && m_spawnedParts.Count > 0)
		{
			// Part 0 is the root of the spawned hierarchy, so its renderer and scale stand for the
			// whole body.
			character.m_rendererCheck = m_spawnedParts[0].renderer;
			// update the scale of the character
			m_spawnedParts[0].transform.localScale = Vector3.one * m_baseScale * BrainsssApplication.CharacterScaleMultiplier;
		}
	}
	#endregion

	/// <summary>
	/// Set the used variation index.
	/// </summary>
	public int UsedVariationIndex
	{
		get
		{
			return usedVariationIndex;
		}

		set
		{
			usedVariationIndex = value;
		}
	}

	#region Spawn and Swap
	/// <summary>
	/// Swaps between two EntityLODs.
	/// </summary>
	/// <param name="LODName"> The name of the LOD to swap to. </param>
	private void SwapLOD(string LODName)
	{
		if (m_spawnedParts == null)
		{
			m_spawnedParts = new List<GameObject>();
		}

		// The old parts are kept until the end because their EntityPart components supply the LOD
		// definitions.
		List<GameObject> oldParts = new List<GameObject>(m_spawnedParts);
		m_spawnedParts.Clear();

		for (int o = 0; o < oldParts.Count; o++)
		{
			if (oldParts[o] == null)
				continue;
			
			EntityPart part = oldParts[o].GetComponent<EntityPart>();

			// A part with no EntityPart has no LOD definitions, like a part missing this LOD.
			if (part == null)
				continue;

			NameGameObject LOD = part.GetLODDef(LODName);

			if (LOD == null)
				continue;

			GameObject lodPart = LOD.gameObject;
			
			if (lodPart == null)
				continue;

			// Sub-objects are not spawned because each old part, sub-objects included, maps to its
			// own LOD.
			List<GameObject> tmpParts = SpawnPart(lodPart, false);
			m_spawnedParts.AddRange(tmpParts);
		}
		
		// Everything after index 0 is parented under part 0.
		for (int o = 1; o < m_spawnedParts.Count; o++)
		{
			m_spawnedParts[o].transform.parent = m_spawnedParts[0].transform;
		}

		// Check our new parts. With none, the old parts stay spawned.
		if (m_spawnedParts == null || m_spawnedParts.Count == 0)
		{
			GlobalDebug.LogWarning("Character problem!");
			m_spawnedParts.AddRange(oldParts);
			return;
		}

		m_spawnedParts[0].transform.parent = this.gameObject.transform;
		m_spawnedParts[0].transform.localPosition = Vector3.zero;
		m_spawnedParts[0].transform.localRotation = Quaternion.identity;
		spawnedVariation = m_spawnedParts[0];

		// DestroyImmediate is used because this can run in edit mode, where Destroy is not
		// allowed.
		for (int o = 0; o < oldParts.Count; o++)
			UnityEngine.Object.DestroyImmediate(oldParts[o]);
	}

	/// <summary>
	/// Swaps between two EntityLODs.
	/// </summary>
	private void SwapHighRes()
	{
		SwapLOD("highResolution");
	}

	/// <summary>
	/// Spawns in a PartDef.
	/// </summary>
	/// <param name="inGO"> The transform to spawn in. </param>
	/// <returns> The spawned part. </returns>
	private static List<GameObject> SpawnPart(GameObject inGO)
	{
		return SpawnPart(inGO, true);
	}

	/// <summary>
	/// Spawns in a PartDef.
	/// </summary>
	/// <param name="inGO"> The transform to spawn in. </param>
	/// <param name="doSubObjects"> Should we do the children of this part? </param>
	/// <returns> The spawned part. </returns>
	private static List<GameObject> SpawnPart(GameObject inGO, bool doSubObjects)
	{
		List<GameObject> outList = new List<GameObject>();

		GameObject generatedGO = null;

		generatedGO = (GameObject)GameObject.Instantiate(inGO);

		outList.Add(generatedGO);

		EntityPart gOPartDef = generatedGO.GetComponent<EntityPart>();

		if (gOPartDef == null)
		{
			return outList;
		}

		generatedGO.name = gOPartDef.partType;

		// The clone is deactivated when its part definition says it starts inactive.
		if (!gOPartDef.gameObjectActive)
			gOPartDef.gameObject.active = false;

		if (!doSubObjects)
			return outList;


		// The result is flattened depth-first: this part first, then each sub-object followed by
		// its own sub-objects.
		for (int s = 0; s < gOPartDef.subObjects.Count; s++)
		{
			outList.AddRange(SpawnPart(gOPartDef.subObjects[s]));
		}

		return outList;
	}
	#endregion

	#region Copy Methods
	/// <summary>
	/// Sets the default values of this variation from another CharacterVariations
	/// </summary>
	/// <param name="inVariation"> The variation to set the values on. </param>
	public void SetValues(CharacterVariations inVariation)
	{
		// bodyLinks is copied into a new list. Spawned objects, materials and scale are not
		// copied.
		bodyLinks = new List<GameObject>(inVariation.bodyLinks);
		variationIndex = inVariation.variationIndex;
		randomize = inVariation.randomize;
		showZombie = inVariation.showZombie;
		showHighRes = inVariation.showHighRes;
		isZombie = inVariation.isZombie;
		isHighRes = inVariation.isHighRes;
		usedVariationIndex = inVariation.usedVariationIndex;
	}
	#endregion

	#region Variation Functions
	/// <summary>
	/// Spawns a random variation.
	/// </summary>
	public void Randomize()
	{
		variationIndex = -1;
		UpdateVariation();
	}

	/// <summary>
	/// Update the variation based on the index.
	/// </summary>
	private void UpdateVariation()
	{
		List<List<GameObject>> allParts = GetAllVariations();

		if (allParts == null || allParts.Count == 0)
			return;

		if (m_spawnedParts == null)
		{
			m_spawnedParts = new List<GameObject>();
		}
		else
		{
			m_spawnedParts.Clear();
		}

		// An index past the end is clamped to the last variation, and -1 picks one at random.
		// Example: with 3 variations, an index of 7 becomes 2.
		if (variationIndex >= allParts.Count)
			variationIndex = allParts.Count - 1;

		if (variationIndex == -1)
			variationIndex = Random.Range(0, allParts.Count);

		// Only the root is destroyed. Parts parented under it go with it.
		if (spawnedVariation != null)
			UnityEngine.Object.DestroyImmediate(spawnedVariation);

		// The variation respawns in its base form, so Update swaps to high-res and zombie again.
		isZombie = false;
		isHighRes = false;

		// The first part of the variation becomes the root, and the rest, its own sub-objects too,
		// are parented under it.
		List<GameObject> rootParts = SpawnPart(allParts[variationIndex][0]);
		spawnedVariation = rootParts[0];
		m_spawnedParts.AddRange(rootParts);

		for (int o = 1; o < rootParts.Count; o++)
			rootParts[o].transform.parent = spawnedVariation.transform;

		for (int i = 1; i < allParts[variationIndex].Count; i++)
		{
			List<GameObject> tmpParts = SpawnPart(allParts[variationIndex][i]);

			for (int o = 0; o < tmpParts.Count; o++)
			{
				tmpParts[o].transform.parent = spawnedVariation.transform;
				m_spawnedParts.Add(tmpParts[o]);
			}
		}

		spawnedVariation.transform.parent = transform;
		spawnedVariation.transform.localPosition = Vector3.zero;
		spawnedVariation.transform.localRotation = Quaternion.identity;
	}
	#endregion

	#region Update Functions
	public void Update()
	{
		// check to see if we should randomize...
		if (variationIndex <= -1 || randomize)
		{
			randomize = false;
			Randomize();
		}

		if (usedVariationIndex != variationIndex)
		{
			// Then we're generating 
			if (variationIndex >= 0)
			{
				usedVariationIndex = variationIndex;
			}

			// A new variation spawns in its base form. Clearing the flags lets the swaps below
			// re-apply showHighRes and showZombie.
			isZombie = false;
			isHighRes = false;
			UpdateVariation();
			usedVariationIndex = variationIndex;
		}

		// The resolution swap runs before the zombie swap.
		if (showHighRes && !isHighRes)
		{	
			SwapHighRes();
			isHighRes = true;
		}
		if (!showHighRes && isHighRes)
		{
			SwapLOD("lowResolution");
			isHighRes = false;
		}

		if (showZombie && !isZombie)
		{
			SwapLOD("zombieVersion");
			isZombie = true;
		}
		if (!showZombie && isZombie)
		{
			SwapLOD("humanVersion");
			isZombie = false;
		}
	}
	#endregion

	#region Search Methods
	/// <summary>
	/// Gets all the variations that this body represents.
	/// </summary>
	/// <returns> All the variations of this EntityLOD. </returns>
	private List<List<GameObject>> GetAllVariations()
	{
		if (bodyLinks == null)
			bodyLinks = new List<GameObject>();

		List<List<GameObject>> outList = new List<List<GameObject>>();

		for (int b = 0; b < bodyLinks.Count; b++)
		{
			if (bodyLinks[b] == null)
				continue;

			EntityPart part = bodyLinks[b].GetComponent<EntityPart>();

			outList.AddRange(part.GetAllVariations());
		}

		return outList;
	}
	#endregion
}
