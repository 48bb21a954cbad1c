/*
 * Builds the level-up popup. Init stores the level, player data and unit catalog, plays the
 * level-up sound, fills the UI and reports the level to both analytics controllers. PopulateUI
 * makes one card per unlocked placable unit, per unlocked product and per reward product, then
 * scrolls or hides the two scroll views based on card count. Start registers the popup for touch
 * input and spins the glow; ClickOK unregisters, hands control back to the UI manager and destroys
 * the popup.
 */
using Model;
using UnityEngine;
using System;
using UnityEngine.UI;

public class UiLevelUpPopup : UiPopupBase, ITouchReciever
{
    public Text levelTxt;
    public Action OnClickOk;

    public GameObject unlockedItem;
    public GameObject rewardItem;

    public ScrollRect unlockedItemScrollView;
    public ScrollRect rewardItemScrollView;

    public Transform unlockedItemParent;
    public Transform rewardItemParent;

    public GameObject glowImg;

    private FVUiManager uimanager;

    private int level;
    private FVPlayerDataAdapter playerdata;

    private FVPlacableUnitDataList PlacableUnitDetails;

    /// <summary>
    /// The UI manager is cached last, after PopulateUI, so ClickOK works only after Init has run.
    /// </summary>
    public void Init(int _level, FVPlayerDataAdapter _playerdata,FVPlacableUnitDataList _PlacableUnitDetails)
    {
        level = _level;
        playerdata = _playerdata;
        PlacableUnitDetails = _PlacableUnitDetails;
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_LEVEL_UP);
        PopulateUI();
        FVApplication.instance.analyticsController.OnLevelUp(_level.ToString());
        FireBaseAnalyticController.GetInstance().OnLevelUp(_level.ToString());

        uimanager = FVApplication.instance.m_session.Uimanager;
    }

    void Start()
    {
        FVApplication.instance.touchEventSender.Register(this, TouchEventSender.ePriority.PopUp);

        // setRepeat(-1) repeats the half-turn rotation with no end while the popup exists.
        LeanTween.rotateZ(glowImg, 180f, 3.5f).setRepeat(-1);
    }

    public void PopulateUI()
    {
        levelTxt.text = level.ToString();

        // A null unit list is treated as empty, so no unit cards are made.
        foreach (ePlacableUnitType PlacableUnitType in playerdata.GetCurrentLevel.unlockedPlacableUnitList ?? new ePlacableUnitType[0])
        {
            GameObject item = Instantiate(unlockedItem);
            item.transform.SetParent(unlockedItemParent,false);

            FVPlacableUnitData data = PlacableUnitDetails.GetPlacableUnitData(PlacableUnitType);
            if (data != null)
            {
                // Card children are read by index: child 0 holds the icon and child 2 the name. A
                // unit with no data still gets a card, showing the prefab's defaults.
                item.transform.GetChild(0).GetComponent<Image>().sprite = data.Icon;
                item.transform.GetChild(2).GetComponent<Text>().text = data.Name;
            }
            
        }

        foreach (eProductType item in playerdata.GetCurrentLevel.unlockedProductList)
        {
            eProductType itemType = item;
            // FEED_1, FEED_2 and FEED_3 are skipped here, so those unlocks get no card.
            if (IsAliasItemForFeed(item))
                continue;
            
            GameObject itemObj = Instantiate(unlockedItem);
            itemObj.transform.SetParent(unlockedItemParent,false);

            FVProductData data = FVApplication.instance.m_session.GetProduct(itemType);
            if (data != null)
            {
                itemObj.transform.GetChild(0).GetComponent<Image>().sprite = data.Icon;
                itemObj.transform.GetChild(2).GetComponent<Text>().text = data.Name;
            }
        }

        foreach(int item in playerdata.GetCurrentLevel.rewardProductsSorted.Keys)
        {
            // Reward keys are ints cast to product types. FEED aliases are displayed as FEED, so
            // each alias key still gets its own card, with the FEED icon and name.
            eProductType itemType = (eProductType)item;
            int quantity = playerdata.GetCurrentLevel.rewardProductsSorted[item];
            if (IsAliasItemForFeed(itemType))
                itemType = eProductType.FEED;

            GameObject itemObj = Instantiate(rewardItem);
            itemObj.transform.SetParent(rewardItemParent, false);
        

            FVProductData data = FVApplication.instance.m_session.GetProduct(itemType);
            if (data != null)
            {
                itemObj.transform.GetChild(0).GetComponent<Image>().sprite = data.Icon;
                // Reward cards put the quantity in child 1's first child and hide child 3.
                itemObj.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = quantity.ToString();
                itemObj.transform.GetChild(2).GetComponent<Text>().text = data.Name;
                itemObj.transform.GetChild(3).gameObject.SetActive(false);
            }
        }

        // With more than three unlocked cards or more than four reward cards, the view is scrolled
        // back to its left edge. Cards count here even when their data was missing.
        if (unlockedItemParent.childCount > 3)
        {
            unlockedItemScrollView.horizontalNormalizedPosition = 0;
        }

        if (rewardItemParent.childCount > 4)
        {
            rewardItemScrollView.horizontalNormalizedPosition = 0;
        }

        // An empty list hides its whole scroll view.
        if (unlockedItemParent.childCount < 1)
        {
            unlockedItemScrollView.gameObject.SetActive(false);
        }
        if (rewardItemParent.childCount < 1)
        {
            rewardItemScrollView.gameObject.SetActive(false);
        }
    }

    bool IsAliasItemForFeed(eProductType item)
    {
        if (item == eProductType.FEED_1 || item == eProductType.FEED_2 || item == eProductType.FEED_3)
            return true;

        return false;
    }

    public void ClickOK()
    {
        FVApplication.instance.touchEventSender.UnRegister(this);
        uimanager.AfterLevelUp();
        Destroy(gameObject);
    }

    #region Interface ITouchReciever

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
        // Each valid move is marked used; press and release leave the touch data as it is.
        touchData.SetAsUsed();

    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    #endregion
}
