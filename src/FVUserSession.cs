/*
 * Holds one user's session on the map, for the local player or another user, and owns the map-side
 * helpers: the placed-unit manager, touch placer, click listener, map adapter and two trucks.
 * Loading works as a step machine. LoadSelf sets the loading flag, then repeated LoadUpdate calls
 * each do one step and return false until the player data, map, inventory, market and avatar have
 * arrived and every helper exists; only then may Update drive them each frame. The constructor
 * subscribes to global placement, shipment, upgrade and click events, and DeInit removes them
 * once. The session also derives barn capacity from the barn's level and handles taps on units and
 * on inaccessible map regions.
 */
using System;
using Model;
using UnityEngine;
using View;
using Q.Utils;

public class FVUserSession
{

    FVPlacedUnitAndMapAdapter m_placedUnitAndMapAdapter;
    FVTruck m_truck;
    FVGreedyAdsTruck m_AdTruck;
    FVClickableObjectListener m_clickableObjectListener;
    FVUnitOnMapPlacer m_unitOnMapPlacer;
    FVPlacedUnitManager m_placedUnitManger;
    public readonly string UserID;
    public readonly bool IsThisMe;
    private bool m_loading = true;
    /// <summary>
    /// These start true, so a session given existing player data skips the waits. LoadUpdate sets
    /// them false only when it creates the player data itself, and each load callback sets its own
    /// flag back.
    /// </summary>
    private bool m_marketLoaded = true;
    private bool m_mapLoaded = true;
	private bool m_avatarLoaded = true;
    private bool m_inventoryLoaded = true;

    FVPlayerDataAdapter m_playerData;

    /// <summary>
    /// Set by SaveSelf, and only for the local player.
    /// </summary>
    bool m_isBusy = false;

    FVGPSession m_mainSession;

    System.Action m_onProfileLoadingStarted;
    System.Action m_onProfileLoadingCompleted;
    /// <summary>
    /// Makes DeInit run its unsubscribe and teardown once, whether it is called directly or from
    /// the finalizer.
    /// </summary>
    bool isDeInited = false;

    /// <summary>
    /// Last unit given OnSelected, kept so it can be deselected when a different unit or nothing is
    /// clicked.
    /// </summary>
    FVUnitOnMap m_previousUnitSelected;

    FVMapRegion highlightedRegion;

    int m_barnCapacity;
    int m_nextLevelBarnCapacity;

    public bool IsLoading { get { return m_loading; } }
    public bool IsBusy { get { return m_isBusy; } }

    public FVPlacedUnitAndMapAdapter placedUnitAndMapAdapter
    {
        get
        {
            return m_placedUnitAndMapAdapter;
        }
    }

    public FVTruck truck
    {
        get {
            return m_truck;
        }
    }

    public FVGreedyAdsTruck adTruck
    {
        get {
            return m_AdTruck;
        }
    }

    public FVUnitOnMapPlacer UnitOnMapPlacer
    {
        get {
            return m_unitOnMapPlacer;
        }
    }

    public FVPlacedUnitManager PlacedUnitManager
    {
        get {
            return m_placedUnitManger;
        }
    }

    public FVPlayerDataAdapter PlayerData
    {
        get
        {
            return m_playerData;
        }
    }

    public FVUserSession(string userID, bool isThisMe, FVGPSession mainSession, System.Action onProfileLoadingStarted, System.Action onProfileLoadingCompleted, FVPlayerDataAdapter playerprofile)
    {
        UserID = userID;
        IsThisMe = isThisMe;
        m_mainSession = mainSession;
        m_onProfileLoadingStarted = onProfileLoadingStarted;
        m_onProfileLoadingCompleted = onProfileLoadingCompleted;
        m_playerData = playerprofile;
        // Supplied player data is refreshed at once; null makes LoadUpdate create the player data
        // and start its loads.
        if (m_playerData != null)
            m_playerData.Refresh();

        Delegates.FVDelegatesAndEvents.OnNewUnitPlacedOnMap_Event += OnNewPlacableUnitPlaced;
        Delegates.FVDelegatesAndEvents.OnTruckShipmentShipped_Event += OnTruckShipmentStarted;
        Delegates.FVDelegatesAndEvents.OnBuildingUpgraded_Event += OnBuildingUpgraded;
        // Both handlers share the click event: one handles the clicked unit, the other handles
        // taps on empty cells and regions.
        Delegates.FVDelegatesAndEvents.eventOnPlacedUnitClicked_Event += OnPlacableUnitClicked;
        Delegates.FVDelegatesAndEvents.eventOnPlacedUnitClicked_Event += OnMouseClickAction;
        QDebug.Assert(m_onProfileLoadingCompleted != null && m_onProfileLoadingStarted != null);
    }

