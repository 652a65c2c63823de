/*
 * Edit-mode component, listed under Navigation in the component menu, that adds nothing to its
 * base.
 */
using UnityEngine;

[AddComponentMenu("Navigation/NavGroupGUI")]
[ExecuteInEditMode]
public class NavGroupGUI : NavElementGUI
{
}
