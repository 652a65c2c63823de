using UnityEngine;

/// <summary>
/// Marker on the main-menu actors; BrainsssApplication disables it when the main menu is left.
/// </summary>
public class DisableOnPlay : MonoBehaviour
{
}