	/// <summary>
	/// After an explicit DeInit, the isDeInited flag turns this call into a no-op.
	/// </summary>
	~FVUserSession()
	{
		DeInit();
	}

    public void DeInit()
    {
        if (isDeInited)
            return;

        Delegates.FVDelegatesAndEvents.OnNewUnitPlacedOnMap_Event -= OnNewPlacableUnitPlaced;
        Delegates.FVDelegatesAndEvents.OnTruckShipmentShipped_Event -= OnTruckShipmentStarted;
        Delegates.FVDelegatesAndEvents.OnBuildingUpgraded_Event -= OnBuildingUpgraded;
        Delegates.FVDelegatesAndEvents.eventOnPlacedUnitClicked_Event -= OnPlacableUnitClicked;
        Delegates.FVDelegatesAndEvents.eventOnPlacedUnitClicked_Event -= OnMouseClickAction;

        isDeInited = true;

        // Each helper is torn down only if loading got far enough to create it; the trucks are
        // also released.
        if (m_placedUnitManger != null) m_placedUnitManger.Clear();
        if (m_unitOnMapPlacer != null) m_unitOnMapPlacer.DeInit();
        if (m_clickableObjectListener != null) m_clickableObjectListener.DeInit();
        if (m_placedUnitAndMapAdapter != null) m_placedUnitAndMapAdapter.DeInit();

        if (m_truck != null) m_truck.DeInit();
        m_truck = null;

        if (m_AdTruck != null) m_AdTruck.DeInit();
        m_AdTruck = null;

        m_mainSession.GridSettings.Clear();
    }

    public void LoadSelf()
    {
        m_loading = true;
        // Only raises the started callback; the loading itself happens in later LoadUpdate calls.
        m_onProfileLoadingStarted();
    }

    public void SaveSelf()
    {
        if (!IsThisMe)
            return;
        m_isBusy = true;
    }

    public void Update()
    {
        // Update must not be called until LoadUpdate has returned true; before that it asserts and
        // does nothing.
        if (m_loading)
        {
            QDebug.Assert(false);
            return;
        }

        m_unitOnMapPlacer.Update();
        m_clickableObjectListener.Update();
        m_placedUnitManger.Update();
        m_placedUnitAndMapAdapter.Update();
        m_playerData.Update();
        m_truck.Update();
        m_AdTruck.Update();
    }

