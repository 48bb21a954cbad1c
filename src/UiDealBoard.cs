/*
 * Shows deals from other players as pages of three posts, stepped through with a scrollbar. Show
 * resets the scroll position and calls Refresh. Refresh clears the pages and asks the service call
 * manager for deals for the stored user ID. OnDealsLoaded builds the pages from the returned
 * FVMarketBox array. Update then counts down and calls Refresh again when the countdown runs out.
 * Clicking a post passes its seller's userID to the guest-map callback. The back button clears the
 * pages before it calls its own callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;



public class UiDealBoard : MonoBehaviour, ITouchReciever
{
    public GameObject dealPanel;
    public Transform panelParent;
    public Scrollbar scrollRect;
    public Text timerText;
    public Text pagesText;
    public GameObject noItemTxt;
    public List<UiDealPanel> dealPanelsList;

    [SerializeField]
    private int panelCount;
    [SerializeField]
    private float scrollValue;

    private bool m_isInited;
    private bool m_loadingDeals;
    private Action m_onbackButtonClicked;
    private object m_temp_LoadedDeals;
    private Action<string> m_loadGuestUserMapCallback;
    private float remainingTime;
    private int currentPanel;

    public bool IsInited
    {
        get { return m_isInited; }
    }


    private void Start()
    {
        // Registers for touches in menu mode; only moved touches are acted on, below.
        FVApplication.instance.touchEventSender.Register(this, (int)FVTouchSender.Mode.E_MENU);
    }

    public void Init(Action onBackButtonClicked, Action<string> loadGuestUserMapCallback)
    {
        m_onbackButtonClicked = onBackButtonClicked;
        m_loadGuestUserMapCallback = loadGuestUserMapCallback;
        m_isInited = true;
    }

    public void ReInit(Action onBackButtonClicked, Action<string> loadGuestUserMapCallback)
    {
        m_onbackButtonClicked = onBackButtonClicked;
        m_loadGuestUserMapCallback = loadGuestUserMapCallback;
    }

    public void Show()
    {
        scrollRect.value = 0;
        Refresh();
    }
    
    private void Refresh()
    {
        int temp = 0;
        // While this flag is set, Update neither counts down nor refreshes. It is cleared only
        // when a valid FVMarketBox[] arrives.
        m_loadingDeals = true;
        m_temp_LoadedDeals = null;
        FVUtilities.DeleteAllChildren(panelParent);
        dealPanelsList.Clear();
        FVApplication.instance.m_serviceCallManager.DealsGetList(PlayerPrefs.GetString("USER_ID"), FVConstants.DEALS_REFRESH_TIME, ref temp, OnDealsLoaded);
        // The service reports the wait through `temp`. Two extra seconds are added, and the total
        // is counted down in seconds by Update.
        remainingTime = (temp + 2);
    }

    public void OnDealsLoaded(object response)
    {
        QDebug.Assert(response != null, string.Empty);
        m_temp_LoadedDeals = response;

		if (m_temp_LoadedDeals != null && m_temp_LoadedDeals is FVMarketBox[])
		{
            ShowDealsOnBoard(response as FVMarketBox[]);
            Debug.Log("OBJECT RECIVED ...........");
            m_loadingDeals = false;
		}
		else
		{
            QDebug.Assert(false, string.Empty);
		}
    }

    private void Update()
    {
        if (m_loadingDeals)
            return;

        if (m_temp_LoadedDeals != null)
        {
            remainingTime -= Time.deltaTime;
            if(remainingTime <= 0)
            {
                Refresh();
            }
            timerText.text = FVUtilities.GetFullTimeString((int)remainingTime);
        }
    }
    

    void ShowDealsOnBoard(FVMarketBox[] dealsList)
    {
        // Ceiling division into pages of three: 7 deals give 2 + 1 = 3 pages, and 6 deals give 2.
        panelCount = dealsList.Length / 3 + (dealsList.Length % 3 != 0 ? 1 : 0);
        int m = 0, n = -1;
        // Scrollbar step per page on its 0–1 range: with 3 pages the step is 0.5, giving pages at
        // 0, 0.5 and 1.
        scrollValue = 1f / (panelCount - 1);

        if (panelCount > 0)
        {
            noItemTxt.SetActive(false);
        }
        else
        {
            noItemTxt.SetActive(true);
        }

        for (int i = 0; i < panelCount; i++)
        {
            var dealObj = Instantiate(dealPanel);
            dealObj.transform.SetParent(panelParent, false);
            this.dealPanelsList.Add(dealObj.GetComponent<UiDealPanel>());
        }

        for (int i = 0; i < dealsList.Length; i++)
        {
            // m is the page and n the slot. n starts at -1, so deal 0 lands in page 0 slot 0, and
            // deal 3 moves to page 1 slot 0. Each page prefab needs at least three dealPosts.
            if (i != 0 && i % 3 == 0)
            {
                m++;
                n = 0;
            }
            else
            {
                n++;
            }
            this.dealPanelsList[m].dealPosts[n].Init(dealsList[i], OnDealsItemClicked);
        }
        // Page numbers shown to the player start at 1: three pages show "1 / 3", and no deals show
        // "0 / 0".
        if (panelCount < 1)
        {
            currentPanel = 0;
        }
        else
        {
            currentPanel = 1;
            scrollRect.value = 0;
        }
        pagesText.text = currentPanel.ToString() + " / " + panelCount;
    }

    void OnDealsItemClicked(UiDealPostButton deal)
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        m_loadGuestUserMapCallback(deal.dealBoxDetails.userID);
    }

    public void OnNextButtonClicked()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        // Advances only while pages remain and the scrollbar is not already at its end.
        if (currentPanel < panelCount)
        {
            if (scrollRect.value != 1)
            {
                currentPanel++;
                scrollRect.value += scrollValue;
            }
            else
            {
                scrollRect.value = 1;
            }
            pagesText.text = currentPanel.ToString() + " / " + panelCount;
        }
    }
    public void OnPreviousButtonClicked()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (currentPanel > 1)
        {
            if (scrollRect.value != 0)
            {
                currentPanel--;
                scrollRect.value -= scrollValue;
            }
            else
            {
                scrollRect.value = 00;
            }
            pagesText.text = currentPanel.ToString() + " / " + panelCount;
        }
    }
    public void OnBackButtonClicked()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        FVUtilities.DeleteAllChildren(panelParent);
        dealPanelsList.Clear();
        if (m_onbackButtonClicked != null)
            m_onbackButtonClicked();        
    }
    #region TouchDelegates
    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }

        // Marks moved touches as used while the board is active; pressed and released touches are
        // ignored after the validity check.
        if (this.gameObject.activeSelf == true)
        {
            touchData.SetAsUsed();
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }
    }
    #endregion
}
