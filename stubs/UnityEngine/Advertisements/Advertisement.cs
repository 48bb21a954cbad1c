// Stand-in for Unity Ads' Advertisement: after Initialize a placement is ready; a shown ad plays for a few frames and reports Finished.
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        // Frames an ad "plays" before it reports its result.
        const int AD_FRAMES = 2;

        static bool s_initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            s_initialized = true;
            Debug.Log("[UnityAds] initialized game " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady(string placementId)
        {
            return s_initialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = s_initialized ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("[UnityAds] showing " + placementId);
            VendorRunner.AfterFrames(AD_FRAMES, () =>
            {
                Debug.Log("[UnityAds] " + placementId + " " + result);
                if (showOptions != null && showOptions.resultCallback != null)
                    showOptions.resultCallback(result);
            });
        }
    }
}
