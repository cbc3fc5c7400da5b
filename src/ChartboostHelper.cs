using UnityEngine;

/// <summary>
/// Interstitial ads through Chartboost (Android plug-in). IsShowingAd is true from ShowInterstitial
/// until the ad is dismissed, closed or fails to load.
/// </summary>
public static class ChartboostHelper
{
    // The app's Chartboost credentials, set for the published app.
    private const string AppId = "YOUR_CHARTBOOST_APP_ID";
    private const string AppSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";
    private const string Location = "Default";

    private static bool initialized;
    private static bool isShowingAd;

    public static bool IsShowingAd { get { return isShowingAd; } }

    // Starts the Chartboost session; done once.
    public static void Init()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        ChartboostAndroidManager.didDismissInterstitialEvent += OnAdGone;
        ChartboostAndroidManager.didCloseInterstitialEvent += OnAdGone;
        ChartboostAndroidManager.didFailToLoadInterstitialEvent += OnAdGone;
        ChartboostAndroid.init(AppId, AppSignature, true);
    }

    // Fetches an interstitial ahead of showing it.
    public static void CacheInterstitial()
    {
        Init();
        ChartboostAndroid.cacheInterstitial(Location);
    }

    public static void ShowInterstitial()
    {
        Init();
        isShowingAd = true;
        ChartboostAndroid.showInterstitial(Location);
    }

    private static void OnAdGone(string location)
    {
        isShowingAd = false;
    }
}
