/*
 * Wraps the AdMob Android plugin in a static facade with one-time setup. Initialize calls the
 * plugin's init once and sets s_initialized. The banner calls check IsInitialized first, and
 * before Initialize they log a "[Ad]" warning and do nothing. Placements are translated from the
 * game's own enum to the plugin's constants.
 */
using UnityEngine;

public static class BrainsssAdManager
{
    #region Members
    [SerializeField]
    public enum AdPlacement
    {
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        Centered = 3,
        BottomLeft = 4,
        BottomCenter = 5,
        BottomRight = 6
    }
    #endregion Members

    #region Initialization
    /// <summary>
    /// Set only by Initialize and never cleared, so after the first call every later banner call
    /// proceeds.
    /// </summary>
    private static bool s_initialized = false;
    #endregion Initialization

    #region Public
    public static bool IsInitialized()
    {
        if (!s_initialized)
        {
            Warning("Not Initialized!");
            return false;
        }

        return true;
    }
    #endregion Public

    #region Log
    public static void Warning(string p_info)
    {
        GlobalDebug.LogWarning("[Ad] " + p_info);
    }
    #endregion Log

    #region Helpers
    static private AdMobAdPlacement TranslateAdPlacement(AdPlacement p_placement)
    {
        switch (p_placement)
        {
            case AdPlacement.TopLeft: return AdMobAdPlacement.TOP_LEFT;
            case AdPlacement.TopCenter: return AdMobAdPlacement.TOP_CENTER;
            case AdPlacement.TopRight: return AdMobAdPlacement.TOP_RIGHT;
            case AdPlacement.Centered: return AdMobAdPlacement.CENTER;
            case AdPlacement.BottomLeft: return AdMobAdPlacement.BOTTOM_LEFT;
            case AdPlacement.BottomCenter: return AdMobAdPlacement.BOTTOM_CENTER;
            case AdPlacement.BottomRight: return AdMobAdPlacement.BOTTOM_RIGHT;
        }

        // A value outside the enum, such as one cast from the integer 9, falls back to bottom
        // center.
        return AdMobAdPlacement.BOTTOM_CENTER;
    }
    #endregion Helpers

    #region AdMob
    public static void Initialize()
    {
        // Repeat calls return early, so the plugin's init runs once.
        if (s_initialized)
            return;

        AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");
        s_initialized = true;
    }

    public static void CreateSmartBanner(AdPlacement p_placement)
    {
        if (!IsInitialized())
            return;

        AdMobAndroid.createBanner(AdMobAndroidAd.SMART_BANNER, TranslateAdPlacement(p_placement));
    }

    public static void DestroyBanner()
    {
        if (!IsInitialized())
            return;

        AdMobAndroid.destroyBanner();
    }
    #endregion AdMob
}
