using UnityEngine;

public static class BrainsssBuyApp
{
	private enum BuyStatus
	{
		NONE,
		REMIND,
		YES
	}
	
	/// <summary>
	/// Shows the dialog when UserQuery allows "bta" with no counts, unlike Query which passes
	/// throttling limits.
	/// </summary>
	public static void Force()
	{
		if (!BrainsssUserStats.SuperStar)
		{
			return;
		}
		
		if (UserQuery.Query("bta"))
		{
			Show();
		}
	}
	
	/// <summary>
	/// Shows the buy app dialog.
	/// </summary>
	private static void Show()
	{
		BrainsssModalDialog.ShowDialog(string.Empty, 
									StringDef.GetString("buyThisApp_desc"), 
									StringDef.GetString("buyThisApp_remindMe"), 
									StringDef.GetString("buyThisApp_no"), 
									StringDef.GetString("buyThisApp_yes"), 
									true, 
									RemindBuy, 
									null, 
									YesBuy);
	}
	
	/// <summary>
	/// Queries if the dialog should be shown.
	/// </summary>
	public static void Query()
	{
		if (!BrainsssUserStats.SuperStar)
		{
			return;
		}
		
		BuyStatus curStatus = GetBuyStatus();
		
		bool show = false;
		
		// First ask uses 5 and 60*24*7 (10080); later asks use 2 and 60*24*2 (2880), shown
		// whenever the status is REMIND or YES.
		if (curStatus == BuyStatus.NONE)
		{
			// Initial ask
			show = UserQuery.Query("bta", 5, 60*24*7);
		}
		else
		{
			//re-ask
			show = UserQuery.Query("bta", 2, 60*24*2);
		}
		
		if (show)
		{
			Show();
		}
	}
	
	/// <summary>
	/// Hides the buy dialog.
	/// </summary>
	private static void Hide()
	{
		BrainsssModalDialog.HideDialog();
	}
	
	/// <summary>
	/// Gets the current buy status.
	/// </summary>
	/// <returns>The buy status.</returns>
	private static BuyStatus GetBuyStatus()
	{
		// The key includes the version, so each new version starts again from NONE.
		return (BuyStatus)SaveGameData.GetInt("bta_"+BrainsssGlobals.Version(), (int)BuyStatus.NONE);
	}
	
	/// <summary>
	/// Sets the buy status.
	/// </summary>
	/// <param name="p_status">The new status.</param>
	private static void SetBuyStatus(BuyStatus p_status)
	{
		SaveGameData.SetInt("bta_"+BrainsssGlobals.Version(), (int)p_status);
		// Saved immediately so the choice survives the app closing while the store opens.
		SaveGameData.ForceSave();
	}
	
	/// <summary>
	/// Callback when they want to be reminded to buy the game later.
	/// </summary>
	private static void RemindBuy()
	{
		Hide();
		
		SetBuyStatus(BuyStatus.REMIND);
	}
	
	/// <summary>
	/// Callback when they want to buy the game.
	/// </summary>
	private static void YesBuy()
	{
		// Status is saved before opening the store so the choice is kept even if the app leaves
		// the foreground.
		SetBuyStatus(BuyStatus.YES);
		
		BrainsssGlobals.OpenURL(BrainsssGlobals.PaidStoreURL);
		
		Hide();
	}
}
