using UnityEngine;
using MitaRa.Extentions;


/// <summary>
/// Holds no members.
/// </summary>
public class UserPath
{
}
