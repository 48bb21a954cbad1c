/*
 * Panel that fetches a link from the server and opens it on request. Init shows the loading screen
 * and requests the link. OnGettingLink stores the link in the static url and hides the loading
 * screen whether or not a response came back. The visit button opens url and reports the visit to
 * both analytics controllers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiRealFarmingPanel : MonoBehaviour, ITouchReciever
{

    bool m_isInited;
    Action m_onbackButtonClicked;
    [HideInInspector]
    public static string url ;
    public bool IsInited
    {
        get
        {
            return m_isInited;
        }
    }

    public void Init()
    {
        m_isInited = true;
        FVApplication.instance.EnableMiniLoadingScreen(true);
        FVApplication.instance.m_serviceCallManager.GetRealFarmingLink((response) => { OnGettingLink(response); });
    }

    public void OnCloseClick()
    {
        Destroy(gameObject);
    }

    public void OnVisitSiteClick()
    {
        Application.OpenURL(url);
        FVApplication.instance.analyticsController.OnRealFarmingVisited();
        FireBaseAnalyticController.GetInstance().OnRealFarmingVisited();
    }

    void OnGettingLink(object response)
    {
        if (response != null)
        {
            RealFarmingServiceCall.RealFarmingResponse realfarmingRes = response as RealFarmingServiceCall.RealFarmingResponse;
            url = realfarmingRes.realFarmingLink;


        }
        else
            Debug.Log("Not getting any LINK from server .....");
        // Runs after both branches, so a null response also hides the loading screen.
        FVApplication.instance.EnableMiniLoadingScreen(false);
    }

    #region Interface ITouchReciever

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
        // Claims moves only while the panel is active.
        if (gameObject.activeSelf)
        {
            touchData.SetAsUsed();
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    #endregion
}
