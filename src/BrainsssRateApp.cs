/*
 * Asks the player to rate the app, storing the answer per game version under an "rta_" key. Both
 * entry points skip SuperStar players and stop once the player has answered No or Yes for this
 * version. Force then defers to UserQuery with the "rta" prefix alone, while Query passes a
 * threshold that shrinks after Remind Me. Yes awards 250 Brainsss Bucks and opens the store rating
 * page.
 */
using UnityEngine;

public static class BrainsssRateApp
{
    private enum RateStatus
    {
        NONE,
        REMIND,
        NO,
        YES,
    }
    
    public static void Force()
    {
        if (BrainsssUserStats.SuperStar)
        {
            return;
        }
        
        RateStatus l_rateStatus = GetRateStatus();
        if (l_rateStatus == RateStatus.NO || l_rateStatus == RateStatus.YES)
        {
            return;
        }

        if (UserQuery.Query("rta"))
        {
            Show();
        }
    }
    
    public static void Query()
    {
        if (BrainsssUserStats.SuperStar)
        {
            return;
        }
        
        RateStatus l_rateStatus = GetRateStatus();
        if (l_rateStatus == RateStatus.NO || l_rateStatus == RateStatus.YES)
        {
            return;
        }

        bool l_show = false;
        
        if (l_rateStatus == RateStatus.NONE)
        {
            l_show = UserQuery.Query("rta", 5, 24 * 60);  // 5 starts, 24 hours
        }
        else if (l_rateStatus == RateStatus.REMIND)
        {
            l_show = UserQuery.Query("rta", 2, 24 * 60);  // 2 starts, 24 hours
        }
        
        if (l_show)
        {
            Show();
        }
    }
    
    private static void Show()
    {
        // The three buttons map in order to No, Remind Me and Yes; each handler saves its choice.
        BrainsssModalDialog.ShowDialog(string.Empty,
                                       StringDef.GetString("rateThisApp_desc"),
                                       StringDef.GetString("rateThisApp_no"),
                                       StringDef.GetString("rateThisApp_remindMe"),
                                       StringDef.GetString("rateThisApp_yes"),
                                       true,
                                       NoRate,
                                       RemindRate,
                                       YesRate);
    }
    
    private static void Hide()
    {
        BrainsssModalDialog.HideDialog();
    }
    
    private static RateStatus GetRateStatus()
    {
        return (RateStatus)SaveGameData.GetInt("rta_" + BrainsssGlobals.Version(), (int)RateStatus.NONE);
    }
    
    private static void SetRateStatus(RateStatus p_status)
    {
        SaveGameData.SetInt("rta_" + BrainsssGlobals.Version(), (int)p_status);
        // Saved at once so the answer holds even if the app closes right after.
        SaveGameData.ForceSave();
    }
    
    private static void NoRate()
    {
        Hide();
        SetRateStatus(RateStatus.NO);
    }
    
    private static void RemindRate()
    {
        Hide();
        SetRateStatus(RateStatus.REMIND);
    }
    
    private static void YesRate()
    {
        // Saved before the store page opens; neither entry point shows the prompt again for this
        // version, so the 250 is awarded once per version.
        SetRateStatus(RateStatus.YES);
        BrainsssUserStats.TotalBrainsssBucks += 250;
        BrainsssGlobals.OpenURL(BrainsssGlobals.StoreRateURL);
        Hide();
    }
}
