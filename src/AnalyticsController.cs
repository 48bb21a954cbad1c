/*
 * Sends named custom events to Unity Analytics for game actions such as start, login, name edits,
 * rating, purchases, planting, level-ups, shipping, bundle downloads and tutorial steps. Each
 * method builds a fresh parameter dictionary, which is empty for plain events, and makes one
 * Analytics.CustomEvent call. The class holds no fields, so the methods share no state and can be
 * called in any order. Values such as amounts, counts and levels arrive as strings and are sent as
 * strings.
 */
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsController
{
    public void OnGameStarted()
    {
        Analytics.CustomEvent("Game Opened", new Dictionary<string, object>());
    }
    #region Login
    public void OnLogin(string loginType)
    {
        string name = "Login";
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("LoginType", loginType);

        Analytics.CustomEvent(name, dictionary);
    }
    #endregion
    public void OnEditName(string name)
    {
        string customEventName = "Name Edited";
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("Name", name);

        Analytics.CustomEvent(customEventName, dictionary);
    }
    public void OnRateGame()
    {

        Analytics.CustomEvent("Game Rated", new Dictionary<string, object>());
    }

    public void OnCoinNGemPurchase(string type, string amount)
    {
        // Both values stay strings, so a purchase of 100 coins is recorded as the text "100" under
        // "Amount".
        Analytics.CustomEvent("Purchased Currency", new Dictionary<string, object>
            {{"Type",type },
             {"Amount",amount }
            });
    }

    public void OnCropPlanting(string type, string count)
    {
        Analytics.CustomEvent("Planted Crops", new Dictionary<string, object>
            {{"CropType",type },
             {"Count",count }
            });
    }

    public void OnLevelUp(string level)
    {

        string name = "Level";
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("Level", level);

        Analytics.CustomEvent(name, dictionary);
    }

    public void OnOrderShipped(string type)
    {
        string name = "Shipped Orders";
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("OrderType", type);

        Analytics.CustomEvent(name, dictionary);
    }

   public void OnRealFarmingVisited()
    {
        Analytics.CustomEvent("Real farming visits", new Dictionary<string, object>());
    }


    public void OnAssetBundleDownloadStarted()
    {
        Analytics.CustomEvent("Asset Bundle download started", new Dictionary<string, object>());
    }

    public void OnAssetBundleDownloadCompleted()
    {
        Analytics.CustomEvent("Asset Bundle download completed", new Dictionary<string, object>());
    }



    public void BundleDownloadStarted(string bundleName)
    {
        // The bundle name goes into the event name with no space after "Bundle": "Farm" gives
        // "BundleFarm download started". Each bundle therefore shows up as its own event name
        // rather than as a parameter.
        Analytics.CustomEvent("Bundle"+ bundleName +" download started", new Dictionary<string, object>());
    }

    public void BundleDownloadCompleted(string bundleName)
    {
        Analytics.CustomEvent("Bundle" + bundleName + " download completed", new Dictionary<string, object>());
    }

    public void OnTutorialStepStarted(string stepName)
    {
        // The step name is appended directly, so "Intro" gives the event "Tutorial startedIntro".
        // Each step becomes a separate event with no parameters.
        Analytics.CustomEvent("Tutorial started" + stepName, new Dictionary<string, object>());
    }

    public void OnTutorialStepCompleted(string stepName)
    {
        Analytics.CustomEvent("Tutorial completed" + stepName, new Dictionary<string, object>());
    }
}
