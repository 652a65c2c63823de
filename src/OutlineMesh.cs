using UnityEngine;

/// <summary>
/// Holds the material a character's outline is drawn with; drawing is the engine's.
/// </summary>
public class OutlineMesh : MonoBehaviour
{
	public Material outlineMaterial;
}
