/*
 * Logs in edit mode, when debug is ticked, the type name of each component on this object and its
 * children, or "null" for null entries.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DebugComponents : MonoBehaviour {

    public bool debug;

    public void Update()
    {
        if (debug)
        {
            // Clearing the flag first makes each tick produce one dump.
            debug = false;
            Component[] comps = gameObject.GetComponentsInChildren<Component>();

            for (int i = 0; i < comps.Length; i++)
            {
                if (comps[i] == null)
                    GlobalDebug.Log("null");
                else
                    GlobalDebug.Log(comps[i].GetType().ToString());
            }

        }
    }
}
