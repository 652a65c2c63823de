/*
 * Declares a ScriptableObject subclass that adds no fields or behaviour.
 */
using UnityEngine;

public class BasicScriptableObject : ScriptableObject
{
}
