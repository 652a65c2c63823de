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

        OnlineQueryStatus v_onlineQueryStatus = GetOnlineQueryStatus();
        if (v_onlineQueryStatus == OnlineQueryStatus.OK)
        {
            return;
        }
        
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

        OnlineQueryStatus v_onlineQueryStatus = GetOnlineQueryStatus();
        if (v_onlineQueryStatus == OnlineQueryStatus.OK)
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
        return (OnlineQueryStatus)SaveGameData.GetInt(s_prefix + "_" + BrainsssGlobals.Version(), (int)OnlineQueryStatus.NONE);
    }
    
    private static void SetRateStatus(OnlineQueryStatus p_status)
    {
        SaveGameData.SetInt(s_prefix + "_" + BrainsssGlobals.Version(), (int)p_status);
        SaveGameData.ForceSave();
    }

    private static void OKOnlineQuery()
    {
        Hide();
        SetRateStatus(OnlineQueryStatus.OK);
    }
}
