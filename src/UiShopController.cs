/*
 * Builds and runs the store screen. For every store classification except NONE it creates an item
 * panel and a tab button, then fills the panels with one UiShopItem per placable unit; an item is
 * enabled only when the tutorial allows it and the player is under its cap. Init or ReInit must
 * supply the unit data, tutorial properties and map placer before any panels are generated.
 * EnableAndDisableShop shows or hides root and tracks a temporary-close flag: buying an item
 * starts map placement and hides the shop temporarily. Update reopens the shop on the same tab
 * once placement ends and refreshes the counts on the following frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiShopController : MonoBehaviour, ITouchReciever
{
	/// <summary>
	/// Its activeInHierarchy decides IsShopScreenOpen. Init records its starting local X.
	/// </summary>
	public GameObject storePanel;
	/// <summary>
	/// Parent of the generated item panels; EnableAndDisableShop switches it on and off.
	/// </summary>
	public GameObject root;
	public GameObject itemScrollView; //different from iteam panel
	/// <summary>
	/// Prefab for units with an empty Description; the prefab below is used when Description has
	/// text.
	/// </summary>
	public UiShopItem shopItems;
	public UiShopItem shopItemWithDescription;
    public GameObject tabButton;
	public Transform tabParent;
	public UnityEngine.UI.ScrollRect tabScroll;
	public GameObject screenCollider;

    /// <summary>
    /// Icons are handed out in generation order, one per non-NONE classification; tabs beyond the
    /// list's length get a null sprite.
    /// </summary>
    public List<Sprite> tabIcons;

	public enum ShopState
	{
		OffScreen,
		OnScreen,
	}
	/// <summary>
	/// OnScreen between an enabling and a disabling EnableAndDisableShop; the touch handlers check
	/// it.
	/// </summary>
	private ShopState state;

    /// <summary>
    /// Holds one Tab per generated classification. Clear empties it and GenerateShopPanels refills
    /// it, so a lookup throws for NONE or between those two calls.
    /// </summary>
    private Dictionary<Model.ePlacableUnitClassificationInStore, Tab> tabsDictionary = new Dictionary<Model.ePlacableUnitClassificationInStore, Tab>();
    public class Tab
    {
        public UiMenuItemPanel panel;
        public GameObject tabButton;
        public List<UiShopItem> m_items = new List<UiShopItem>();

        /// <summary>
        /// Destroys the items, then the panel and the tab button, skipping null entries. Unity
        /// removes destroyed objects at the end of the frame; the list is cleared now so no
        /// references remain.
        /// </summary>
        public void Destroy()
        {
            for (int iteam = 0; iteam < m_items.Count; iteam++)
            {
                if (m_items[iteam] != null)
                {
                    UnityEngine.Object.Destroy(m_items[iteam].gameObject);
                }
            }

            m_items.Clear();

            if (panel != null)
            {
                UnityEngine.Object.Destroy(panel.gameObject);
            }

            if (tabButton != null)
            {
                UnityEngine.Object.Destroy(tabButton.gameObject);
            }
        }
    }
	/// <summary>
	/// True while the shop is hidden for a placement it started, or after an enable with
	/// temporarily set. While true, the next enable keeps the current tab instead of rebuilding.
	/// </summary>
	private bool m_shopStateChangedTemporarily = false;

	[NonSerialized]
	private float initialPos;
	private Model.FVPlacableUnitDataList placableUnitData;
	private FVPlacedUnitManager placedUnitManager;
	private FVUnitOnMapPlacer unitOnMapPlacer;
	private bool m_isInited;
	private GameObject currentPanel;
	/// <summary>
	/// The classification ChangePanel opened last; it is reopened after a temporary close.
	/// </summary>
	private Model.ePlacableUnitClassificationInStore currentPanelIndex;
	private GameObject previousPanel;

	private bool isOnScreen;
	private System.Action AfterTransaction;
    private System.Action m_onCloseCallback;

    private TutorialProperties m_tutorialProperties;

    public string FloatUnit = "float-2466";

	public bool IsInited
	{
		get { return m_isInited; }
	}

	public bool IsOnScreen
	{
		get { return isOnScreen; }
	}

	private void Awake()
	{
		state = ShopState.OffScreen;
		// Registers as a touch receiver as soon as the object wakes, before Init. The handlers
		// therefore rely on IsShopScreenOpen and state, not on initialisation.
		FVApplication.instance.touchEventSender.Register(this, 2);
	}

    /// <summary>
    /// Stores the collaborators, builds every tab and item, then records storePanel's local X and
    /// the close callback. m_tutorialProperties is assigned before GenerateShopPanels because that
    /// method reads it.
    /// </summary>
    public void Init(Model.FVPlacableUnitDataList s_PlacableUnitDetails, FVPlacedUnitManager s_PlacedUnitManager, TutorialProperties tutorialProperties, FVUnitOnMapPlacer unitPlacer, System.Action onClose)
	{
		placableUnitData = s_PlacableUnitDetails;
		placedUnitManager = s_PlacedUnitManager;
        m_tutorialProperties = tutorialProperties;
        unitOnMapPlacer = unitPlacer;
		GenerateShopPanels();

		initialPos = storePanel.transform.localPosition.x;
        m_onCloseCallback = onClose;
        m_isInited = true;
	}

    /// <summary>
    /// Swaps in new data and rebuilds, but keeps the close callback and recorded position from
    /// Init.
    /// </summary>
    public void ReInit(Model.FVPlacableUnitDataList s_PlacableUnitDetails, FVPlacedUnitManager s_PlacedUnitManager, TutorialProperties tutorialProperties, FVUnitOnMapPlacer unitPlacer, System.Action onClose)
    {
        placableUnitData = s_PlacableUnitDetails;
        placedUnitManager = s_PlacedUnitManager;
        m_tutorialProperties = tutorialProperties;
        unitOnMapPlacer = unitPlacer;
        Clear();
        GenerateShopPanels();
    }
    
    /// <summary>
    /// Rebuilds all tabs and items from the data already held.
    /// </summary>
    public void ForceReInit()
    {
        Clear();
        GenerateShopPanels();
    }

    /// <summary>
    /// The classification must have a generated tab, otherwise the dictionary lookup throws.
    /// </summary>
    public GameObject GetClassificationButton(Model.ePlacableUnitClassificationInStore classification)
    {
        return tabsDictionary[classification].tabButton;
    }

    /// <summary>
    /// Returns the first item of the type found in any tab. Callers must pass a type that has a
    /// shop item.
    /// </summary>
    public GameObject GetDraggableItemButton(Model.ePlacableUnitClassificationInStore classification, Model.ePlacableUnitType type)
    {
        return GetShopItemOfType(type).gameObject;
    }

    /// <summary>
    /// Clearing the flag makes the next enable rebuild the panels and stops Update's reopen check.
    /// </summary>
    public void ForceResetShopState()
    {
        m_shopStateChangedTemporarily = false;
    }

	/// <summary>
	/// Only real transitions act: disabling while OnScreen or enabling while OffScreen. Any other
	/// call leaves visibility, state and the temporary flag unchanged.
	/// </summary>
	public void EnableAndDisableShop(bool enable, System.Action _AfterTransaction, bool temporarily = false)
	{
		if (_AfterTransaction != null)
		{
			AfterTransaction = _AfterTransaction;
		}
        if (!enable && state == ShopState.OnScreen)
		{
            root.SetActive(false); 
			state = ShopState.OffScreen;
			isOnScreen = false;
			m_shopStateChangedTemporarily = temporarily;
		}
		else if (enable && state == ShopState.OffScreen)
		{
            root.SetActive(true);
			state = ShopState.OnScreen;
			isOnScreen = true;
			// After a temporary close, the existing panels are kept and the last tab reopens.
			// Otherwise everything is rebuilt so the counts are current, and the BUILDING tab
			// opens.
			if (m_shopStateChangedTemporarily)
			{
				ChangePanel(currentPanelIndex);
			}
			else
			{
                Clear();
				GenerateShopPanels();
                ChangePanel(Model.ePlacableUnitClassificationInStore.BUILDING);
			}
			// Overwritten only after the branch above has read the old value.
			m_shopStateChangedTemporarily = temporarily;
		}
		AfterTransaction = null;
	}

    public void Clear()
    {
        foreach (var tab in tabsDictionary)
        {
            tab.Value.Destroy();
        }
        tabsDictionary.Clear();
    }

	public void GenerateShopPanels()
    {
        FVUtilities.DeleteAllChildren(tabParent);

        FVUtilities.DeleteAllChildren(tabParent);

        int tabIconCount = 0;

        //Init Shop Tabs

        // we wont init 0 panels : first element "NONE"
        int classifications = Enum.GetNames(typeof(Model.ePlacableUnitClassificationInStore)).Length;
        // Casting the index to the enum requires its values to run from 0 to count-1. NONE is
        // skipped, so every other value gets exactly one panel and one tab.
        for (int i = 0; i < classifications; i++)
        {
            if (i == (int)Model.ePlacableUnitClassificationInStore.NONE) continue;

            // Create Item Panel
            var itemPanel = Instantiate(itemScrollView);
            // Panels are parented to root and start hidden; ChangePanel shows one at a time.
            itemPanel.transform.SetParent(root.transform, false);
            UiMenuItemPanel panel = itemPanel.GetComponent<UiMenuItemPanel>();
            panel.Init((Model.ePlacableUnitClassificationInStore)i);
            itemPanel.SetActive(false);

            // Create Tab
            var tabbuttonObj = Instantiate(tabButton);
            tabbuttonObj.transform.SetParent(tabParent, false);
			UiShopTabButton nurseryButton = tabbuttonObj.GetComponent<UiShopTabButton>();
            // The tab's click is wired to ChangePanel. With three classifications after NONE and
            // two icons, the third tab gets a null sprite.
            nurseryButton.Init((Model.ePlacableUnitClassificationInStore)i, tabIcons.Count > tabIconCount ? tabIcons[tabIconCount] : null, ChangePanel);
            

            // In a limited tutorial, only the tutorial's classification tab stays clickable and
            // the tab strip cannot scroll.
            if (m_tutorialProperties.IsShopScreenFunctionalityLimited())
            {
                //Hack disable tab buttons through button
                var componenet = tabbuttonObj.GetComponent<UnityEngine.UI.Button>();
                QDebug.Assert(componenet != null, string.Empty); 
                componenet.interactable = (m_tutorialProperties.GetShopScreenClassificiationEnabled() == (Model.ePlacableUnitClassificationInStore)i);
                tabScroll.enabled = false;
              
            }
            else
            {
                tabScroll.enabled = true;
            }

            Tab tabData = new Tab();
            tabData.panel = panel;
            tabData.tabButton = tabbuttonObj;

            // Add throws on a duplicate key, so the dictionary must be emptied by Clear before the
            // panels are regenerated.
            tabsDictionary.Add((Model.ePlacableUnitClassificationInStore)i, tabData);

            tabIconCount++;
        }

        // Declared once and passed by ref to every unit's count query.
        int playerPlacedUnits = 0;
		int playerMaxUnits = 0;
		int nextUnlockLevelCount = -1;
        // load shop Items
        foreach (Model.FVPlacableUnitData _placableUnitData in placableUnitData.GetPlacableUnitListData())
		{
            // Units whose classification has no tab, such as NONE, get no shop item.
            if (tabsDictionary.ContainsKey(_placableUnitData.GetClassification()) == false)
            {
                continue;
            }
			GameObject shopItemObj = null;

			if (string.IsNullOrEmpty(_placableUnitData.Description) == true)
			{
				shopItemObj = Instantiate(shopItems.gameObject);
			}
			else
			{
				shopItemObj = Instantiate(shopItemWithDescription.gameObject);
			}

            var shopItem = shopItemObj.GetComponent<UiShopItem>();
            
            bool isEnabled = true;
            // When the tutorial limits the shop, only the tutorial's unit type can be enabled.
            if (m_tutorialProperties.IsShopScreenFunctionalityLimited())
            {
                isEnabled = m_tutorialProperties.GetShopScreenPlacableUnitTypeEnabled() == _placableUnitData.type;
            }
            
            shopItemObj.transform.SetParent(tabsDictionary[_placableUnitData.GetClassification()].panel.itemParent, false);
            
            // The cap and the next unlock level come from the first call. The placed count is then
            // replaced by this type's direct placed count plus the count for each alias type.
            FVApplication.instance.m_session.m_myPlayerDataAdapter.GetPlacableUnitCounts(_placableUnitData.type, ref playerPlacedUnits, ref playerMaxUnits, ref nextUnlockLevelCount);
            playerPlacedUnits = FVApplication.instance.m_session.m_myPlayerDataAdapter.GetPlacedUnitCount(_placableUnitData.type);

            if (_placableUnitData.AliasTypes != null)
            {
                for (int j = 0; j < _placableUnitData.AliasTypes.Length; j++)
                {
                    playerPlacedUnits += FVApplication.instance.m_session.m_myPlayerDataAdapter.GetPlacedUnitCount(_placableUnitData.AliasTypes[j]);
                }
            }

            // An item is clickable only if allowed and under its cap. With a cap of 3, two placed
            // of this type and one of an alias type make 3, so the item is disabled and shows 3/3.
            shopItem.Init(_placableUnitData, isEnabled && playerMaxUnits > playerPlacedUnits, playerPlacedUnits, playerMaxUnits, nextUnlockLevelCount, true, OnClick);

            tabsDictionary[_placableUnitData.GetClassification()].m_items.Add(shopItem);
		}
	}

	/// <summary>
	/// Runs any pending refresh first, then checks whether a temporary close can end. Once the
	/// placer is no longer placing, the shop reopens on its last tab and the bought type is queued,
	/// so its refresh runs on the next frame.
	/// </summary>
	public void Update()
	{
		if (m_refreshType != Model.ePlacableUnitType.NONE)
		{
			RefreshItem(m_refreshType);
			m_refreshType = Model.ePlacableUnitType.NONE;
		}

		if (m_shopStateChangedTemporarily && !unitOnMapPlacer.IsCurrencyInBuildingPlacement())
		{
			EnableAndDisableShop(true, null);
			if (m_clickedUnitType != Model.ePlacableUnitType.NONE)
			{
				m_refreshType = m_clickedUnitType;
			}

			m_shopStateChangedTemporarily = false;
			m_clickedUnitType = Model.ePlacableUnitType.NONE;
		}
	}

	/// <summary>
	/// m_clickedUnitType carries the bought type from OnClick to the reopen in Update, and
	/// m_refreshType queues a RefreshItem for the next Update. NONE means nothing is pending.
	/// </summary>
	private Model.ePlacableUnitType m_clickedUnitType = Model.ePlacableUnitType.NONE;
	private Model.ePlacableUnitType m_refreshType = Model.ePlacableUnitType.NONE;
	/// <summary>
	/// Items call this when a hold completes. It ignores clicks while the shop is closed or the
	/// item's button is disabled. If isGems is set it checks sapphires, otherwise coins. When the
	/// cost is covered, it starts placing the unit and hides the shop temporarily; when it is not,
	/// it shows the matching shortage popup and clears the clicked type.
	/// </summary>
	public void OnClick(Model.ePlacableUnitType type, UiShopItem shopItem)
	{
		if (IsShopScreenOpen() == false)
		{
			return;
		}

		m_clickedUnitType = Model.ePlacableUnitType.NONE;
		if (shopItem != null && shopItem.IsEnabled() == true)
		{
			m_clickedUnitType = type;
		}

		if (m_clickedUnitType != Model.ePlacableUnitType.NONE)
		{
			var placableUnitData = FVApplication.instance.m_session.PlacableUnitList.GetPlacableUnitData(m_clickedUnitType);
			bool isGems = false;
			var costOfUnit = placableUnitData.GetUnitPurchaseCost(out isGems);

			if (isGems == true)
	        {
				if (FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(Model.eCurrency.SAPPHIRES, costOfUnit) == false)
				{
					FVApplication.instance.m_session.ShowSapphiresRequriedPopup(costOfUnit);
					m_clickedUnitType = Model.ePlacableUnitType.NONE;
					return;
				}
			}
			else
			{
				if (FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(Model.eCurrency.COINS, costOfUnit) == false)
				{
					FVApplication.instance.m_session.ShowCoinsRequiredPopup(costOfUnit);
					m_clickedUnitType = Model.ePlacableUnitType.NONE;
					return;
				}
			}
			unitOnMapPlacer.CreateAndPlaceANewUnit(m_clickedUnitType);
			EnableAndDisableShop(false, null, true);
		}
	}

	/// <summary>
	/// Hides the panel shown before, shows the one for this classification and remembers it for
	/// reopening. A classification without a tab throws. In a limited tutorial, the panel's scroll
	/// is switched off.
	/// </summary>
	public void ChangePanel(Model.ePlacableUnitClassificationInStore classification)
	{
		if (currentPanel != null)
		{
			previousPanel = currentPanel;
			previousPanel.SetActive(false);
		}

		tabsDictionary[classification].panel.gameObject.SetActive(true);
		currentPanel = tabsDictionary[classification].panel.gameObject;

        if (m_tutorialProperties.IsShopScreenFunctionalityLimited())
        {
            //Hack disable srcreeing
            tabsDictionary[classification].panel.scroll.enabled = false;
        }

		currentPanelIndex = classification;

	}

	#region Touch events

	/// <summary>
	/// A press is consumed only when the shop is open, the touch is unused and state is OnScreen.
	/// </summary>
	public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
	{
		if (IsShopScreenOpen() == false)
		{
			return;
		}

		if (touchData.isUsed == true)
		{
			return;
		}

		if (state != ShopState.OnScreen)
		{
			return;
		}

		touchData.SetAsUsed();
	}

	/// <summary>
	/// Consumes drags while on screen. Otherwise, when the shop is open but OffScreen, as during a
	/// temporary close, it calls SetAsUIPressed(false) and leaves the touch unused.
	/// </summary>
	public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
	{
		if (IsShopScreenOpen() == false)
		{
			return;
		}

		if (touchData.isUsed == true)
		{
			return;
		}

		if (state == ShopState.OnScreen)
		{
			touchData.SetAsUsed();
		}
		else
		{
			touchData.SetAsUIPressed(false);
		}
	}

	public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
	{
		if (IsShopScreenOpen() == false)
		{
			return;
		}

		if (touchData.isUsed == true)
		{
			return;
		}
	}
	#endregion

	/// <summary>
	/// Walks all unit data rather than only the given type, and re-initialises every shop item that
	/// belongs to a tab.
	/// </summary>
	private void RefreshItem(Model.ePlacableUnitType type)
	{
		foreach (Model.FVPlacableUnitData placableUnitData in this.placableUnitData.GetPlacableUnitListData())
		{
            if (tabsDictionary.ContainsKey(placableUnitData.GetClassification()) == false)
            {
                continue;
            }

            UiShopItem shopItem = GetShopItemOfType(placableUnitData.type);
            if (shopItem != null)
            {
                RefreshShopItem(shopItem);
            }
        }
	}

	/// <summary>
	/// Recomputes the counts the same way GenerateShopPanels does and re-runs Init on the existing
	/// item, which keeps its place and its OnClick handler. The assert expects an item that has
	/// already been initialised.
	/// </summary>
	private void RefreshShopItem(UiShopItem shopItem)
	{
		QDebug.Assert(shopItem != null && shopItem.IsInited == true, string.Empty);

		var placableUnitData = this.placableUnitData.GetPlacableUnitData(shopItem.itemType);

        int playerPlacedUnits = 0;
        int playerMaxUnits = 0;
        int nextUnlockLevelCount = -1;

        FVApplication.instance.m_session.m_myPlayerDataAdapter.GetPlacableUnitCounts(placableUnitData.type, ref playerPlacedUnits, ref playerMaxUnits, ref nextUnlockLevelCount);

		playerPlacedUnits = FVApplication.instance.m_session.m_myPlayerDataAdapter.GetPlacedUnitCount(placableUnitData.type);
		if (placableUnitData.AliasTypes != null)
		{
			for (int i = 0; i < placableUnitData.AliasTypes.Length; i++)
			{
				playerPlacedUnits += FVApplication.instance.m_session.m_myPlayerDataAdapter.GetPlacedUnitCount(placableUnitData.AliasTypes[i]);
			}
		}
		// As in GenerateShopPanels, the tutorial restriction is applied here, so a refreshed
		// item stays disabled unless the tutorial permits its type.
		shopItem.Init(placableUnitData, (!m_tutorialProperties.IsShopScreenFunctionalityLimited() || m_tutorialProperties.GetShopScreenPlacableUnitTypeEnabled() == placableUnitData.type) && playerMaxUnits > playerPlacedUnits, playerPlacedUnits, playerMaxUnits, nextUnlockLevelCount, true, OnClick);
    }

    /// <summary>
    /// Searches the tabs in dictionary order and returns the first item whose type matches, or null
    /// when there is none.
    /// </summary>
    private UiShopItem GetShopItemOfType(Model.ePlacableUnitType type)
    {
        foreach (var kvp in tabsDictionary)
        {
            for (int i = 0; i < kvp.Value.m_items.Count; i++)
            {
                if (kvp.Value.m_items[i].itemType == type)
                {
                    return kvp.Value.m_items[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Ignored while a building drop is pending. Otherwise the close path sets state to OffScreen
    /// and runs the close callback.
    /// </summary>
    public void OnScreenClicked()
	{
        if (IsShopScreenWaitingForBuildingDrop() == true)
        {
            return;
        }

		OnShopScreenClosed();

        EnableAndDisableShop(false, null);
    }

    private void OnShopScreenClosed()
    {
        if (IsShopScreenWaitingForBuildingDrop() == true)
        {
            QDebug.Assert(false, "we are closing the shop while its in background ? this is unforgivable :) ");
        }

        state = ShopState.OffScreen;
        if (m_onCloseCallback != null)
        {
            m_onCloseCallback();
        }
    }

    /// <summary>
    /// The shop counts as open while storePanel is active in the hierarchy or while a placement
    /// started from it is still pending.
    /// </summary>
    private bool IsShopScreenOpen()
    {
        return (storePanel.gameObject.activeInHierarchy == true || m_shopStateChangedTemporarily == true);
    }

    /// <summary>
    /// True exactly during a temporary close: the panel is inactive and the flag is set.
    /// </summary>
    private bool IsShopScreenWaitingForBuildingDrop()
    {
        if (storePanel.gameObject.activeInHierarchy == false && m_shopStateChangedTemporarily == true)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Marks the shop off screen and scrolls the tab strip back to its start; root and the panels
	/// are not touched.
	/// </summary>
	public void OnClosing()
	{
		state = ShopState.OffScreen;
		tabScroll.horizontalNormalizedPosition = 0;
	}
}