    /// <summary>
    /// Each call advances at most one step and returns false until loading is done, so the caller
    /// must keep calling it every frame. Example: with no player data, the first call starts the
    /// loads. Later calls pump player data until everything arrives, then one call each builds the
    /// unit manager, placer, click listener and map adapter, and the next starts the map load. Once
    /// loaded, every call just resumes touch events and returns true.
    /// </summary>
    public bool LoadUpdate()
    {
        if (m_loading)
        {
            if (m_playerData == null)
            {
                m_mapLoaded = false;
                m_inventoryLoaded = false;
                m_marketLoaded = false;
				m_avatarLoaded = false;
				m_playerData = new FVPlayerDataAdapter(UserID, FVApplication.instance.m_references.m_serverData, IsThisMe);
                m_playerData.LoadMap(OnMapLoaded);
				m_playerData.LoadMyMarket(OnMarketLoaded);
				// The avatar is requested only after the user data has finished loading.
				m_playerData.LoadUserData(() => 
				{
					m_playerData.LoadAvatarOfUser();
				});
                // Other users' inventories come from the guest loader; both loaders report to the
                // same callback.
                if ( IsThisMe )
                    m_playerData.LoadInventory(OnInventoryLoaded);
                else
                    m_playerData.LoadGuestInventory(OnInventoryLoaded);
                return false;
            }

            // The avatar is checked directly on the loaded user data rather than through
            // m_avatarLoaded. While waiting, player data is updated so its loads can progress.
            if ( !m_mapLoaded || !m_inventoryLoaded || !m_marketLoaded || m_playerData.m_playerData.m_userData.Avatar == null)
            {
                m_playerData.Update();
                return false;
            }

            // Order matters: the placer and map adapter are built on the unit manager, and
            // PostInit and LoadPlayerMap run only after the adapter is initialised.
            if (m_placedUnitManger == null)
            {
               

                m_placedUnitManger = new FVPlacedUnitManager(m_mainSession.GridSettings, m_mainSession.PlacableUnitList, m_playerData, m_mainSession.GetProduct, m_mainSession.CollectCompletedProduct, m_mainSession.AddProductToProductionQueue);
                return false;
            }

            if (m_unitOnMapPlacer == null)
            {
                m_unitOnMapPlacer = new FVUnitOnMapPlacer(m_mainSession.Map, m_placedUnitManger);
                return false;
            }

            if (m_clickableObjectListener == null)
            {
                m_clickableObjectListener = new FVClickableObjectListener(m_mainSession.camera.mainCamera);
                return false;

            }

            if (m_placedUnitAndMapAdapter == null)
            {
                m_placedUnitAndMapAdapter = new FVPlacedUnitAndMapAdapter();
                m_placedUnitAndMapAdapter.Init(m_mainSession.Map, m_placedUnitManger);
                return false;
            }
            
            if (m_placedUnitManger.IsMapLoaded == false)
            {
                m_placedUnitManger.PostInit(m_mainSession.Map.GroundTransform, m_mainSession.Map.DimentionsOfUnitGlobally);
                m_placedUnitManger.LoadPlayerMap();
                return false;
            }

            // The truck is created on one call and then polled through its own LoadUpdate until it
            // reports ready; the ad truck follows the same pattern, but only after that.
            if (m_truck == null || !m_truck.LoadUpdate())
            {
                if (m_truck == null)
                {
                    m_truck = new FVTruck(m_mainSession.Map, m_playerData, m_mainSession.ordersSettings);
                }
                return false;
            }
            if (m_AdTruck == null || !m_AdTruck.LoadUpdate())
            {
                if (m_AdTruck == null)
                {
                    m_AdTruck = new FVGreedyAdsTruck(m_mainSession.Map, m_playerData, m_mainSession.ordersSettings);
                }
                return false;
            }

            // OnLoadingCompleted runs before m_loading is cleared, so the completed callback fires
            // while IsLoading is still true.
            OnLoadingCompleted();
            m_loading = false;
            QDebug.Log("User session loading complete", 10);
        }

        // Reached on every call after loading, re-enabling touch events each time.
        FVApplication.instance.touchEventSender.PauseTouchEvents(false);
        return true;

    }

    public bool IsTruckReady()
    {
        return m_truck.IsTruckReadyToDeliver();
    }

    public bool IsRegionPurchased(int regionID)
    {
        return m_playerData.m_playerData.IsRegionPurchased(regionID);
    }

    public bool IsRegionUnlocked(int regionID)
    {
        return PlayerData.GetCurrentLevel.IsRegionUnlocked(regionID);
    }

    void OnTruckShipmentStarted()
    {
        m_truck.DeliverShipment();
    }

    void OnNewPlacableUnitPlaced(FVUnitOnMap newUnit)
    {
        // Units for which CanWeBuyThisWithSC is true are recorded as bought with coins; all others
        // with sapphires.
        var cur = newUnit.m_placableUnitData.CanWeBuyThisWithSC() ? eCurrency.COINS : eCurrency.SAPPHIRES;
        PlayerData.CreateNewMapBuilding(newUnit.m_placedUnitPlayerData, cur);
    }

    void OnMapLoaded()
    {
        m_mapLoaded = true;
    }
    
    void OnMarketLoaded()
    {
        m_marketLoaded = true;
    }

    void OnInventoryLoaded()
    {
        m_inventoryLoaded = true;
    }

    /// <summary>
    /// Called once, at the end of LoadUpdate, when the unit manager that RefreshBarnCapacity needs
    /// already exists.
    /// </summary>
    void OnLoadingCompleted()
    {
        m_playerData.PostInit(FVApplication.instance.m_session.ProductDataList);
        RefreshBarnCapacity();
        m_onProfileLoadingCompleted();
    }

