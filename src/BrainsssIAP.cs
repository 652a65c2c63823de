/*
 * Runs in-app purchases and the overlay shown while one is pending. BuyIAP marks a purchase as in
 * progress, opens the overlay (saving and disabling all GUI hit checks), then starts a store
 * purchase. The store callback credits the product on success, shows a result message and clears
 * the in-progress flag. Closing the overlay restores the saved hit-check states and refreshes the
 * phase or upgrades menu when the game is in one. Phase packs are granted directly, without the
 * store.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BrainsssIAP
{
    private static bool s_buyingProduct;

    public static bool BuyingProduct { get { return s_buyingProduct; } }

    public static void Initialize()
    {
        AppStore.Open();
    }

    public static void BuyIAP(string p_parameters)
    {
        s_buyingProduct = true;
        ToggleProcessingPurchase();
        // In the callback, a paid product found in ProductIdentifiers replaces the store message
        // with its matching success string. Either way the message is shown and the menu item
        // re-enabled, and only here is s_buyingProduct cleared.
        AppStore.Purchase(p_parameters, (p_paid, p_message) =>
        {
            int l_index = System.Array.IndexOf(BrainsssGlobals.ProductIdentifiers, p_parameters);
            if (p_paid)
            {
                PurchaseSuccess(p_parameters);
                if (l_index >= 0)
                    p_message = BrainsssGlobals.ProductSuccessStrings[l_index];
            }
            s_processingPurchaseResultText.text = p_message;
            s_processingPurchaseMenuItem.enabled = true;
            s_buyingProduct = false;
        });
    }

    public static void UpdateProducts()
    {
        AppStore.RequestProducts(BrainsssGlobals.ProductIdentifiers);
    }

    /// <summary>
    /// Matches the identifier against the prefix plus a fixed suffix; for example the 7000 pack
    /// adds 7000 to TotalBrainsssBucks and bumps its counter. Unmatched identifiers credit nothing
    /// but are still logged.
    /// </summary>
    private static void PurchaseSuccess(string p_transaction)
    {
      string a = BrainsssGlobals.ProductPrefix;
      string b = a + ".plus1000BB";
      string g = a + ".plus7000BB";
      string h = a + ".plus30000BB";
      string r = a + ".unlockAll";
      if (p_transaction == b) {
        BrainsssUserStats.TotalBrainsssBucks = BrainsssUserStats.TotalBrainsssBucks + 1000;
        BrainsssUserStats.Total1000BoughtBrainsssBucks++;
      } else if (p_transaction == g) {
        BrainsssUserStats.TotalBrainsssBucks = BrainsssUserStats.TotalBrainsssBucks + 7000;
        BrainsssUserStats.Total7000BoughtBrainsssBucks++;
      } else if (p_transaction == h) {
        BrainsssUserStats.TotalBrainsssBucks = BrainsssUserStats.TotalBrainsssBucks + 30000;
        BrainsssUserStats.Total30000BoughtBrainsssBucks++;
      } else if (p_transaction == r) {
        BrainsssUserStats.FullGameBought = true;
      }

      GlobalDebug.Log("PurchaseCompleted " + p_transaction);
    }

    private static LinkEnable s_processingPurchaseGroup;
    private static BrainsssMenu s_processingPurchaseMenuItem;
    private static GUIText s_processingPurchaseThinkingText;
    private static GUIText s_processingPurchaseResultText;
    /// <summary>
    /// Holds each hit check's enabled state from when the overlay opened, so closing it can restore
    /// them.
    /// </summary>
    private static Dictionary<GUIHitCheck, bool> s_processingPurchaseState;

    public static void ToggleProcessingPurchase() {
      // On the first call the group is still null, so state is saved and input disabled before the
      // prefab is loaded.
      if (s_processingPurchaseGroup != null && s_processingPurchaseGroup.enabled) {
        GUIHitCheck.RestoreState(s_processingPurchaseState);
        if (BrainsssGlobals.GameState == BrainsssGameState.PHASE_MENU) {
          BrainsssApplication.TriggerMenuOption(BrainsssMenuItem.PHASE_MENU, string.Empty, string.Empty);
        }

        if (BrainsssGlobals.GameState == BrainsssGameState.LEVEL_UPGRAGES
         || BrainsssGlobals.GameState == BrainsssGameState.GAME_LEVEL_UPGRAGES) {
          BrainsssApplication.RefreshLevelUpgragesMenu();
        }
      } else {
        s_processingPurchaseState = GUIHitCheck.StoreState();
        GUIHitCheck.DisableAll();
      }

      // The first call builds the overlay from the prefab and finds its parts by registered name;
      // later calls only flip the group's enabled flag.
      if (s_processingPurchaseGroup == null) {
        PrefabLoader.InstanceGameObject("Prefabs/GUI/ProcessingPurchaseGUI");
        s_processingPurchaseGroup = ObjectRegister.GetComponent<LinkEnable>("ProcessingPurchase.BaseGroup");
        s_processingPurchaseMenuItem = ObjectRegister.GetComponent<BrainsssMenu>("ProcessingPurchase.ToggleMenuItem");
        s_processingPurchaseThinkingText = ObjectRegister.GetComponent<GUIText>("ProcessingPurchase.ThinkingGUIText");
        s_processingPurchaseResultText = ObjectRegister.GetComponent<GUIText>("ProcessingPurchase.ResultGUIText");
      } else {
        s_processingPurchaseGroup.enabled = !s_processingPurchaseGroup.enabled;
      }

      // Every toggle clears the result and disables the menu item until the purchase callback sets
      // them.
      s_processingPurchaseResultText.text = string.Empty;
      s_processingPurchaseMenuItem.enabled = false;
    }
    
    
    
    public static void BuyPhasePack(int p_id)
    {
      BrainsssUserStats.SetPhasePackBought(p_id, true);
    }

    public static void BuyPhasePackQuery(string p_id)
    {
      int packId;
      // Identifiers that do not parse as integers are ignored.
      if (int.TryParse(p_id, out packId)) {
        BuyPhasePackQuery(packId);
      }
    }

    public static void BuyPhasePackQuery(int p_id)
    {
      BuyPhasePack(p_id);
    }
  }
