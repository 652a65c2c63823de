/*
 * A MonoBehaviour with an empty explicit constructor and no other members.
 */
using UnityEngine;

public class TestMono : MonoBehaviour {

	public TestMono()
	{
	}
}
