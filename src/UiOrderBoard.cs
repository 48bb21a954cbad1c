/*
 * Drives the order board screen: one UiOrderProduct button per order box on a raw-materials tab
 * and a finished-goods tab, toggling orders onto the truck, and shipping them. Loaded orders are
 * kept in m_ordersLoaded. Every load or unload goes through LoadOrder, which updates that list and
 * the button label and then redraws all buttons, because each button's stock count is inventory
 * minus what other loaded orders already claim. Shipping checks the truck delegate and the summed
 * needs, then hands the list to the player data adapter, whose callback rebuilds the board and
 * closes it.
 */
using System;
using System.Collections.Generic;
using Model;
using Q.Utils;
using UnityEngine;
using UnityEngine.Analytics;

public class UiOrderBoard : MonoBehaviour, ITouchReciever
{
	int m_gui_temp_offset;

	bool m_isInited;
	Action m_onbackButtonClicked;
    Delegates.ReturnBoolDelegate m_isTruckReadyDelegate;
    /// <summary>
    /// Order boxes by tab, each inner dictionary keyed by box number; the loops expect the keys 1
    /// to Count.
    /// </summary>
    Dictionary<FVOrderBoardBox.eOrderBoxType, Dictionary<int, FVOrderBoardBox>> m_orderboardBoxes;

	FVPlayerDataAdapter m_playerDataAdapter;
    /// <summary>
    /// Orders currently put on the truck, in load order; read by every button through
    /// GetProductCountExcludingLoadingItems.
    /// </summary>
    List<FVOrderBoardBox> m_ordersLoaded = new List<FVOrderBoardBox>();

	public GameObject productBtn;
	public GameObject rawItemView;
	public GameObject productsView;
	public GameObject noOrderTxt;

	/// <summary>
	/// Set by Init to the first grandchild of each view, so they stay null until Init runs.
	/// </summary>
	[HideInInspector]
	public Transform rawItemParent;
	[HideInInspector]
	public Transform productsParent;

    FVOrderBoardBox.eOrderBoxType m_orderType;

    /// <summary>
    /// Tab label sent to analytics when a shipment completes.
    /// </summary>
    string selectedOrderType;
	// Use this for initialization
	void Start ()
	{
		// Registers for touch events so moves can be marked used while the board is shown (see
		// OnMouseMoved).
		FVApplication.instance.touchEventSender.Register(this, 5);
	}

    /// <summary>
    /// Stores the data sources, finds the button parents, builds the buttons and opens on the
    /// raw-materials tab. It has to run before anything that reads m_orderboardBoxes or the
    /// parents.
    /// </summary>
    public void Init(Dictionary<FVOrderBoardBox.eOrderBoxType, Dictionary<int, FVOrderBoardBox>> orderboardBoxes, FVPlayerDataAdapter playerDataAdapter, Delegates.ReturnBoolDelegate isTruckReadyDelegate, Action onBackButtonClicked)
    {
        m_orderboardBoxes = orderboardBoxes;
        m_playerDataAdapter = playerDataAdapter;
        m_onbackButtonClicked = onBackButtonClicked;
        m_isTruckReadyDelegate = isTruckReadyDelegate;
        
        m_isInited = true;
        rawItemParent = rawItemView.transform.GetChild(0).GetChild(0);
        productsParent = productsView.transform.GetChild(0).GetChild(0);
        ClearAllLoadedOrders();
        PopulateOrderBoard(m_ordersLoaded);
        ResetAndRefresh();
		OnRawTabClick ();
    }

    /// <summary>
    /// Swaps in new data and rebuilds, relying on Init having already found the button parents;
    /// through ResetAndRefresh with no tab it ends on the raw-materials tab.
    /// </summary>
    public void ReInit(Dictionary<FVOrderBoardBox.eOrderBoxType, Dictionary<int, FVOrderBoardBox>> orderboardBoxes, FVPlayerDataAdapter playerDataAdapter, Delegates.ReturnBoolDelegate isTruckReadyDelegate, Action onBackButtonClicked)
    {
        m_orderboardBoxes = orderboardBoxes;
        m_playerDataAdapter = playerDataAdapter;
        m_onbackButtonClicked = onBackButtonClicked;
        m_isTruckReadyDelegate = isTruckReadyDelegate;

        ClearAllLoadedOrders();
        PopulateOrderBoard(m_ordersLoaded);
        ResetAndRefresh();
    }

