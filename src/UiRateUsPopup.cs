/*
 * Rate-us popup that saves the player's choice as its RateUsState number in PlayerPrefs under
 * "RateUsStatus", then destroys itself. Rating also opens the store page and reports the rating to
 * analytics.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class UiRateUsPopup : UiPopupBase
{
    public enum RateUsState
    {
        NONE,
        LATER,
        RATED,
        NO_THANKS
    }

    string url = "https://play.google.com/store/apps/details?id=com.example.app";

    public void RateUsClicked()
    {
        Application.OpenURL(url);
        PlayerPrefs.SetInt("RateUsStatus",(int)RateUsState.RATED);
        FVApplication.instance.analyticsController.OnRateGame();
        ClosePopup();
    }

    public void NoThanksClicked()
    {
        PlayerPrefs.SetInt("RateUsStatus", (int)RateUsState.NO_THANKS);
        ClosePopup();
    }

    public void LaterClicked()
    {
        PlayerPrefs.SetInt("RateUsStatus", (int)RateUsState.LATER);
        // Random.Range with int bounds excludes the maximum, so the app open count is set to 1 or
        // 2.
        PlayerPrefs.SetInt("AppOpenCount",Random.Range(1,3));
        ClosePopup();
    }

    public void ClosePopup()
    {
        Destroy(gameObject);
    }
}
