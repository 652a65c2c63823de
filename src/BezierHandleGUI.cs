using UnityEngine;

/// <summary>
/// Editor handle of a curved user link; a marker only.
/// </summary>
public class BezierHandleGUI : MonoBehaviour
{
}