    /// <summary>
    /// Capacity comes from the storage data for the barn's level. The next-level figure uses level
    /// + 1 while below the maximum and repeats the current value at the maximum. Example: a level 3
    /// barn with max 5 reads levels 3 and 4, while a level 5 barn reads level 5 twice. Without a
    /// barn, the values for levels 1 and 2 are used.
    /// </summary>
    public void RefreshBarnCapacity()
    {
        FVUnitOnMap barnUnit = m_placedUnitManger.GetBarn();
        if(barnUnit != null)
        {
            m_barnCapacity = m_mainSession.storageData.GetLevelProperties(barnUnit.m_placedUnitPlayerData.GetLevel()).barnCapacity;
            if (barnUnit.m_placableUnitData.GetMaxLevelCount() > barnUnit.m_placedUnitPlayerData.GetLevel())
                m_nextLevelBarnCapacity = m_mainSession.storageData.GetLevelProperties(barnUnit.m_placedUnitPlayerData.GetLevel() + 1).barnCapacity;
            else
                m_nextLevelBarnCapacity = m_barnCapacity;
        }
        else
        {
            m_barnCapacity = m_mainSession.storageData.GetLevelProperties(1).barnCapacity;
            m_nextLevelBarnCapacity = m_mainSession.storageData.GetLevelProperties(2).barnCapacity;
        }
    }

    /// <summary>
    /// Upgrades by object id without a completion callback; capacity is refreshed afterwards
    /// through the building-upgraded event. With no barn it asserts.
    /// </summary>
    public void DoUpgradeBarn( eCurrency currency)
    {
        FVUnitOnMap barnUnit = m_placedUnitManger.GetBarn();
        if (barnUnit != null)
            m_playerData.UpgradeBuilding(barnUnit.m_placedUnitPlayerData.objectId, currency, null);
        else
            QDebug.Assert(false);
    }

    void OnBuildingUpgraded()
    {
        RefreshBarnCapacity();

        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Awesome. The building is Upgraded. Now you have more room to produce", 5, false);
    }

    /// <summary>
    /// The previous selection is deselected before any early return, so a null or blocked click
    /// still deselects it. m_previousUnitSelected is replaced only when a unit actually gets
    /// selected.
    /// </summary>
    public void OnPlacableUnitClicked(FVUnitOnMap unitClicked)
    {
        if (m_previousUnitSelected != unitClicked && m_previousUnitSelected != null)
        {
            m_previousUnitSelected.OnUnSelected();
        }

        if (unitClicked == null)
            return;

        if (m_mainSession.AreAllBuildingsUnselectable())
            return;

        // When only some buildings are unselectable, market stalls are the only units that still
        // respond.
        if (
            (m_mainSession.AreOnlySomeBuildingsUnSelectable() &&
            unitClicked != null )
            &&
            (
            unitClicked.GetType() != ePlacableUnitType.MARKET_STALL )
            )
        {
            return;
        }
        //Process feedback for if any
        if (unitClicked.IsThereAnyFeedbackUIToProcess())
        {
            unitClicked.ProcessAnyFeedbackUI();
            return;
        }

        // Both scarecrow types show their expiry timer instead of being selected.
        if ( unitClicked.m_placableUnitData.type == ePlacableUnitType.SCARE_CROW ||
             unitClicked.m_placableUnitData.type == ePlacableUnitType.SCARE_CROW_)
        {
            m_mainSession.Uimanager.m_userHUDOptionsController.ShowScareCrowTimer(unitClicked.m_placedUnitPlayerData.expiresAtUTC);

            return;
        }

        unitClicked.OnSelected();
        m_previousUnitSelected = unitClicked;
        // A tap collects the first completed item only if its full production quantity fits in the
        // barn; otherwise the barn-full popup shows. A unit that is not ready opens its UI
        // instead.
        if (unitClicked.IsReadyToCollect() && unitClicked.CanCollectProductOnTap() )
        {
            FVProductData productOfUnitCompleted = m_mainSession.GetProduct(unitClicked.m_placedUnitPlayerData.completedItems[0]);
            int count = productOfUnitCompleted.GetProductionQuantity();
            if (!FVApplication.instance.m_session.CanAddProductToBarn(count))
             {
                FVApplication.instance.m_session.ShowBarnFullPopup();
                return;
            }


            unitClicked.CheckFeedbackAndCollectFirstCompletedProduct();
        }
        else
        {
            m_mainSession.Uimanager.OnPlacableUnitClicked(unitClicked);
        }
    }

