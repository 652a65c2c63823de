/*
 * Turns every frame to face target, using upVector. When target is null or destroyed, the
 * component disables itself, so it must be re-enabled after a new target is set.
 */
using UnityEngine;

public class LookAtConstraint : MonoBehaviour
{
    public Vector3 upVector = Vector3.up;
    public GameObject target;

    private void Update()
    {
        if ( target == null )
        {
            enabled = false;
            return;
        }
        
        transform.LookAt( target.transform.position, upVector );
    }

}
