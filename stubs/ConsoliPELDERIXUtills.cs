// Stand-in for the ads and analytics service: each call prints one line and shows nothing; a
// removed-ads purchase is remembered in the "RemoveAds" pref.
using UnityEngine;

public static class ConsoliPELDERIXUtills
{
    public static void logScreen(string name) { Debug.Log("Analytics " + name); }

    public static void showAd(int n) { Debug.Log("Ad " + n); }

    public static void showBanner() { Debug.Log("Ad banner"); }

    public static void showExitAd() { Debug.Log("Ad exit"); }

    public static void removeAds()
    {
        PlayerPrefs.SetInt("RemoveAds", 1);
        PlayerPrefs.Save();
    }
}
