// Stand-in for AppLovin's Unity plugin: a shown ad plays for a few frames and finishes (the project sets no AppLovin listener to tell).
using UnityEngine;

public class AppLovin
{
    const int AD_FRAMES = 2;

    static AppLovin s_defaultPlugin;
    static string s_sdkKey;
    static bool s_initialized;

    public static AppLovin getDefaultPlugin()
    {
        if (s_defaultPlugin == null)
            s_defaultPlugin = new AppLovin();
        return s_defaultPlugin;
    }

    public static void SetSdkKey(string sdkKey)
    {
        s_sdkKey = sdkKey;
    }

    public static void InitializeSdk()
    {
        s_initialized = true;
        Debug.Log("[AppLovin] initialized with key " + s_sdkKey);
    }

    /// <summary>
    /// This stub only logs the zone and loads nothing, while AppLovin's plugin fetches an
    /// interstitial ahead of showing it.
    /// </summary>
    public static void PreloadInterstitial(string zoneId)
    {
        Debug.Log("[AppLovin] preloading interstitial " + (zoneId ?? "(default zone)"));
    }

    public static void ShowInterstitial()
    {
        Show("interstitial");
    }

    public static void ShowRewardedInterstitial()
    {
        Show("rewarded interstitial");
    }

    static void Show(string kind)
    {
        if (!s_initialized)
        {
            Debug.Log("[AppLovin] " + kind + " not shown: SDK not initialized");
            return;
        }
        Debug.Log("[AppLovin] showing " + kind);
        VendorRunner.AfterFrames(AD_FRAMES, () => Debug.Log("[AppLovin] " + kind + " finished"));
    }
}
