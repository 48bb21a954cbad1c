using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows Unity Ads: a rewarded video, which reports whether it was watched to the end, and an
/// interstitial.
/// </summary>
public class unityadcontroller : MonoBehaviour
{
    const string GAME_ID = "YOUR_UNITY_ADS_GAME_ID";
    const string REWARDED_PLACEMENT = "rewardedVideo";
    const string INTERSTITIAL_PLACEMENT = "video";

    void Start()
    {
        Advertisement.Initialize(GAME_ID, true);
    }

    /// <summary>
    /// onCompleted gets true only when the video was watched to the end; an ad that is not ready
    /// answers false at once.
    /// </summary>
    public void ShowRewardedAd(Action<bool> onCompleted)
    {
        if (!Advertisement.IsReady(REWARDED_PLACEMENT))
        {
            onCompleted(false);
            return;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback += (ShowResult result) => { onCompleted(result == ShowResult.Finished); };
        Advertisement.Show(REWARDED_PLACEMENT, options);
    }

    public void ShowInterstitialAd()
    {
        if (Advertisement.IsReady(INTERSTITIAL_PLACEMENT))
        {
            Advertisement.Show(INTERSTITIAL_PLACEMENT, new ShowOptions());
        }
    }
}
