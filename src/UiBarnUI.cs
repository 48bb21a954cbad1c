/*
 * Barn inventory panel. Init stores the data and delegates supplied by the owner and subscribes to
 * the building-upgraded event. Show and RefreshAll rebuild one slot button for each item with a
 * positive quantity, then refresh the counts, capacity bar and upgrade options. Removing an item
 * consumes one unit from player inventory and updates that slot and the totals. The upgrade
 * buttons check currency, ask for confirmation, show a loading screen and call the owner's upgrade
 * callback. The upgraded event hides the loading screen and refreshes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Model;
using Delegates;
using UnityEngine.UI;
using Q.Game;

/// <summary>
/// Holds only the fill image whose fillAmount RefreshCounts sets to stored items over capacity.
/// </summary>
public class CustomSlider : MonoBehaviour
{
    public Image fillBar;
}

public class UiBarnUI : MonoBehaviour
{
    #region Variables
    private GetProductData m_getProductDataDelegate;
    private List<FVInventoryItem> m_inventoryItems;
    private Action m_OnCloseCallback;

    /// <summary>
    /// Set only by Init; ReInit leaves it unchanged.
    /// </summary>
    private bool m_isInited = false;

    [SerializeField]
    private Transform m_parentForBarnItems;

    [SerializeField]
    private GameObject m_barnUIButton;

    private ReturnIntDelegate m_getinventoryItemCount;
    private FVStorageUnitData m_storageData;

    public CustomSlider m_slider;
    public Text m_currentCount;
    public Text m_maxCount;

    FVPlacableUnitData m_placableUnitData;
    FVPlacedUnitData m_placedUnitData;

    ReturnIntDelegate m_getMaxStorageDelegate;
    ReturnIntDelegate m_getNextLevelMaxStorageDelegate;

    Action<eCurrency> m_onBarnUpgradeClicked;

    [SerializeField]
    Text m_upgradeToNextLevelTxt;

    [SerializeField]
    GameObject m_upgradeButtonForSapphires;
    [SerializeField]
    Text m_upgradeCurrencyValueTxtForSapphires;

    [SerializeField]
    GameObject m_upgradeButtonForSapphiresSingleCurrency;
    [SerializeField]
    Text m_upgradeCurrencyValueTxtForSapphiresSingleCurrency;

    [SerializeField]
    GameObject m_upgradeButtonForCoins;
    [SerializeField]
    Text m_upgradeCurrencyValueTxtForCoins;

    [SerializeField]
    GameObject m_orText;
    #endregion

    /// <summary>
    /// RefreshAll resets both to -1 so that the next RefreshCounts rewrites the labels, unless a
    /// delegate itself returns -1.
    /// </summary>
    private int m_totalInventoryCount = -1;
    private int m_maxInventoryCount = -1;

    public bool IsInited
    {
        get
        {
            return m_isInited;
        }
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        FVDelegatesAndEvents.OnBuildingUpgraded_Event -= OnBuildingUpgraded;
    }

    /// <summary>
    /// Stores everything the panel reads later and subscribes to the upgrade event, which OnDestroy
    /// unsubscribes; nothing is drawn until Show or RefreshAll runs.
    /// </summary>
    public void Init(FVPlacableUnitData barnData, FVPlacedUnitData barnInstanceData, FVStorageUnitData storageData, ReturnIntDelegate getinventoryItemCount, ReturnIntDelegate getInventoryMaxCountDelegate, ReturnIntDelegate getInventoryNextLevelMaxCountDelegate, GetProductData getProductDelegate, List<FVInventoryItem> inventoryItems, Action onBackButtonClicked, Action<eCurrency> onBarnUpgradeClicked)
    {
        m_getProductDataDelegate = getProductDelegate;
        m_inventoryItems = inventoryItems;
        m_OnCloseCallback = onBackButtonClicked;
        m_storageData = storageData;
        m_getinventoryItemCount = getinventoryItemCount;

        m_placableUnitData = barnData;
        m_placedUnitData = barnInstanceData;

        m_getMaxStorageDelegate = getInventoryMaxCountDelegate;
        m_getNextLevelMaxStorageDelegate = getInventoryNextLevelMaxCountDelegate;

        m_onBarnUpgradeClicked = onBarnUpgradeClicked;

        m_isInited = true;
        FVDelegatesAndEvents.OnBuildingUpgraded_Event += OnBuildingUpgraded;
    }

    /// <summary>
    /// Replaces the same references as Init without subscribing again; call RefreshAll afterwards
    /// to redraw.
    /// </summary>
    public void ReInit(FVPlacableUnitData barnData, FVPlacedUnitData barnInstanceData, FVStorageUnitData storageData, ReturnIntDelegate getinventoryItemCount, ReturnIntDelegate getInventoryMaxCountDelegate, ReturnIntDelegate getInventoryNextLevelMaxCountDelegate, GetProductData getProductDelegate, List<FVInventoryItem> inventoryItems, Action onBackButtonClicked, Action<eCurrency> onBarnUpgradeClicked)
    {
        m_getProductDataDelegate = getProductDelegate;
        m_inventoryItems = inventoryItems;
        m_OnCloseCallback = onBackButtonClicked;
        m_storageData = storageData;
        m_getinventoryItemCount = getinventoryItemCount;

        m_placableUnitData = barnData;
        m_placedUnitData = barnInstanceData;

        m_getMaxStorageDelegate = getInventoryMaxCountDelegate;
        m_getNextLevelMaxStorageDelegate = getInventoryNextLevelMaxCountDelegate;

        m_onBarnUpgradeClicked = onBarnUpgradeClicked;
    }

    public void Show()
    {
        RefreshAll();
    }

    public void RefreshAll()
    {
        m_totalInventoryCount = -1;
        m_maxInventoryCount = -1;

        PopulateBarnItems();
        RefreshCounts();
    }

    /// <summary>
    /// Labels are written only when a value differs from its cache, and the upgrade section is
    /// re-evaluated only when capacity changes. Example: an upgrade from 50 to 75 rebuilds the
    /// buttons, while removing items only changes the current count.
    /// </summary>
    void RefreshCounts()
    {
        int localCount = m_getinventoryItemCount();
        if (localCount != m_totalInventoryCount)
        {
            m_totalInventoryCount = localCount;
            m_currentCount.text = m_totalInventoryCount.ToString();
        }

        localCount = m_getMaxStorageDelegate();
        if (localCount != m_maxInventoryCount)
        {
            m_maxInventoryCount = localCount;
            m_maxCount.text = m_maxInventoryCount.ToString();

            // A next-level capacity larger than the current one means an upgrade is still
            // possible; otherwise the fully-upgraded text is shown and every upgrade button is
            // hidden.
            if (m_getMaxStorageDelegate() < m_getNextLevelMaxStorageDelegate())
            {
                m_upgradeToNextLevelTxt.text = "Upgrade barn capacity to " + m_getNextLevelMaxStorageDelegate().ToString() + "?";

                // Level + 1 is the next level. Only the single sapphire button is shown if its
                // coin cost is 0 or the player's level is above PLAYER_BARN_COINS_LOCK_LEVEL;
                // otherwise both currency buttons appear with the "or" text between them.
                if (m_placableUnitData.GetCostOfUpgrade(m_placedUnitData.GetLevel() + 1, eCurrency.COINS) == 0 || FVApplication.instance.m_session.m_myPlayerDataAdapter.GetCurrentLevel.LevelNumber > FVConstants.PLAYER_BARN_COINS_LOCK_LEVEL)
                {
                    m_upgradeButtonForSapphiresSingleCurrency.SetActive(true);
                    m_upgradeCurrencyValueTxtForSapphiresSingleCurrency.text = m_placableUnitData.GetCostOfUpgrade(m_placedUnitData.GetLevel() + 1, eCurrency.SAPPHIRES).ToString();
                    m_upgradeButtonForCoins.SetActive(false);
                    m_upgradeButtonForSapphires.SetActive(false);
                    m_orText.SetActive(false);
                }
                else
                {
                    m_upgradeButtonForSapphiresSingleCurrency.SetActive(false);
                    m_upgradeButtonForSapphires.SetActive(true);
                    m_upgradeCurrencyValueTxtForSapphires.text = m_placableUnitData.GetCostOfUpgrade(m_placedUnitData.GetLevel() + 1, eCurrency.SAPPHIRES).ToString();
                    m_upgradeButtonForCoins.SetActive(true);
                    m_upgradeCurrencyValueTxtForCoins.text = m_placableUnitData.GetCostOfUpgrade(m_placedUnitData.GetLevel() + 1, eCurrency.COINS).ToString();
                    m_orText.SetActive(true);
                }
            }
            else
            {
                m_upgradeToNextLevelTxt.text = "barn is fully upgraded !";
                m_upgradeButtonForSapphiresSingleCurrency.SetActive(false);
                m_upgradeButtonForSapphires.SetActive(false);
                m_upgradeButtonForCoins.SetActive(false);
                m_orText.SetActive(false);
            }
        }

        // Uses the cached total and a fresh capacity, e.g. 30 items out of 50 gives a fill of 0.6.
        m_slider.fillBar.fillAmount = ((float)m_totalInventoryCount / (float)m_getMaxStorageDelegate());
    }

    /// <summary>
    /// Clears the old buttons before adding new ones. The index passed to each button is its
    /// position in m_inventoryItems, so skipped zero-quantity entries still count toward it.
    /// </summary>
    public void PopulateBarnItems()
    {
        FVUtilities.DeleteAllChildren(m_parentForBarnItems);

        //add items
        for(int index = 0; index < m_inventoryItems.Count; index++)
        {
            FVInventoryItem item = m_inventoryItems[index];
            if(item.quantity > 0)
            {
                GameObject barnButtonGO = GameObject.Instantiate(m_barnUIButton);
                barnButtonGO.transform.SetParent(m_parentForBarnItems, false);
                UiBarnSlotButton uiItem = barnButtonGO.GetComponent<UiBarnSlotButton>();

                FVProductData productData = m_getProductDataDelegate(item.type);
                if(productData != null)
                {
                    uiItem.Init(index, productData, item.quantity, RemoveBarnItem);
                }
            }
        }
    }

    public void OnCloseClicked()
    {
        if (m_OnCloseCallback != null)
        {
            m_OnCloseCallback();
        }
    }

    public void OnUpgradeWithGoldButtonClicked()
    {
        // Checks the next level's coin cost; if the player can pay, it plays the tap sound and
        // opens a confirmation that carries COINS as userData, otherwise it shows the
        // coins-required popup with that cost.
        int upgradeCost = m_placableUnitData.GetCostOfUpgrade(m_placedUnitData.GetLevel() + 1, eCurrency.COINS);
        if (FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.COINS, upgradeCost))
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);

            FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Are you sure you want to upgrade your barn?", OnUpgradeYesClicked, null, eCurrency.COINS);
        }
        else
        {
            FVApplication.instance.m_session.ShowCoinsRequiredPopup(upgradeCost);
        }
    }

    public void OnUpgradeWithSapphiresButtonClicked()
    {
        // Same flow as the coin button, using the next level's sapphire cost and passing SAPPHIRES
        // as userData.
        int upgradeCost = m_placableUnitData.GetCostOfUpgrade(m_placedUnitData.GetLevel() + 1, eCurrency.SAPPHIRES);
        if (FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.SAPPHIRES, upgradeCost))
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);

            FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Are you sure you want to upgrade your barn?", OnUpgradeYesClicked, null, eCurrency.SAPPHIRES);
        }
        else
        {
            FVApplication.instance.m_session.ShowSapphiresRequriedPopup(upgradeCost);
        }
    }

    /// <summary>
    /// userData is the currency the confirming button passed; the loading screen turned on here is
    /// turned off in OnBuildingUpgraded.
    /// </summary>
    void OnUpgradeYesClicked(System.Object userData)
    {
        QDebug.Assert(userData != null && userData is eCurrency);
        FVApplication.instance.EnableMiniLoadingScreen(true);
        m_onBarnUpgradeClicked((eCurrency)userData);
    }

    /// <summary>
    /// Consumes exactly one unit per confirmation, then reads the remaining count from inventory so
    /// the slot can update itself or be destroyed at zero.
    /// </summary>
    public void RemoveBarnItem(int index, eProductType type, UiBarnSlotButton itemBtn)
    {
        FVApplication.instance.m_session.userSession.PlayerData.ConsumeInventoryItem(type, 1);

        int localCount = FVApplication.instance.m_session.userSession.PlayerData.GetProductCountInInventory(type);
        itemBtn.ReInit(localCount);
        RefreshCounts();
    }

    /// <summary>
    /// Raises LEVEL_XP_HC_SC_UPDATED with the SC_UPDATED and HC_UPDATED subtypes, then hides the
    /// loading screen. The new capacity differs from the cached one, so RefreshCounts rebuilds the
    /// upgrade section.
    /// </summary>
    void OnBuildingUpgraded()
    {
        FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.LEVEL_XP_HC_SC_UPDATED, FVEventSubTypes.SC_UPDATED, null));
        FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.LEVEL_XP_HC_SC_UPDATED, FVEventSubTypes.HC_UPDATED, null));
        FVApplication.instance.EnableMiniLoadingScreen(false);
        RefreshCounts();
    }
}
