/*
 * Runs the market screen for one market building, for both its owner and a visiting player. Init
 * or ReInit stores the box data, the player adapter and the back callback; ResetAndShow then
 * creates the box buttons and sets each one from its data and the market's level. A box click is
 * routed by ownership and box state. The owner opens the sell screen on an empty box, collects a
 * sold one or restores an unsold listing, while a visitor buys an unsold listing. The sell screen
 * lists eligible inventory items, feeds the chosen one into the shared UiMarketSellItemInfo panel,
 * and gets the listing back through OnSellButtonClicked.
 */
using Model;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Q;
using Q.Game;

public class UiMyMarket : MonoBehaviour, ITouchReciever {

    /// <summary>
    /// Set only by Init; ReInit leaves it unchanged.
    /// </summary>
    private bool m_isInited = false;

    public bool IsInited { get { return m_isInited; } }

    bool m_isThisMyStore = false;

    System.Action m_onbackButtonClicked;

    FVPlayerDataAdapter m_playerDataAdapter;

    /// <summary>
    /// Box buttons keyed by slot index; filled by InitializeMarketBoxes and read by every click and
    /// update handler.
    /// </summary>
    private Dictionary<int, UiMarketBoxButton> m_marketBoxUIButtonsSorted = new Dictionary<int, UiMarketBoxButton>();
    /// <summary>
    /// Box data keyed by box index. InitializeMarketBoxes reads keys 0 up to Count - 1, so the
    /// dictionary is expected to hold those keys.
    /// </summary>
    private Dictionary<int, FVMyMarketBox> m_marketBoxDataSorted = new Dictionary<int, FVMyMarketBox>();

    //Inventory item to be added to market
    public GameObject invenentoryUiItem;

    //To unhighlider and highligth tabs
    [SerializeField]
    Transform inventoryFinishedProductMenuParent;
    [SerializeField]
    Transform inventoryRawItemMenuParent;
    [SerializeField]
    Image finishedProductUiImageSlotForTab;
    [SerializeField]
    Image rawItemUiImageSlotForTab;
    /// <summary>
    /// Needs at least four sprites: the products tab uses indices 1 and 2, the raw item tab uses 0
    /// and 3.
    /// </summary>
    [SerializeField]
    Sprite[] productIconsForTabs;
    [SerializeField]
    RectTransform tabBackgroundImage;

    [SerializeField]
    GameObject sellScreenPanel;
    [SerializeField]
    UiMarketSellItemInfo selectedItem;

    [SerializeField]
    Transform[] marketBoxItemTransforms;
    [SerializeField]
    GameObject marketUiItemReference;

    public GameObject infoPanel;
    public UiApplyEffects infoBtn;

    Transform finishedProductsInInventoryParent;
    Transform rawItemsInInventoryParent;

    FVUnitOnMap m_marketUnitOnMap;

    private void Start()
    {
        // Registers with the shared touch sender so OnMouseMoved can mark moves as used while this
        // screen is active.
        FVApplication.instance.touchEventSender.Register(this, 4);
    }

    public void Init(FVUnitOnMap market, Dictionary<int, FVMyMarketBox> marketBoxes, FVPlayerDataAdapter playerDataAdapter, System.Action onBackButtonClicked, bool isThisMyMarket)
    {
        m_marketBoxDataSorted = marketBoxes;
        m_playerDataAdapter = playerDataAdapter;
        m_onbackButtonClicked = onBackButtonClicked;
        m_marketUnitOnMap = market;
        m_isThisMyStore = isThisMyMarket;
        m_isInited = true;
        // Resolves the inventory list parents once; ReInit relies on these, so Init must have run
        // before it.
        InitializeSellScreen();
        infoPanel.GetComponent<UiInfoPanel>().Init(HighlightInfoBtn);

        // PlayerPrefs.GetInt returns 0 for a key never set, so the first opening shows the info
        // panel at once.
        if (PlayerPrefs.GetInt("isMarketOpenedAlready") == 0)
        {
            OnInfoClick();
        }
    }

    /// <summary>
    /// When just data changed
    /// </summary>
    public void ReInit(FVUnitOnMap market, Dictionary<int, FVMyMarketBox> marketBoxes, FVPlayerDataAdapter playerDataAdapter, System.Action onBackButtonClicked, bool isThisMyMarket)
    {
        m_marketBoxDataSorted = marketBoxes;
        m_playerDataAdapter = playerDataAdapter;
        m_onbackButtonClicked = onBackButtonClicked;
        m_marketUnitOnMap = market;
        m_isThisMyStore = isThisMyMarket;
    }

    private void InitializeSellScreen()
    {
        // Inventory item buttons go under the first child of the first child of each tab menu.
        finishedProductsInInventoryParent = inventoryFinishedProductMenuParent.GetChild(0).GetChild(0);
        rawItemsInInventoryParent = inventoryRawItemMenuParent.GetChild(0).GetChild(0);
    }

