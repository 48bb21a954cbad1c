/*
 * Drives the feed mill screen: Init or ReInit stores the data sources and close callback, then
 * Show picks the mill, reads its production list, builds one entry per unlocked feed and selects
 * index 0. Selecting a feed rebuilds the ingredient rows and the queue counter. OnProduceClicked
 * checks the queue, waiting products and ingredients before asking the session to queue the feed,
 * and refreshes both panels when the session answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Delegates;

/// <summary>
/// Screen of the feed mill: lists the feeds the mill makes that the player has unlocked, with the
/// ingredients of the chosen feed and the mill's queue, and adds the chosen feed to the mill's
/// production queue.
/// </summary>
public class UiFeedUI : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Filled by ReInit and read by Show, so Init or ReInit has to run before the first Show.
    /// </summary>
    private GetProductData m_getProductDataDelegate;
    private FVPlacableUnitDataList m_placableUnitList;
    private FVPlacedUnitAndMapAdapter m_placedUnitAndMapAdapter;
    private Action m_OnCloseCallback;

    /// <summary>
    /// Set only by Init; ReInit swaps the dependencies without changing it.
    /// </summary>
    private bool m_isInited = false;

    /// <summary>
    /// Can stay null when the player has no feed mill; RefreshQueue and OnProduceClicked check for
    /// that instead of failing.
    /// </summary>
    private FVUnitOnMap m_feedMill;
    private List<FVPlacableUnitData.ProductProductionProperties> m_feeds;
    /// <summary>
    /// Indexes m_feeds, the mill's full ProductionList with locked entries included, not the
    /// position among the visible entries.
    /// </summary>
    private int m_selectedFeedIndex = 0;

    [SerializeField]
    private Transform m_feedsParent;
    [SerializeField]
    private GameObject m_feedItem;
    [SerializeField]
    private ToggleGroup m_feedsToggleGroup;

    [SerializeField]
    private Transform m_ingredientsParent;
    [SerializeField]
    private GameObject m_ingredientItem;

    [SerializeField]
    private Text m_queueCountTxt;
    [SerializeField]
    private Button m_produceButton;
    #endregion

    public bool IsInited
    {
        get
        {
            return m_isInited;
        }
    }

    public void Init(GetProductData getProductDataDelegate, FVPlacableUnitDataList placableUnitList, FVPlacedUnitAndMapAdapter placedUnitAndMapAdapter, Action onBackButtonClicked)
    {
        ReInit(getProductDataDelegate, placableUnitList, placedUnitAndMapAdapter, onBackButtonClicked);
        m_isInited = true;
    }

    public void ReInit(GetProductData getProductDataDelegate, FVPlacableUnitDataList placableUnitList, FVPlacedUnitAndMapAdapter placedUnitAndMapAdapter, Action onBackButtonClicked)
    {
        m_getProductDataDelegate = getProductDataDelegate;
        m_placableUnitList = placableUnitList;
        m_placedUnitAndMapAdapter = placedUnitAndMapAdapter;
        m_OnCloseCallback = onBackButtonClicked;
    }

    /// <summary>
    /// Opens for the feed mill that was tapped, or the player's first feed mill when the tap is no
    /// longer selected. The first feed is chosen.
    /// </summary>
    public void Show()
    {
        m_feedMill = m_placedUnitAndMapAdapter.selectedUnitOnMap;
        // GetType here is the unit's own method, compared against the FEED_MILL unit type.
        if (m_feedMill == null || m_feedMill.GetType() != ePlacableUnitType.FEED_MILL)
        {
            m_feedMill = FVApplication.instance.m_session.userSession.PlacedUnitManager.FindUnit(ePlacableUnitClassificationInStore.BUILDING, ePlacableUnitType.FEED_MILL);
        }

        m_feeds = m_placableUnitList.GetPlacableUnitData(ePlacableUnitType.FEED_MILL).ProductionList;
        // Reset before PopulateFeeds, because PopulateFeeds passes the current selection to every
        // entry it creates.
        m_selectedFeedIndex = 0;

        PopulateFeeds();
        OnFeedClicked(m_selectedFeedIndex);
    }

    /// <summary>
    /// Locked feeds get no entry, but the index still matches ProductionList.
    /// </summary>
    void PopulateFeeds()
    {
        FVUtilities.DeleteAllChildren(m_feedsParent);
        for (int i = 0; i < m_feeds.Count; i++)
        {
            FVProductData data = m_getProductDataDelegate(m_feeds[i].productType);
            if (!FVApplication.instance.m_session.m_myPlayerDataAdapter.IsProductUnlocked(data.type))
            {
                continue;
            }

            GameObject obj = Instantiate(m_feedItem);
            obj.transform.SetParent(m_feedsParent, false);
            // The entry gets its list index i and reports it back through OnFeedClicked.
            obj.GetComponent<UiProductItem>().Init(i, m_selectedFeedIndex, m_feedsToggleGroup, data, OnFeedClicked);
        }
    }

    void OnFeedClicked(int feedIndex)
    {
        m_selectedFeedIndex = feedIndex;
        RefreshIngredients();
        RefreshQueue();
    }

    /// <summary>
    /// Each ingredient shows the amount owned against the amount one feed needs.
    /// </summary>
    void RefreshIngredients()
    {
        FVUtilities.DeleteAllChildren(m_ingredientsParent);
        // An empty production list leaves the panel empty: with 0 feeds, index 0 >= 0 returns
        // here.
        if (m_selectedFeedIndex >= m_feeds.Count)
        {
            return;
        }

        FVProductData feedData = m_getProductDataDelegate(m_feeds[m_selectedFeedIndex].productType);
        foreach (ProductAndCount ingredient in feedData.Ingredients)
        {
            GameObject obj = Instantiate(m_ingredientItem);
            obj.transform.SetParent(m_ingredientsParent, false);
            FVProductData ingredientData = m_getProductDataDelegate(ingredient.productType);
            int inventoryCount = FVApplication.instance.m_session.m_myPlayerDataAdapter.GetProductCountInInventory(ingredient.productType);
            // The last argument is null, so the ingredient rows get no click handler.
            obj.GetComponent<UiIngredientItem>().Init(ingredientData, inventoryCount, ingredient.quantity, null);
        }
    }

    void RefreshQueue()
    {
        if (m_feedMill == null)
        {
            m_queueCountTxt.text = string.Empty;
            // Without a mill there is no queue to add to, so production is disabled.
            m_produceButton.interactable = false;
            return;
        }

        FVPlacedUnitData millData = m_feedMill.m_placedUnitPlayerData;
        // For example, 2 queued items and 3 unlocked slots read "2/3".
        m_queueCountTxt.text = millData.queueItems.Count + "/" + millData.GetMaxUnlockedQueueCount();
        m_produceButton.interactable = millData.CanAddItemToQueue();
    }

    /// <summary>
    /// Production is refused while a full queue or finished feed waits at the mill, as in the
    /// production buildings' menu.
    /// </summary>
    public void OnProduceClicked()
    {
        // Repeats the guards of RefreshQueue and RefreshIngredients, because the button can be
        // clicked while those cases hold.
        if (m_feedMill == null || m_selectedFeedIndex >= m_feeds.Count)
        {
            return;
        }

        eProductType feedType = m_feeds[m_selectedFeedIndex].productType;
        // The checks run in order and only the first one that fails shows its message: full queue,
        // then waiting finished products, then missing ingredients.
        if (!m_feedMill.m_placedUnitPlayerData.CanAddItemToQueue())
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Production Queue is Full", 2f);
        }
        else if (m_feedMill.m_placedUnitPlayerData.DoWeHaveAnyFinishedProducts())
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Please Collect finished products before you produce more !!", 2f);
        }
        else if (!FVApplication.instance.m_session.m_myPlayerDataAdapter.DoIHaveIngredientsToProduceThis(feedType))
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Insufficient ingredients", 2f);
        }
        else
        {
            // The callback refreshes both panels whether or not the feed was added, so the owned
            // amounts and queue count match the session's state afterwards.
            FVApplication.instance.m_session.AddProductToProductionQueue(m_feedMill, feedType, (bool added) =>
            {
                RefreshIngredients();
                RefreshQueue();
            });
        }
    }

    public void OnCloseBtnClick()
    {
        // Does nothing when no close callback was given.
        if (m_OnCloseCallback != null)
        {
            m_OnCloseCallback();
        }
    }
}
