// Stand-in for Chartboost's Chartboost: a shown ad plays for a few frames; a rewarded video then reports its close.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class Chartboost
    {
        const int AD_FRAMES = 2;

        public static event Action<CBLocation> didCloseRewardedVideo;

        public static void showInterstitial(CBLocation location)
        {
            Debug.Log("[Chartboost] showing interstitial at " + location);
            VendorRunner.AfterFrames(AD_FRAMES, () => Debug.Log("[Chartboost] interstitial at " + location + " closed"));
        }

        public static void showRewardedVideo(CBLocation location)
        {
            Debug.Log("[Chartboost] showing rewarded video at " + location);
            VendorRunner.AfterFrames(AD_FRAMES, () =>
            {
                Debug.Log("[Chartboost] rewarded video at " + location + " closed");
                if (didCloseRewardedVideo != null)
                    didCloseRewardedVideo(location);
            });
        }
    }
}