    public void OnBackButtonClicked()
    {
        if (m_onbackButtonClicked != null)
        {
            m_onbackButtonClicked();
        }
    }

    // Direct Call from parent
    public void ResetAndShow()
    {
        InitializeMarketBoxes();
    }

    private void InitializeMarketBoxes()
    {
        // A button is created only for a slot with no child yet, so repeated calls reuse earlier
        // buttons. New buttons start as empty boxes.
        for (int i = 0; i < marketBoxItemTransforms.Length; i++)
        {
            if (marketBoxItemTransforms[i].childCount == 0)
            {
                GameObject _prefab = Instantiate(marketUiItemReference);
                _prefab.transform.SetParent(marketBoxItemTransforms[i], false);

                m_marketBoxUIButtonsSorted[i] = _prefab.GetComponent<UiMarketBoxButton>();
                m_marketBoxUIButtonsSorted[i].Init(i, null, eProductType.NONE, 0, 0, false, false, false, false, false, 0, true, OnMarketBoxClicked);
            }
        }

        int currentBoxLevel;
        // One more than the market building's current level; the box at that level is the next one
        // to unlock.
        int _playerLevelToUnlockMarket = m_marketUnitOnMap.m_placedUnitPlayerData.GetLevel() + 1;
        bool _isThisMy = FVApplication.instance.m_session.IsThisMe();

        // Box level is index + 1. With market level 3, boxes 1 to 3 are usable, and box 4 gets the
        // owner's upgrade flag and sapphire cost. The last argument is true from box 5 on for the
        // owner, but from box 4 on for a visitor.
        for (int i = 0; i < m_marketBoxDataSorted.Count && i < marketBoxItemTransforms.Length; i++)
        {
            currentBoxLevel = i + 1;
            if ( currentBoxLevel > m_marketUnitOnMap.m_placedUnitPlayerData.GetLevel())
            {
                // Boxes above the market level are expected to be empty.
                QDebug.Assert(m_marketBoxDataSorted[i].productType == eProductType.NONE, string.Empty);
            }

            // The sold state is split into separate flags: a visitor's unsold box, the owner's
            // unsold box and the owner's sold box.
            m_marketBoxUIButtonsSorted[i].Init(i, m_marketBoxDataSorted[i], m_marketBoxDataSorted[i].productType, m_marketBoxDataSorted[i].quantity, m_marketBoxDataSorted[i].cost,
                m_marketBoxDataSorted[i].isSold, _isThisMy == false && m_marketBoxDataSorted[i].isSold == false, _isThisMy && m_marketBoxDataSorted[i].isSold == false, _isThisMy && m_marketBoxDataSorted[i].isSold == true,
                currentBoxLevel == _playerLevelToUnlockMarket && _isThisMy,
                m_marketUnitOnMap.m_placableUnitData.GetCostOfUpgrade(currentBoxLevel, eCurrency.SAPPHIRES),
                FVApplication.instance.m_session.IsThisMe() ? currentBoxLevel > _playerLevelToUnlockMarket : currentBoxLevel >= _playerLevelToUnlockMarket, OnMarketBoxClicked);
        }
    }

