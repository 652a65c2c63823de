using UnityEngine;

/// <summary>
/// An empty component, added at run time only to run coroutines.
/// </summary>
public class BlankMono : MonoBehaviour
{
}