    /// <summary>
    /// Unloads everything, rebuilds the buttons and shows the given tab. UNKNOWN, the default,
    /// falls back to raw materials, and any other value only trips the assert and leaves the tab
    /// unchanged.
    /// </summary>
    public void ResetAndRefresh(FVOrderBoardBox.eOrderBoxType tab = FVOrderBoardBox.eOrderBoxType.UNKNOWN)
    {
        // Emptying the truck first means the new buttons, which draw their stock counts during
        // Init, are not reduced by stale loaded orders.
        ClearAllLoadedOrders();
        PopulateOrderBoard(m_ordersLoaded);
        if (tab == FVOrderBoardBox.eOrderBoxType.UNKNOWN)
        {
			OnRawTabClick ();
            return;
        }
        if (tab == FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS)
        {
			OnRawTabClick ();
            return;
        }

        if (tab == FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS)
        {
			OnProductTabClick ();
            return;
        }
        QDebug.Assert(false);
    }

    public void OnBackButtonClicked()
    {
        if (m_onbackButtonClicked != null)
        {
            m_onbackButtonClicked();
        }
    }

    public bool IsInited
    {
        get { return m_isInited; }
    }

    #region ORDER HANDLING
	/// <summary>
	/// Destroys the current buttons under both parents and creates one per box, linking each box to
	/// its button with SetCustomData so that LoadOrder and RefreshAllItems can reach it.
	/// </summary>
	public void PopulateOrderBoard(List<FVOrderBoardBox> loadedOrders)
    {
		//		deleting all the menu items first
		DeleteAllMenuItems(rawItemParent);
		DeleteAllMenuItems(productsParent);
        // Box numbers start at 1, and a missing number is skipped after the assert: keys 1, 2 and
        // 4 with Count 3 build boxes 1 and 2 and never reach 4.
        for (int i = 1; i <= m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS].Count; ++i)
        {
            if (!m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS].ContainsKey(i))
            {
                QDebug.Assert(false, "orderboard raw material is empty in box index: " + i);
                continue;
            }
            UiOrderProduct raw_item_placeholder = Instantiate(productBtn).GetComponent<UiOrderProduct>();
            raw_item_placeholder.transform.SetParent(rawItemParent, false);
            FVOrderBoardBox orderBoardBox = m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS][i];
            
			int productInInventory = m_playerDataAdapter.GetProductCountInInventory(orderBoardBox.productList[0].productType);
            QDebug.Assert(orderBoardBox.OrderID > 0 && orderBoardBox.Filter == FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS && orderBoardBox.boxID >= 0 && orderBoardBox.Currency > 0 && orderBoardBox.Points > 0, "Orderboard data for raw materials is not proper");
            // The button reports its box number back through OnRawItemClick and gets its stock
            // from GetProductCountExcludingLoadingItems, so other loaded orders are deducted.
            raw_item_placeholder.Init(i, orderBoardBox, new Action<int>(OnRawItemClick), GetProductCountExcludingLoadingItems);
            orderBoardBox.SetCustomData(raw_item_placeholder);
        }

        // Same construction for finished goods, with clicks routed to OnProductsClick.
        for (int i = 1; i <= m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS].Count; ++i)
        {
            if (!m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS].ContainsKey(i))
            {
                QDebug.Assert(false, "orderboard finished goods is empty in box index: " + i);
                continue;
            }
            UiOrderProduct finished_item_placeholder = Instantiate(productBtn).GetComponent<UiOrderProduct>();
            finished_item_placeholder.transform.SetParent(productsParent, false);
            FVOrderBoardBox orderBoardBox = m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS][i];
            QDebug.Assert(orderBoardBox.OrderID > 0 && orderBoardBox.Filter == FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS && orderBoardBox.boxID >= 0 && orderBoardBox.Currency > 0 && orderBoardBox.Points > 0, "Orderboard data for raw materials is not proper");
            finished_item_placeholder.Init(i, orderBoardBox, new Action<int>(OnProductsClick), GetProductCountExcludingLoadingItems);
            orderBoardBox.SetCustomData(finished_item_placeholder);
        }
    }

    /// <summary>
    /// Walks backwards because each LoadOrder(false) removes the current entry from m_ordersLoaded;
    /// a forward walk would skip elements.
    /// </summary>
    void ClearAllLoadedOrders()
    {
        for (int i = m_ordersLoaded.Count - 1; i >= 0; --i)
        {
            LoadOrder(m_ordersLoaded[i], false);
        }

        m_ordersLoaded.Clear();
    }

    /// <summary>
    /// Single path for loading (Load true) and unloading. The asserts check that the list state
    /// fits the request, the button flag is flipped, and the list is updated before every button is
    /// redrawn, so their stock counts see the new list.
    /// </summary>
    void LoadOrder(FVOrderBoardBox orderboardBox, bool Load)
    {
        if (!Load)
        {
            QDebug.Assert(m_ordersLoaded.Contains(orderboardBox));
        }
        else
        {
            QDebug.Assert(!m_ordersLoaded.Contains(orderboardBox));    
        }

        QDebug.Assert(orderboardBox.GetCustomData() != null);

        if (!Load)
        {

            (orderboardBox.GetCustomData() as UiOrderboardItemBase).MarkAsLoaded(false);
            m_ordersLoaded.Remove(orderboardBox);

        }
        else
        {
            (orderboardBox.GetCustomData() as UiOrderboardItemBase).MarkAsLoaded(true);
            m_ordersLoaded.Add(orderboardBox);
        }

        RefreshAllItems();
    }

    /// <summary>
    /// Redraws every button so its stock count reflects the current m_ordersLoaded; boxes that have
    /// no button yet are skipped.
    /// </summary>
    void RefreshAllItems()
    {
        for (int i = 1; i <= m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS].Count; ++i)
        {

            if (!m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS].ContainsKey(i))
            {
                continue;
            }
            FVOrderBoardBox orderBoardBox = m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS][i];
            if (orderBoardBox != null && orderBoardBox.GetCustomData() != null)
            {
                (orderBoardBox.GetCustomData() as UiOrderProduct).Refresh();
            }
        }

        for (int i = 1; i <= m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS].Count; ++i)
        {
            if (!m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS].ContainsKey(i))
            {
                continue;
            }
            FVOrderBoardBox orderBoardBox = m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS][i];
            if (orderBoardBox != null && orderBoardBox.GetCustomData() != null)
            {
                (orderBoardBox.GetCustomData() as UiOrderProduct).Refresh();
            }
        }
    }

    bool IsOrderLoaded(FVOrderBoardBox order)
    {
        return m_ordersLoaded.Contains(order);
    }

    /// <summary>
    /// Toggles the raw order at the given box number: loads it if it is not loaded, unloads it
    /// otherwise.
    /// </summary>
    public void OnRawItemClick(int index)
    {
        LoadOrder(m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS][index], !IsOrderLoaded(m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS][index]));
    }

    public void OnProductsClick(int index	)
    {
        LoadOrder(m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS][index], !IsOrderLoaded(m_orderboardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS][index]));
    }

    // use this only after populating the player inventory...since inventory controls everything
    int GetProductCountExcludingLoadingItems(eProductType type)
    {

        // Stock comes from the session's player adapter, and every unit claimed by any loaded
        // order's product lines is then subtracted. Example: 10 eggs held, loaded orders need 3
        // and 4 eggs, result 3. The result is not clamped at zero.
        int count = FVApplication.instance.m_session.m_myPlayerDataAdapter.GetInventoryItemQuantity(type);
        // now subtract whatever is loading as
        if (m_ordersLoaded.Count > 0)
        {
            FVOrderBoardBox orderbox = null;
            for (int i = 0; i < m_ordersLoaded.Count; ++i)
            {
                orderbox = m_ordersLoaded[i];
                for (int j = 0; j < orderbox.productList.Length; ++j)
                {
                    if (orderbox.productList[j].productType == type)
                    {
                        count -= orderbox.productList[j].quantity;
                    }
                }
            }
        }

        return count;
    }
	#endregion

    /// <summary>
    /// Refuses while the truck delegate says it is not ready or when nothing is loaded; otherwise
    /// it checks the summed needs against the inventory before completing.
    /// </summary>
    public void OnShipButtonClicked()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        
        if (!m_isTruckReadyDelegate())
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Truck is not ready yet. Kindly wait for it to come back", 5f);
            return;
        }
        if (m_ordersLoaded.Count > 0)
        {
            // see if found in inventory
            Dictionary<eProductType, int> totalProductNeeded = new Dictionary<eProductType, int>();
            // Needs are summed per product type across loaded orders because orders sharing a
            // product must be covered together: orders needing 2 and 3 milk require 5 held, even
            // if each alone would fit.
            FVOrderBoardBox orderbox = null;
            for (int i = 0; i < m_ordersLoaded.Count; ++i)
            {
                orderbox = m_ordersLoaded[i];
                for (int j = 0; j < orderbox.productList.Length; ++j)
                {
                    if (totalProductNeeded.ContainsKey(orderbox.productList[j].productType))
                    {
                        totalProductNeeded[orderbox.productList[j].productType] += orderbox.productList[j].quantity;
                    }
                    else
                    {
                        totalProductNeeded[orderbox.productList[j].productType] = orderbox.productList[j].quantity;
                    }
                }
            }

            foreach (var needed in totalProductNeeded)
            {
                if (!m_playerDataAdapter.DoIHaveThisInInventory(needed.Key, needed.Value))
                {
                    QDebug.Assert(false, "We should not come here ");
                    FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Not enough products in Barn", 2f);
                    return;
                }
            }

            // OnOrdersDeliveredCallback runs when the adapter reports back; the shipped event is
            // raised once this call returns.
            m_playerDataAdapter.MarkOrderboardBoxAsCompleted(m_ordersLoaded, OnOrdersDeliveredCallback);
            
            Delegates.FVDelegatesAndEvents.OnTruckShipmentShipped();
        }
        else
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Truck is empty", 2f);
        }
    }

    /// <summary>
    /// Logs the tab label, rebuilds on the tab that was showing so the next orders appear, then
    /// closes the board through the back callback.
    /// </summary>
    private void OnOrdersDeliveredCallback()
    {
		FVApplication.instance.analyticsController.OnOrderShipped(selectedOrderType);
        //we refresh stuff for the current tab. so that we show the next orders properly
        ResetAndRefresh(m_orderType);

        OnBackButtonClicked();
    }

    /// <summary>
    /// Switches the views, remembers the tab for refreshes and analytics, and shows the empty-board
    /// text when no buttons are parented.
    /// </summary>
    public void OnRawTabClick()
    {
        selectedOrderType = "RawItems Box";
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        m_orderType = FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS;
        rawItemView.SetActive(true);
        productsView.SetActive(false);
        if (rawItemParent.childCount > 0)
        {
            noOrderTxt.SetActive(false);
        }
        else
        {
            noOrderTxt.SetActive(true);
        }
    }

    /// <summary>
    /// Mirror of OnRawTabClick for finished goods.
    /// </summary>
    public void OnProductTabClick()
    {
        selectedOrderType = "Products Box";
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        m_orderType = FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS;
        rawItemView.SetActive(false);
        productsView.SetActive(true);
        if (productsParent.childCount > 0)
        {
            noOrderTxt.SetActive(false);
        }
        else
        {
            noOrderTxt.SetActive(true);
        }
    }
	#region ITouchReciever implementation

	public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }
    }

	/// <summary>
	/// While the board is active, every valid move is marked used; presses and releases are left as
	/// they are.
	/// </summary>
	public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
	{
        if (touchData.isInValid)
        {
            return;
        }
		if (this.gameObject.activeSelf) {
			touchData.SetAsUsed ();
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

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the children still count under
	/// parent until then.
	/// </summary>
	public void DeleteAllMenuItems(Transform parent)
	{
		foreach (Transform child in parent) {
			// now destro the button or whatever
			Destroy (child.gameObject);
		}
	}
}
