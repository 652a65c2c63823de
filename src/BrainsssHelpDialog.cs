/*
 * Shows one help dialog at a time, picked by id from the "helpDialogs" prefab links, and the id
 * "close" closes instead. Only the first dialog shown saves the GUIHitCheck states before all are
 * disabled, so replacing an open dialog keeps that first state; Close restores it and destroys the
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BrainsssHelpDialog
{
    static GameObject s_prefabInstance = null;

    static Dictionary<GUIHitCheck, bool> s_GUIHitCheckState;

    public static void Show(string p_id)
    {
        if (p_id == "close")
        {
            Close();
            return;
        }

        GameObject helpDialogPrefab = (PrefabLinks.Get("helpDialogs", p_id)) as GameObject;
        // An id with no linked prefab returns before any GUI state changes.
        if (helpDialogPrefab == null)
            return;

        //Store state on all GUIHitChecks; disable all. A dialog still open is replaced, and the
        //state saved before it is kept.
        if (s_prefabInstance != null)
        {
            Object.DestroyImmediate(s_prefabInstance);
        }
        else
        {
            s_GUIHitCheckState = GUIHitCheck.StoreState();
        }
        GUIHitCheck.DisableAll();

        s_prefabInstance = Object.Instantiate(helpDialogPrefab) as GameObject;
    }

    public static void Close()
    {
        GUIHitCheck.RestoreState(s_GUIHitCheckState);
        s_GUIHitCheckState = null;

        if (s_prefabInstance == null)
            return;

        Object.DestroyImmediate(s_prefabInstance);
    }
}
