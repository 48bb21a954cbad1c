/*
 * Runs a rewarded-ad panel. It initializes several ad SDKs, enables the watch button once the
 * Unity Ads rewardedVideo placement is ready and the saved cooldown has passed, and rotates showad
 * among ad networks. Completion callbacks from Unity Ads, Chartboost and AdColony all call
 * givereward. givereward grants coins or sapphires according to the givecoins flag set by the
 * preceding showad. State is kept in PlayerPrefs under advcnt, ad_views and noadbin, and Init must
 * supply the player data before any reward arrives.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class rewardedPanelController : MonoBehaviour
{
    public GameObject loading;
    public GameObject loaded;
    public Button watch_ad_button;
    public Text timer_text;
    public float ad_viewed_time;
    public float ad_waittime_remaining;
    private float timeleft;
    /// <summary>
    /// Time in UTC when the cooldown ends. MinValue means no cooldown, so a first run can show an
    /// ad at once.
    /// </summary>
    private DateTime noadstill = DateTime.MinValue;

    private FVPlayerDataAdapter m_playerData;

    private bool givecoins;

    private int advcnt;

    private UiInAppController uiInAppobj;

    private int saph_reward = 2;
    private int gold_reward = 200;
    // Use this for initialization
    void Start()
    {
        adsinit();

        loaded.SetActive(false);
        watch_ad_button.interactable = false;

        if (PlayerPrefs.HasKey("noadbin"))
        {
            long aux = 0;
            // PlayerPrefs has no long type, so the DateTime is saved as its binary value in a
            // string and restored with FromBinary.
            aux = Int64.Parse(PlayerPrefs.GetString("noadbin"));
            noadstill = DateTime.FromBinary(aux);
        }
    }

    public void Init(FVPlayerDataAdapter userdata)
    {
        m_playerData = userdata;
        Debug.Log("called");
    }

    // Update is called once per frame
    void Update()
    {
        // Pressing R ends the cooldown now and saves it. Pressing T resets ad_views to 0, so the
        // next ad pays sapphires.
        if (Input.GetKeyDown("r"))
        {
            noadstill = QServerTime.GetUTC;
            long temp = noadstill.ToBinary();
            PlayerPrefs.SetString("noadbin", temp.ToString());
            PlayerPrefs.Save();
        }

        if (Input.GetKeyDown("t"))
        {
            PlayerPrefs.SetInt("ad_views", 0);
        }


        // Readiness only switches the panel to its loaded state. Nothing here switches it back.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            loaded.SetActive(true);
            loading.SetActive(false);
            if (noadstill <= QServerTime.GetUTC)
            {
                watch_ad_button.interactable = true;
                timer_text.enabled = false;
            }
            // If the cooldown end equals the current time exactly, both checks pass and this one
            // runs last, leaving the button disabled.
            if (noadstill >= QServerTime.GetUTC)
            {
                watch_ad_button.interactable = false;
                timer_text.enabled = true;
            }
        }


    }

    void didCloseRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Debug.Log("chartboost ad completed");
        givereward();
    }

    void HandleShowResult(ShowResult result)
    {
        // Skipped or failed Unity Ads views grant nothing.
        if (result == ShowResult.Finished)
        {
            Debug.Log("unity ad completed");
            givereward();
        }
    }

    void RegisterForAdsCallbacks()
    {
        AdColony.Ads.OnRewardGranted += (string zoneId, bool success, string name, int amount) =>
        {
            Debug.Log("AdColony ad completed");
            givereward();
        };
    }

    public void showad()
    {
        Debug.Log(PlayerPrefs.GetInt("ad_views"));
        if (noadstill <= QServerTime.GetUTC)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback += HandleShowResult;
            

            // advcnt picks the network and then advances, going 0, 1, 2, 3, 4 and back to 0, so
            // the rotation repeats every five presses. A missing key reads as 0, so the first
            // press uses Unity Ads.
            switch (PlayerPrefs.GetInt("advcnt"))
            {
                case 0:
                    Advertisement.Show("rewardedVideo", options);
                    Debug.Log("view unity ads");
                    PlayerPrefs.SetInt("advcnt", PlayerPrefs.GetInt("advcnt") + 1);
                    break;
                case 1:
                    Debug.Log("view applovin ads");
                    AppLovin.ShowRewardedInterstitial();
                    PlayerPrefs.SetInt("advcnt", PlayerPrefs.GetInt("advcnt") + 1);
                    break;
                case 2:
                    Debug.Log("view vungle ads");
                    PlayerPrefs.SetInt("advcnt", PlayerPrefs.GetInt("advcnt") + 1);
                    break;
                case 3:
                    Debug.Log("view chartboost ads");
                    ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.HomeScreen);
                    PlayerPrefs.SetInt("advcnt", PlayerPrefs.GetInt("advcnt") + 1);
                    break;
                case 4:
                    Debug.Log("view adcolony ads");
                    AdColony.AdOptions userOptions = new AdColony.AdOptions()
                    {
                        ShowPrePopup = true,
                        ShowPostPopup = true
                    };
                    AdColony.Ads.RequestInterstitialAd("YOUR_ADCOLONY_ZONE_ID", userOptions);
                    PlayerPrefs.SetInt("advcnt", 0);

                    break;
            }

            // The reward type is decided now and read later when the ad callback fires. Trace:
            // count 0 gives sapphires and sets 1. Counts 1 to 4 give coins and advance to 5. Count
            // 5 gives sapphires and resets to 1. After the first ad, four coin rewards and then
            // one sapphire reward repeat.
            if (PlayerPrefs.GetInt("ad_views") == 0)
            {
                givecoins = false;
                PlayerPrefs.SetInt("ad_views", PlayerPrefs.GetInt("ad_views") + 1);
            }

            else if (PlayerPrefs.GetInt("ad_views") == 5)
            {
                givecoins = false;
                PlayerPrefs.SetInt("ad_views", 1);
            }

            else
            {
                givecoins = true;
                PlayerPrefs.SetInt("ad_views", PlayerPrefs.GetInt("ad_views") + 1);
            }

            // A 10-second cooldown is saved so it also holds across restarts.
            noadstill = QServerTime.GetUTC.AddSeconds(10.0d);
            long temp = noadstill.ToBinary();
            PlayerPrefs.SetString("noadbin", temp.ToString());
            PlayerPrefs.Save();
        }
    }

    public void CloseButton()
    {
        gameObject.SetActive(false);
    }

    public void adsinit()
    {
        string appId = "YOUR_ADCOLONY_APP_ID";
        string zoneId = "YOUR_ADCOLONY_ZONE_ID";
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", true);
        var options = new AdColony.AppOptions()
        {
            AdOrientation = AdColony.AdOrientationType.AdColonyOrientationLandscape
        };
        AdColony.Ads.Configure(appId, null, zoneId);
        AppLovin.getDefaultPlugin();
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();
        AppLovin.PreloadInterstitial(null);
        // Chartboost and AdColony report completion through these events. Unity Ads reports
        // through the ShowOptions callback attached in showad.
        ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        RegisterForAdsCallbacks();
    }


    public void givereward()
    {
        Debug.Log("add viewed");
        if (givecoins)
        {
            // m_playerData comes from Init and stays null until Init is called. Rewards are fixed
            // at 200 coins or 2 sapphires.
            m_playerData.PurchaseCoins(gold_reward, null);
        }
        else
        {
            m_playerData.PurchaseSapphires(saph_reward, null);
        }
    }
}
