/*
 * Shows and hides one game-mode dialog, which is built once from a prefab and kept for reuse.
 * ShowDialog saves the enabled state of every GUIHitCheck and disables them all before enabling
 * the dialog's LinkEnable. HideDialog restores that saved state and disables the dialog again.
 * CloseDialog hides it and destroys the object, so the next ShowDialog loads the prefab anew.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BrainsssChooseGameMode
{
    static LinkEnable s_dialog = null;

    static Dictionary<GUIHitCheck,bool> s_GUIHitCheckState;

    public static void ShowDialog()
    {
        // Shown again while up, it keeps the state saved before and its own buttons live.
        if (s_dialog != null && s_dialog.enabled)
        {
            return;
        }

        //Store state on all GUIHitChecks; disable all
        s_GUIHitCheckState = GUIHitCheck.StoreState();
        GUIHitCheck.DisableAll();

        if (s_dialog == null)
        {
            GameObject source = PrefabLoader.InstanceGameObject("Prefabs/GUI/ChooseGameModeGUI");

            if (source == null)
            {
                return;
            }

            s_dialog = source.GetComponent<LinkEnable>();
        }
         
        s_dialog.enabled = true;
    }

    public static void HideDialog()
    {
        GUIHitCheck.RestoreState(s_GUIHitCheckState);
        s_GUIHitCheckState = null;

        if (s_dialog == null)
        {
            return;
        }
        s_dialog.enabled = false;
    }

    public static void CloseDialog()
    {
        if (s_dialog == null)
        {
            return;
        }
        HideDialog();
        GameObject.DestroyImmediate(s_dialog.gameObject);
        s_dialog = null;
    }
}
