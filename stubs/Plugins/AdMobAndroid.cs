// Stand-in for the AdMob Android banner plugin (AdMobAndroid, AdMobAndroidAd, AdMobAdPlacement).
// Shows nothing: keeps and logs which banner is up.
using UnityEngine;

public enum AdMobAndroidAd
{
	SMART_BANNER
}

// Values 0 to 6, in the order BrainsssAdManager.AdPlacement maps them.
public enum AdMobAdPlacement
{
	TOP_LEFT,
	TOP_CENTER,
	TOP_RIGHT,
	CENTER,
	BOTTOM_LEFT,
	BOTTOM_CENTER,
	BOTTOM_RIGHT
}

public static class AdMobAndroid
{
	public static string s_publisherId;

	// The banner that is up, e.g. "SMART_BANNER BOTTOM_CENTER"; null when none.
	public static string s_banner;

	public static void init(string p_publisherId)
	{
		s_publisherId = p_publisherId;
		Debug.Log("[AdMob] init " + p_publisherId);
	}

	public static void createBanner(AdMobAndroidAd p_ad, AdMobAdPlacement p_placement)
	{
		s_banner = p_ad + " " + p_placement;
		Debug.Log("[AdMob] banner up: " + s_banner);
	}

	public static void destroyBanner()
	{
		Debug.Log("[AdMob] banner down: " + s_banner);
		s_banner = null;
	}
}
