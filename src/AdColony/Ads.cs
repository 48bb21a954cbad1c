// Stand-in for AdColony's Ads: an interstitial requested for a configured zone plays for a few frames, finishes and grants its reward (kept beside the first commit's AdColony enums in src/, since AppOptions holds an AdOrientationType and Configure takes AppOptions).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdColony
{
    public static class Ads
    {
        const int AD_FRAMES = 2;

        static readonly List<string> s_zoneIds = new List<string>();

        // zoneId, success, reward name, reward amount
        public static event Action<string, bool, string, int> OnRewardGranted;

        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
            s_zoneIds.Clear();
            s_zoneIds.AddRange(zoneIds);
            Debug.Log("[AdColony] configured app " + appId + " with " + zoneIds.Length + " zone(s)");
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            if (!s_zoneIds.Contains(zoneId))
            {
                Debug.Log("[AdColony] zone " + zoneId + " is not configured; no ad");
                return;
            }
            Debug.Log("[AdColony] showing interstitial in zone " + zoneId);
            VendorRunner.AfterFrames(AD_FRAMES, () =>
            {
                Debug.Log("[AdColony] interstitial in zone " + zoneId + " finished");
                if (OnRewardGranted != null)
                    OnRewardGranted(zoneId, true, string.Empty, 0);
            });
        }
    }
}
