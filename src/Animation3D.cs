/*
 * Moves and spins its object every frame at a constant local-space rate, with each axis offset by
 * a random amount picked once in Awake. Translation can be clamped per axis relative to the local
 * position recorded in Awake, and resetOnEnable puts the object back at that position when it is
 * re-enabled.
 */
using UnityEngine;

public class Animation3D : MonoBehaviour {
		
	// If this is activated, it will screw up ragdoll, so you can just disable on ragdoll.
	
	public bool resetOnEnable=false;
	
	
	public bool translate=false;
	public Vector3 translateValue = Vector3.zero;
	public Vector3 translateVariation = Vector3.zero;
	public bool translateMaxLimit=false;
	public Vector3 translateMaxLimitValue = Vector3.zero;
	public bool translateMinLimit=false;
	public Vector3 translateMinLimitValue = Vector3.zero;
	Vector3 startPostion;
	
	
	
	public bool rotation=false;
	public Vector3 rotationValue = Vector3.zero;
	public Vector3 rotationVariation = Vector3.zero;
	
	private Vector3 rotVarSet;
	private Vector3 transVarSet;
	
	private Transform thisTransform;
	
	
	
	/// <summary>
	/// Returns a uniform value in [-plusMinus, plusMinus], e.g. plusMinus 3 with Random.value 0.25
	/// gives 0.25*6-3 = -1.5.
	/// </summary>
	private float RandomRange( float plusMinus)
	{		
		return Random.value * plusMinus * 2 - plusMinus;
	}
	
	void OnEnable()
	{
		// Make sure we get updated!
		this.gameObject.isStatic = false;
		
		if ( resetOnEnable )
		{
			thisTransform.localPosition = startPostion;	
		}
	}
	
	
	void Awake()
	{	
		rotVarSet = new Vector3( RandomRange( rotationVariation.x), RandomRange( rotationVariation.y), RandomRange( rotationVariation.z));
		transVarSet = new Vector3( RandomRange( translateVariation.x), RandomRange( translateVariation.y), RandomRange( translateVariation.z));	
		thisTransform = transform;
		startPostion = thisTransform.localPosition;
	}

	
	void DoTranslation()
	{
		if ( !translate )
			return;
				
		thisTransform.Translate( (translateValue + transVarSet) * Time.deltaTime );
	
		if ( translateMaxLimit || translateMinLimit )
		{
			// Clamping works on the offset from the start position, component by component: with
			// max limit (0,2,0) an offset of (1,3,0) becomes (0,2,0), so x is held at 0 as well.
			Vector3 localPos = thisTransform.localPosition - startPostion;
			
			Vector3 newPos = localPos;
			if ( translateMaxLimit )
				newPos = Vector3.Min( translateMaxLimitValue, localPos );
			
			if ( translateMinLimit )
				newPos = Vector3.Max( translateMinLimitValue, newPos );
			
			// Writes back only when a clamp changed something, leaving the translated position
			// alone otherwise.
			if ( newPos != localPos )
			{
				thisTransform.localPosition = startPostion + newPos;
			}
				
		}

	}
	

	void DoRotation()
	{
		if ( !rotation )
			return;
		
		thisTransform.Rotate( (rotationValue + rotVarSet) * Time.deltaTime , Space.Self );

	}
	
	// Update is called once per frame
	void Update ()
	{
		DoTranslation();		
		DoRotation();		
	}
}