    public void OnMarketBoxClicked(int boxId)
    {
        if(m_marketBoxUIButtonsSorted.ContainsKey(boxId) == false)
        {
            QDebug.Assert(false, string.Empty);
            return;
        }

        // The upgrade check runs before the lock check, so the next box to unlock opens the
        // purchase flow.
        if(m_marketBoxUIButtonsSorted[boxId].CanBeUpgraded)
        {
            OnPurchaseUpgradeClicked(m_marketBoxUIButtonsSorted[boxId]);
            return;
        }

        if (m_marketBoxUIButtonsSorted[boxId].isLocked)
        {
            return;
        }

        if (m_marketBoxDataSorted.ContainsKey(boxId) == false)
        {
            QDebug.Assert(false, string.Empty);
            return;
        }

        if(m_isThisMyStore)
        {
            if (m_marketBoxDataSorted[boxId].productType == eProductType.NONE)
            {
                // Empty box: open the sell screen for this box id, which travels through the
                // inventory buttons into the sell panel.
                CreateSellScreen(boxId);
            }
            else
            {
                // Sold but not collected
                if (m_marketBoxDataSorted[boxId].isSold)
                {
                    // Sold listing: claim the earnings on the server, then play a coin effect for
                    // the box cost and empty the box.
                    FVApplication.instance.EnableMiniLoadingScreen(true);
                    m_playerDataAdapter.ClaimMyMarketRewards(m_marketBoxDataSorted[boxId], () =>
                    {
                        FVApplication.instance.EnableMiniLoadingScreen(false);

                        FVParticle _particle = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.COLLECT_COIN_XP, true);
                        (_particle.script as UiVisualFeedback).Init(m_marketBoxUIButtonsSorted[boxId].transform, UiVisualFeedback.FxType.Coins, m_marketBoxDataSorted[boxId].cost, null, new Vector3(0.0f, 0.0f, -10.0f), true);
                        _particle.Spawn();
                        ClearThisBox(m_marketBoxDataSorted[boxId]);
                    });
                }
                else
                {
                    // Unsold listing: after confirmation, remove it from the market on the server
                    // and clear the box at once, without waiting for a reply.
                    FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Do you want to Restore?", (object obj) =>
                    {
                        FVApplication.instance.m_session.m_myPlayerDataAdapter.DeleteFromMarket(m_marketBoxDataSorted[boxId], null);
                        ClearThisBox(m_marketBoxDataSorted[boxId]);
                    }, null, null);
                }
            }
        }
        else
        {
            //I want to buy something - I am not the owner

            //if this box is empty stop here
            if(m_marketBoxDataSorted[boxId].productType == eProductType.NONE)
            {
                return;
            }

            //is someone already purchased this
            if(m_marketBoxDataSorted[boxId].isSold == false)
            {
                //purchase
                FVApplication.instance.EnableMiniLoadingScreen(true);
                // Unsold listing of another player: buy it, notify the game state flow, then show
                // the box as sold. A box already sold does nothing.
                m_playerDataAdapter.PurchaseMarketBox(boxId, () =>
                {
                    FVApplication.instance.EnableMiniLoadingScreen(false);
                    FVApplication.instance.EventManager.raiseSync(new QIEvent((int)UIEvent.UIE_OPEN, (int)UIEvent.UIE_NOTIFY_GAME_STATE_FLOW,null));
                    MarkThisBoxAsPurchased(m_marketBoxDataSorted[boxId]);
                });
                return;
            }
           
        }
    }

     void OnPurchaseUpgradeClicked (UiMarketBoxButton marketBox)
    {
        // Checks sapphires before asking. After confirmation, it upgrades the market building, and
        // ResetAndShow rebuilds every box button.
        if(FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.SAPPHIRES, marketBox.CostOfUpgrade) == false)
        {
            FVApplication.instance.m_session.ShowSapphiresRequriedPopup(marketBox.CostOfUpgrade);
            return;
        }

        FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Would you like to purchase this market box with " + marketBox.CostOfUpgrade + " sapphires?" , (obj) => {

            FVApplication.instance.EnableMiniLoadingScreen(true);

            FVApplication.instance.m_session.m_myPlayerDataAdapter.UpgradeBuilding(m_marketUnitOnMap.m_placedUnitPlayerData.objectId, eCurrency.SAPPHIRES, () => {

                FVApplication.instance.EnableMiniLoadingScreen(false);

                ResetAndShow();

            });
        }, null, null);
    }

    private void CreateSellScreen(int boxId)
    {
        sellScreenPanel.SetActive(true);
        List<FVInventoryItem> _allItemsInInventory = m_playerDataAdapter.m_playerData.m_allInventoryItemsList;

        foreach (FVInventoryItem i in _allItemsInInventory)
        {
            // Only items owned in at least the product's minimum sale quantity are listed. Raw
            // items go to the raw item tab and all others to the finished product tab.
            if (FVApplication.instance.m_references.m_serverData.GetProductPropertyData(i.type).MinCount <= i.quantity)
            {
                FVProductData _itemInInventory = FVApplication.instance.m_session.GetProduct(i.type);

                GameObject _gameObjectInventoryPrefab = Instantiate(invenentoryUiItem);

                if (_itemInInventory.subType != eProductSubType.RAW_ITEM)
                {
                    _gameObjectInventoryPrefab.transform.SetParent(finishedProductsInInventoryParent, false);
                }
                else
                {
                    _gameObjectInventoryPrefab.transform.SetParent(rawItemsInInventoryParent, false);
                }

                _gameObjectInventoryPrefab.GetComponent<UiMarketInventoryButton>().Init(boxId, i, _itemInInventory, i.quantity, OnInventoryItemClick);
            }
        }

        // Always opens on the finished product tab and sets the advertisement toggles from the
        // user's stored free advertisement time.
        OnProductsBtnClick();
        selectedItem.SetAdvertizementTime(m_playerDataAdapter.m_playerData.m_userData.FreeAdvertizeStartTime);
    }

    private void OnSellButtonClicked(UiMarketSellItemInfo sellItemInfo)
    {
        // Nothing is listed until an inventory item has been chosen.
        if (selectedItem.item != null)
        {
            FVApplication.instance.EnableMiniLoadingScreen(true);
            // Sends the box, item type, quantity, total price and both advertisement choices. Once
            // the server call completes, user data is refreshed and the new free advertisement
            // time is pushed into the panel.
            m_playerDataAdapter.AddProductToMarket(selectedItem.boxId, selectedItem.item.type, selectedItem.currQty, selectedItem.currPrice, sellItemInfo.IsFreeAdvertizementEnabled, sellItemInfo.IsPaidAdvertizementEnabled, () =>
            {
                FVApplication.instance.EnableMiniLoadingScreen(false);
                m_playerDataAdapter.RefreshUserData(() => 
                {
                    selectedItem.SetAdvertizementTime(m_playerDataAdapter.m_playerData.m_userData.FreeAdvertizeStartTime);
                });
                
            }
            );

            // Shows the listing in the box before the server answers. This must come before the
            // close call below, which resets selectedItem and its boxId.
            m_marketBoxUIButtonsSorted[selectedItem.boxId].ReInit(selectedItem.item.type, selectedItem.currQty, selectedItem.currPrice, false,
                false, true, false, false, 0 , false);

            OnMarketInventoryCloseClick();
        }
    }

    void OnProductAddedToMarketCallback()
    {

    }

    void MarkThisBoxAsPurchased(FVMyMarketBox marketBox)
    {
        m_marketBoxUIButtonsSorted[marketBox.boxID].ReInit(marketBox.productType, marketBox.quantity, marketBox.cost, true, false, false, false, false , 0, false);
    }

    void ClearThisBox(FVMyMarketBox marketBox)
    {
        // Clears both the button and the stored box data, so later clicks see the box as empty.
        m_marketBoxUIButtonsSorted[marketBox.boxID].ReInit(eProductType.NONE, 0, 0, false, false, false, false, false, 0, false);
        m_marketBoxDataSorted[marketBox.boxID].Clear();
    }

    void OnInventoryItemClick(UiMarketInventoryButton inventoryItemClicked)
    {
        // Loads the chosen item into the sell panel with OnSellButtonClicked as its sell callback;
        // picking another item resets quantity and price.
        selectedItem.Init(inventoryItemClicked.boxID, inventoryItemClicked.inventoryItem, inventoryItemClicked.productData, OnSellButtonClicked);
    }

    public void OnProductsBtnClick()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);
        finishedProductUiImageSlotForTab.sprite = productIconsForTabs[1];
        rawItemUiImageSlotForTab.sprite = productIconsForTabs[2];
        // Zero duration flips the tab background at once: 0 degrees for products, 180 for raw
        // items.
        LeanTween.rotateY(tabBackgroundImage.gameObject, 0f, 0f);
        inventoryFinishedProductMenuParent.gameObject.SetActive(true);
        inventoryRawItemMenuParent.gameObject.SetActive(false);
    }

    public void OnRawItemBtnClick()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);
        finishedProductUiImageSlotForTab.sprite = productIconsForTabs[0];
        rawItemUiImageSlotForTab.sprite = productIconsForTabs[3];
        LeanTween.rotateY(tabBackgroundImage.gameObject, 180, 0);
        inventoryFinishedProductMenuParent.gameObject.SetActive(false);
        inventoryRawItemMenuParent.gameObject.SetActive(true);
    }

    public void OnMarketInventoryCloseClick()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);
        sellScreenPanel.SetActive(false);

        // Destroys the item buttons so the next CreateSellScreen does not list them twice, then
        // empties the sell panel.
        FVUtilities.DeleteAllChildren(finishedProductsInInventoryParent);
        FVUtilities.DeleteAllChildren(rawItemsInInventoryParent);

        selectedItem.Reset();
    }

    void HighlightInfoBtn()
    {
        // Handed to the info panel. Pulses the info button only while the flag is 1, after the
        // automatic first showing and before the player taps info.
        if (PlayerPrefs.GetInt("isMarketOpenedAlready") == 1)
        {
            infoBtn.StartEffects();
        }
    }

    public void OnInfoClick()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);
        infoPanel.SetActive(true);
        // Flag steps: 0 becomes 1 on the first showing; a tap at 1 stops the pulse and stores 2;
        // at 2 the panel just opens.
        if (PlayerPrefs.GetInt("isMarketOpenedAlready") == 1)
        {
            infoBtn.StopEffects();
            PlayerPrefs.SetInt("isMarketOpenedAlready", 2);
            return;
        }

        //sets this only when bazaar is first opened and that too only once
        if (PlayerPrefs.GetInt("isMarketOpenedAlready") == 0)
        {
            PlayerPrefs.SetInt("isMarketOpenedAlready", 1);
        }
    }

    #region ITouchable
    //ITouchReciever
    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    //ITouchReciever
    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;

        // Only while this screen is active are moved touches marked as used.
        if (gameObject.activeSelf == true)
        {
            touchData.SetAsUsed();
        }
    }

    //ITouchReciever
    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }
    #endregion
}
