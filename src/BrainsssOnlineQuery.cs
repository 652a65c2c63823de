/*
 * Prompts the player, once per game version, to connect online for free content. Force and Query
 * both skip SuperStar players and versions already marked OK, then defer to UserQuery under the
 * "oq" prefix. Query also stays quiet while BrainsssUserStats.LastOnline lies within the last
 * seven days; BrainsssServerQuery.GetIP refreshes that timestamp on a successful reply. Pressing
 * OK hides the dialog and saves OK for this version.
 */
using UnityEngine;

public static class BrainsssOnlineQuery
{
    private enum OnlineQueryStatus
    {
        NONE,
        OK,
    }
    
    static string s_prefix = "oq";
    
    public static void Force()
    {
        if (BrainsssUserStats.SuperStar)
        {
            return;
        }

        if (GetOnlineQueryStatus() == OnlineQueryStatus.OK)
        {
            return;
        }
        
        // Unlike Query, ignores how recently the player was online.
        if (UserQuery.Query(s_prefix))
        {
            Show();
        }
    }
    
    private static void Show()
    {
        BrainsssModalDialog.ShowDialog(string.Empty,
                                       "connect online\nwhile playing Brainsss\nto get free content",
                                       string.Empty,
                                       "OK",
                                       string.Empty,
                                       true,
                                       null,
                                       OKOnlineQuery,
                                       null);
    }
    
    public static void Query()
    {
        if (BrainsssUserStats.SuperStar)
        {
            return;
        }
        
        if (BrainsssUserStats.LastOnline.AddDays(7.0f) > System.DateTime.Now)
        {
            return;
        }

        if (GetOnlineQueryStatus() == OnlineQueryStatus.OK)
        {
            return;
        }
        
        if (UserQuery.Query(s_prefix))
        {
            Show();
        }
    }
    
    private static void Hide()
    {
        BrainsssModalDialog.HideDialog();
    }
    
    private static OnlineQueryStatus GetOnlineQueryStatus()
    {
        // The key joins the prefix and the version, as "oq_" plus the version string, so a new
        // version starts from NONE and can prompt again.
        return (OnlineQueryStatus)SaveGameData.GetInt(s_prefix + "_" + BrainsssGlobals.Version(), (int)OnlineQueryStatus.NONE);
    }
    
    private static void SetOnlineQueryStatus(OnlineQueryStatus p_status)
    {
        SaveGameData.SetInt(s_prefix + "_" + BrainsssGlobals.Version(), (int)p_status);
        // Saved immediately so an OK survives the app closing right after.
        SaveGameData.ForceSave();
    }

    private static void OKOnlineQuery()
    {
        Hide();
        SetOnlineQueryStatus(OnlineQueryStatus.OK);
    }
}