    /// <summary>
    /// Any highlighted region is cleared on every click, even when buildings are locked. A tap on
    /// an inaccessible cell whose region ID is not -1 highlights that region again. A second
    /// confirmed tap, checked with a 2-second argument, opens the region popup; otherwise a hint
    /// asks for another click.
    /// </summary>
    private void OnMouseClickAction(FVUnitOnMap unitClicked)
    {
        if (highlightedRegion != null)
        {
            HighlightRegion(null);
        }

        if (m_mainSession.AreAllBuildingsUnselectable() ||
            m_mainSession.AreAllBuildingsLocked())
        {
            return;
        }

        if (unitClicked == null && m_placedUnitAndMapAdapter.currentGridUnit != null)
        {
            if (m_placedUnitAndMapAdapter.currentGridUnit.IsAccessible)
            {

            }
            else if (m_placedUnitAndMapAdapter.currentGridUnit.GetRegionID() != -1)
            {
                if (m_playerData.GetCurrentLevel.IsRegionUnlocked(m_placedUnitAndMapAdapter.currentGridUnit.GetRegionID()))
                {
                    QDebug.Log("Area is unlocked. Can be purchased", 2);

                    var mapRegion = m_mainSession.GridSettings.GetRegion(m_placedUnitAndMapAdapter.currentGridUnit.GetRegionID());
                    HighlightRegion(mapRegion);

                    // The confirmation key is the region ID offset by 9999, giving each region its
                    // own key.
                    if (FVUtilities.IsDoubleTapConfirmationed(9999+ m_placedUnitAndMapAdapter.currentGridUnit.GetRegionID(), 2f))
                    {
                        m_mainSession.Uimanager.ShowRegionPopup(mapRegion, false);
                    }
                    else
                    {
                        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Click once again to purchase region !!", 2.0f,true);
                    }
                }
                else
                {
                    // Searches later levels for the first one that unlocks this region, e.g.
                    // levels 5, 6 and on at level 4; -1 goes to the popup if none is found.
                    int levelToUnlock = -1;
                    for (int i = m_playerData.GetCurrentLevel.LevelNumber + 1; i < FVApplication.instance.m_references.m_serverData.LevelPropertyData.Keys.Count; i++)
                    {
                        if (FVApplication.instance.m_references.m_serverData.LevelPropertyData[i].IsRegionUnlocked(m_placedUnitAndMapAdapter.currentGridUnit.GetRegionID()))
                        {
                            levelToUnlock = i;
                            break;
                        }
                    }

                    QDebug.Log("Area is locked. Cant be purchased", 2);

                    var mapRegion = m_mainSession.GridSettings.GetRegion(m_placedUnitAndMapAdapter.currentGridUnit.GetRegionID());
                    HighlightRegion(mapRegion);
                    if (FVUtilities.IsDoubleTapConfirmationed(9999 + m_placedUnitAndMapAdapter.currentGridUnit.GetRegionID(), 2f))
                    {
                        m_mainSession.Uimanager.ShowRegionPopup(mapRegion, true, levelToUnlock);
                    }
                    else
                    {
                        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Click once again to purchase region !!", 2.0f,true);
                    }
                }
            }
        }
    }

    public void OnReady()
    {
    }

    /// <summary>
    /// Keeps at most one region highlighted; passing null only clears the current one.
    /// </summary>
    void HighlightRegion( FVMapRegion region)
    {
        if (highlightedRegion != null)
        {
            highlightedRegion.ShowHighlight(false);
        }

        highlightedRegion = region;

        if(highlightedRegion != null)
        {
            highlightedRegion.ShowHighlight(true);
        }
    }

    public int BarnUsageCount
    {
        get
        {
            return m_playerData.m_playerData.inventoryItemCount;
        }
    }

    public int BarnCapacity
    {
        get
        {
            return m_barnCapacity;
        }
    }

    public int NextLevelBarnCapacity
    {
        get
        {
            return m_nextLevelBarnCapacity;
        }
    }

    /// <summary>
    /// The barn counts as full at or above capacity, not only when it is over.
    /// </summary>
    public bool IsBarnFull()
    {
        if (BarnUsageCount >= BarnCapacity)
            return true;

        return false;
    }

    /// <summary>
    /// Example: with usage 48 and capacity 50, adding 2 fits (50) but adding 3 does not (51).
    /// </summary>
    public bool CanIAddToBarn(int count)
    {
        if (BarnUsageCount + count > BarnCapacity)
            return false;

        return true;
    }

    /// <summary>
    /// Integer percentage rounded down, e.g. 45 items in a barn of 150 gives 4500 / 150 = 30.
    /// </summary>
    public int GetPercentageOfBarnCapacity()
    {
        int percentage = ((BarnUsageCount * 100) / BarnCapacity);

        return percentage;
    }

    public int GetBarnCapacity()
    {
        return BarnCapacity;
    }

    public int GetNextLevelBarnCapacity()
    {
        return m_nextLevelBarnCapacity;
    }
}
