/*
 * Gathers the descendant transforms of two groups at Start. Each frame it gives every standard
 * transform a fresh random pose and gives the custom transform at the same index that same pose,
 * through a separate setter.
 */
using UnityEngine;


public class TransformCostTest : MonoBehaviour
{
    public GameObject transformGroupStandard;
    public GameObject transformGroupCustom;


    Transform[] transformsStandard;
    Transform[] transformsCustom;


    void Start()
    {
	   transformsStandard = new Transform[0];
	   if (transformGroupStandard != null)
	   {
		  Transform[] temp = transformGroupStandard.GetComponentsInChildren<Transform>();
		  // GetComponentsInChildren includes the group's own transform, which the code treats as
		  // element 0. Copying from index 1 keeps only descendants, so a root with three
		  // descendants gives an array of three.
		  transformsStandard = new Transform[temp.Length - 1];
		  for (int i = 0; i < transformsStandard.Length; ++i)
		  {
			 transformsStandard[i] = temp[i + 1];
		  }
	   }


	   transformsCustom = new Transform[0];
	   if (transformGroupCustom != null)
	   {
		  Transform[] temp = transformGroupCustom.GetComponentsInChildren<Transform>();
		  transformsCustom = new Transform[temp.Length - 1];
		  for (int i = 0; i < transformsCustom.Length; ++i)
		  {
			 transformsCustom[i] = temp[i + 1];
		  }
	   }
    }


    void SetTransformCustom(Transform inTransform, Vector3 pos, Quaternion rot)
    {
	   Matrix4x4 m = new Matrix4x4();
	   m.SetTRS(pos, rot, Vector3.one);
	   inTransform.position = pos;
	   inTransform.rotation = rot;
    }


    void SetTransformStandard(Transform inTransform, Vector3 pos, Quaternion rot)
    {
	   inTransform.position = pos;
	   inTransform.rotation = rot;
    }


    void Update()
    {
	   // The standard group's count drives the loop, and each pose lies within radius 20 of the
	   // origin.
	   for (int i = 0; i < transformsStandard.Length; ++i)
	   {
		  // Transforms
		  Vector3 pos = UnityEngine.Random.insideUnitSphere * 20;
		  Quaternion rot = UnityEngine.Random.rotation;


		  // Uses the same index in both groups; a custom group with fewer children moves only
		  // those it has.
		  if (i < transformsCustom.Length)
			 SetTransformCustom(transformsCustom[i], pos, rot);
		  SetTransformStandard(transformsStandard[i], pos, rot);
	   }
    }
}
