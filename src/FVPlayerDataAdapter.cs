/*
 * Keeps one player's game state in step with a remote service. It holds the player data model and
 * wraps each server call (prefs, own market, map, inventory, order board, user profile, currency
 * purchases). Each wrapper raises a busy flag while its call is pending and clears it in the
 * completion handler. Most completion handlers reload user data or inventory before invoking the
 * caller's callback, so callers see refreshed state. Update runs each frame: for the local player
 * only, and only when nothing is busy, it saves dirty inventory and map units on timers, and it
 * reports locally produced items once a second. Inventory edits are applied locally first and sent
 * later by the dirty saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// One instance exists per user, local or viewed. Most pending operations keep their callback in a
/// single field, so starting a second operation of the same kind before the first finishes replaces
/// the stored callback. LoadInventory and LoadUserData instead queue callbacks on an event and
/// merge overlapping requests into one.
/// </summary>
public class FVPlayerDataAdapter
{
    /// <summary>
    /// Sent as the user key in every service call made by this class.
    /// </summary>
    public readonly string UserID;                               //no need to save
    /// <summary>
    /// True only for the logged-in player; it gates the Update timers, prefs, inventory loading and
    /// the crop upgrade request.
    /// </summary>
    public readonly bool IsThisMe = false;

    /// <summary>
    /// Shared model that every load handler writes into and every local inventory, map and market
    /// edit changes.
    /// </summary>
    public Model.FVPlayerData m_playerData = new Model.FVPlayerData();  //Save this

    /// <summary>
    /// Source of per-level properties: LevelPropertyData is indexed by user level, and
    /// maxLevelPropertyData gives the top-level caps.
    /// </summary>
    Model.FVServerData m_serverData;
    /// <summary>
    /// Assigned only by PostInit; the recipe methods dereference it, so PostInit must run before
    /// any of them is used.
    /// </summary>
    Model.FVProductDataList m_productList;

    /// <summary>
    /// Null until the first successful user data load; IsProductUnlocked, CanPlaceThisPlacableUnit
    /// and GetPlacableUnitCounts dereference it.
    /// </summary>
    Model.FVLevelPropertyData m_currentLevelData;               //refreshed based on user level whenever new user data is downloaded
    Model.FVLevelPropertyData m_maxLevelData;

    //prefs
    bool m_savingPrefs = false;
    bool m_loadingPrefs = false;

    //market
    bool m_loadingMyMarket;
    /// <summary>
    /// m_purchasingFromMarket is also raised by DeleteFromMarket and ClaimMyMarketRewards, so all
    /// three share one busy state.
    /// </summary>
    bool m_sellingToMyMarket;
    bool m_purchasingFromMarket;
    System.Action m_onPurchaseFromMarketCompleted;
    System.Action m_onSellingMarketCompleted;
    System.Action m_onClaimMyMarketRewardsCompleted;
    System.Action m_onLoadingMyMarketCompleted;

    //map
    bool m_loadingMap = false;
    bool m_savingMap = false;
    System.Action m_onSavingMapCompleted;
    System.Action m_onLoadingMapCompleted;
    System.Action m_onMapRegionPurchasedCallback;
    System.Action m_onBuildingUpgradeCallback;
    System.Action m_onProductUpgradeCallback;
    /// <summary>
    /// Remembers which unit is being upgraded, because the completion handler receives only the raw
    /// response and must find the unit again after the user data refresh.
    /// </summary>
    int m_upgradeBuildingID = -1;
    System.Action m_onCropUpgradeRefreshCallback;

    //inventory
    bool m_loadingInventory = false;
    bool m_savingInventory = false;
    bool m_savingDirtyInventory = false;
    System.Action<bool> m_onPurchaseProductCompleted;
    System.Action<bool> m_onProductInstantlyProducedCallback;
    /// <summary>
    /// Running total per product type of positive additions since the last report, e.g. adding 2
    /// then 3 wheat inside one second gives a single entry of 5.
    /// </summary>
    Dictionary<Model.eProductType, int> m_recentlyProducedItems = new Dictionary<Model.eProductType, int>();

    //orderboard
    bool m_loadingMyOrderboard = false;
    bool m_savingMyOrderboard = false;
    int m_loadingOrderBoardCount = 0;
    System.Action m_onSavingMyOrderboardCompleted;
    System.Action m_onLoadingMyOrderboardCompleted;
    System.Action<object> m_onCollectMyOrderboardRewardsCompleted;
    /// <summary>
    /// Set by MarkOrderboardBoxAsCompleted, which asserts it is null beforehand.
    /// </summary>
    List<Model.FVOrderBoardBox> m_temp_completedOrders;

    //user data
    bool m_loadingUserData = false;

    //In-APP
    bool m_iapCallInProgress;
    System.Action m_purchasingSapphiresCallback;
    System.Action m_purchasingGoldCallback;

    //temp
    object m_temp_MapUnitsLoaded;
    object m_temp_inventoryItemsLoaded;
    object m_temp_MyMarketUnitsLoaded;

    //update
    float m_updateServerAboutProducedItemsTimer = 1.0f;
    /// <summary>
    /// Both map timers count down only on idle frames of the local player; see Update.
    /// </summary>
    float m_mapDirtyUpdateTimer = 0.0f;
    float m_mapCompleteSaveRefreshTimer = 0.0f;

    readonly float MapCompleteSaveRefreshTime;
    readonly float MapDirtyUpdateRefreshTime;

    /// <summary>
    /// Sets a 60-second full inventory refresh and a 5-second dirty save interval, and starts both
    /// timers full, so the first dirty save comes about 5 seconds into Update and the first full
    /// refresh about 60 seconds in.
    /// </summary>
    public FVPlayerDataAdapter(string userID, Model.FVServerData serverData, bool isThisMe)
    {
        UserID = userID;
        IsThisMe = isThisMe;
        m_serverData = serverData;
        MapCompleteSaveRefreshTime = 1 * 60;
        MapDirtyUpdateRefreshTime = 5;
        m_mapCompleteSaveRefreshTimer = MapCompleteSaveRefreshTime;
        m_mapDirtyUpdateTimer = MapDirtyUpdateRefreshTime;
        // Creates the user data with the ID up front, so the ID can be read before the first
        // server load completes.
        m_playerData.m_userData = new Model.FVUserData(userID);
        m_playerData.InitOrderBoard();
    }

    /// <summary>
    /// Must be called before any recipe or ingredient method, which read the product list set here.
    /// </summary>
    public void PostInit(Model.FVProductDataList productList)
    {
        m_productList = productList;
    }

    /// <summary>
    /// Empties placed units and both inventory collections (the list and the type-keyed
    /// dictionary), then recounts. Only local state changes; nothing is sent to the server.
    /// </summary>
    public void Clear()
    {
        m_playerData.m_allPlacedUnits.Clear();
        m_playerData.m_allInventoryItemsList.Clear();
        m_playerData.m_AllInventoryItemsSorted.Clear();
        m_playerData.RefreshInventoryCount();
    }

    /// <summary>
    /// Starts both loads at once without chaining them, so they run in parallel and either may
    /// finish first.
    /// </summary>
    public void Refresh()
    {
        RefreshInventory(null);
        RefreshUserData(null);
    }

    public void RefreshUserData(Action callback = null)
    {
        LoadUserData(callback);
    }

    /// <summary>
    /// Saves pending local inventory changes before reloading, because a reload sets quantities
    /// from the server and would replace unsaved counts. The order board reload starts at once and
    /// does not wait for the inventory chain.
    /// </summary>
    public void RefreshOnLevelUp()
    {
        SaveDirtyInventory( () => {
            RefreshInventory();
        });

        LoadFullOrderboard(null);
    }

    public void RefreshInventory(Action callback = null)
    {
        LoadInventory(callback);
    }

    /// <summary>
    /// Map and inventory timers tick only on idle frames of the local player, so the intervals
    /// measure idle time, not wall time.
    /// </summary>
    public void Update()
    {
        if(IsBusy == false && IsThisMe)
        {
            //check for complete inventory and map save
            m_mapCompleteSaveRefreshTimer -= Time.deltaTime;
            m_mapDirtyUpdateTimer -= Time.deltaTime;

            if (IsBusy == false)
            {
                if (m_mapCompleteSaveRefreshTimer < 0)
                {
                    // The timer is reset before the save starts, so a slow save cannot retrigger
                    // this branch on the next frame.
                    m_mapCompleteSaveRefreshTimer = MapCompleteSaveRefreshTime;

                    // Full cycle: push dirty items, then reload the whole inventory from the
                    // server.
                    SaveDirtyInventory(() =>
                    {
                        LoadInventory();
                    });
                }

                // IsBusy is checked again because the 60-second branch may have just raised
                // m_savingDirtyInventory. In that case this branch is skipped, its timer stays
                // negative, and it fires on the next idle frame.
                if (IsBusy == false && m_mapDirtyUpdateTimer < 0)
                {
                    m_mapDirtyUpdateTimer = MapDirtyUpdateRefreshTime;

                    SaveDirtyInventory(null);
                    SaveDirtyMap();
                }
            }
        }

        // Produced-item reports run whether or not a call is pending.
        if (IsThisMe)
        {
            m_updateServerAboutProducedItemsTimer -= Time.deltaTime;
            if (m_updateServerAboutProducedItemsTimer < 0)
            {
                m_updateServerAboutProducedItemsTimer = 1.0f;
                InformAboutRecentlyProducedItems();
            }
        }

        QDebug.Assert(!m_loadingMap || !m_savingMap);
    }

    #region BusyFlags
    /// <summary>
    /// True while any of the seven kinds of call is pending; Update uses it to hold off periodic
    /// saves.
    /// </summary>
    public bool IsBusy
    {
        get{ return IsBusyWithMap || IsBusyWithInventory || IsBusyWithMarket || IsBusyWithUserData || IsBusyWithOrderBoard || IsBusyWithIAPCalls || IsBusyWithPrefs; }
    }
    public bool IsBusyWithMap
    {
        get { return m_loadingMap || m_savingMap; }
    }
    public bool IsBusyWithInventory
    {
        get { return m_loadingInventory || m_savingInventory || m_savingDirtyInventory; }
    }
    public bool IsBusyWithMarket
    {
        get { return m_loadingMyMarket || m_sellingToMyMarket || m_purchasingFromMarket; }
    }
    public bool IsBusyWithUserData
    {
        get { return m_loadingUserData; }
    }
    public bool IsBusyWithOrderBoard
    {
        get { return m_loadingMyOrderboard || m_savingMyOrderboard; }
    }
    public bool IsBusyWithIAPCalls
    {
        get { return m_iapCallInProgress; }
    }
    #endregion

    #region UserData
    /// <summary>
    /// Same object as m_playerData.m_userData, which OnUserDataLoaded refreshes.
    /// </summary>
    public Model.FVUserData m_userData
    {
        get { return m_playerData.m_userData; }
    }

    public Model.FVLevelPropertyData GetCurrentLevel
    {
        get { return m_currentLevelData; }
    }
    public Model.FVLevelPropertyData GetMaxLevel
    {
        get { return m_maxLevelData; }
    }
    #endregion

    #region PlayerPREFs
    public bool IsBusyWithPrefs
    {
        get { return m_savingPrefs || m_loadingPrefs; }
    }

    public Model.MyPlayerPref GetPlayerPrefs()
    {
        return m_playerData.m_playerPrefs;
    }

    /// <summary>
    /// Only for the local user. The response is applied only when it is an array of
    /// MyPlayerPref.Data; the flag is lowered whatever comes back.
    /// </summary>
    public void LoadPlayerPrefs()
    {
        if (IsThisMe == false)
        {
            QDebug.Assert(false, "Why are we loading prefs for other user ");
            return;
        }

        m_loadingPrefs = true;
        FVApplication.instance.m_serviceCallManager.LoadPlayerPrefs(UserID
       , (object obj) =>
       {
           if (obj != null && obj is Model.MyPlayerPref.Data[])
           {
               m_playerData.m_playerPrefs.Load(obj as Model.MyPlayerPref.Data[]);
           }

           m_loadingPrefs = false;
       });
    }

    /// <summary>
    /// The flag is raised before the data is gathered, so when GetAllData returns null it is
    /// lowered again at once and no call is made.
    /// </summary>
    public void SavePlayerPrefs()
    {
        if (IsThisMe == false)
        {
            QDebug.Assert(false, "Why are we saving prefs for other user ");
            return;
        }

        m_savingPrefs = true;
        var prefArray = m_playerData.m_playerPrefs.GetAllData();

        if (prefArray != null)
        {
            FVApplication.instance.m_serviceCallManager.SavePlayerPrefs(UserID, prefArray, (object obj) =>
            {
                m_savingPrefs = false;
            });
        }
        else
        {
            m_savingPrefs = false;
        }
    }
    #endregion

    #region MyMarket
    /// <summary>
    /// The callback is stored in a field and run by OnPurchaseComplete only after both inventory
    /// and user data have reloaded.
    /// </summary>
    public void PurchaseFromMarket(Model.FVMyMarketBox marketBox, Action callback)
    {
        QDebug.Assert(!IsBusyWithMarket);
        m_onPurchaseFromMarketCompleted = callback;
        FVApplication.instance.m_serviceCallManager.MarketPurchaseItem(UserID, marketBox, OnPurchaseComplete);
        m_purchasingFromMarket = true;
    }

    /// <summary>
    /// Uses the purchase flag. The callback is captured in the closure, not stored in a field, and
    /// runs after the inventory reload; the server response itself is not inspected.
    /// </summary>
    public void DeleteFromMarket(Model.FVMyMarketBox marketBox, Action callback)
    {
        QDebug.Assert(!IsBusyWithMarket);
        m_purchasingFromMarket = true;
        FVApplication.instance.m_serviceCallManager.MarketDeleteItem(UserID, marketBox, (object obj) =>
        {
            RefreshInventory(() =>
            {
                m_purchasingFromMarket = false;
                if (callback != null)
                    callback();
            });
        });
    }

    /// <summary>
    /// OnClaimMyMarketRewards reloads user data only, not inventory, before calling back.
    /// </summary>
    public void ClaimMyMarketRewards(Model.FVMyMarketBox marketBox, Action callback)
    {
        QDebug.Assert(!IsBusyWithMarket);
        m_onClaimMyMarketRewardsCompleted = callback;
        FVApplication.instance.m_serviceCallManager.MarketClaimRewards(UserID, marketBox, OnClaimMyMarketRewards);
        m_purchasingFromMarket = true;
    }

    /// <summary>
    /// PrepareToSave runs on the model before the box is sent; OnMyMarketSellItemCompleted reloads
    /// inventory before calling back and clearing the flag.
    /// </summary>
    public void SellToMyMarket(Model.FVMyMarketBox marketBox, bool freeAdvertize, bool paidAdvertize, Action callback)
    {
        QDebug.Assert(!IsBusyWithMarket);
        m_onSellingMarketCompleted = callback;
        m_playerData.PrepareToSave();
        FVApplication.instance.m_serviceCallManager.MarketSellItem(UserID, marketBox, freeAdvertize, paidAdvertize, OnMyMarketSellItemCompleted);
        m_sellingToMyMarket = true;
    }

    /// <summary>
    /// The callback is stored before the request; a later LoadMyMarket replaces it.
    /// </summary>
    public void LoadMyMarket(Action onLoadingCompleted = null)
    {
        m_onLoadingMyMarketCompleted = onLoadingCompleted;
        FVApplication.instance.m_serviceCallManager.MarketLoadData(UserID, OnMyMarketLoaded);
        m_loadingMyMarket = true;
        m_temp_MyMarketUnitsLoaded = null;
    }

    /// <summary>
    /// On an array response it updates the model's market boxes, calls back, and then clears the
    /// loading flag.
    /// </summary>
    void OnMyMarketLoaded(object response)
    {
        QDebug.Assert(response != null, "you should not set m_loadingMap to false");
        m_temp_MyMarketUnitsLoaded = response;

        if (m_temp_MyMarketUnitsLoaded != null && m_temp_MyMarketUnitsLoaded is Model.FVMyMarketBox[])
        {
            m_playerData.OnMyMarketLoaded(m_temp_MyMarketUnitsLoaded as Model.FVMyMarketBox[]);
            m_playerData.OnLoaded();
            if (m_onLoadingMyMarketCompleted != null)
                m_onLoadingMyMarketCompleted(); // load completion - called

            m_loadingMyMarket = false;
        }
        else
        {
            QDebug.Assert(false, "we are supposed to get array here");
        }
    }

    /// <summary>
    /// Inventory reloads first, then user data. The flag is cleared only after the caller's
    /// callback has run, so the callback still sees the market as busy.
    /// </summary>
    void OnPurchaseComplete(object response)
    {
        RefreshInventory(() =>
        {
            RefreshUserData(() =>
            {
                if (m_onPurchaseFromMarketCompleted != null)
                    m_onPurchaseFromMarketCompleted();

                m_purchasingFromMarket = false;
            });
        });
    }

    void OnClaimMyMarketRewards(object response)
    {
        RefreshUserData(() =>
        {
            if (m_onClaimMyMarketRewardsCompleted != null)
                m_onClaimMyMarketRewardsCompleted();

            m_purchasingFromMarket = false;
        });
    }
    #endregion

    #region GameWeekendEvents
    /// <summary>
    /// Succeeds only when the response is a boxed bool equal to true. In that case user data
    /// reloads before callback(true). Any other response calls callback(false) at once without a
    /// reload.
    /// </summary>
    public void ClaimRewardsFromGameWeekendTask(int taskID, Action<bool> callback)
    {
        QDebug.Assert(IsThisMe == true);
        FVApplication.instance.m_serviceCallManager.GameWeekendClaimRewardForTaskCompletion(UserID, taskID, (object obj) =>
        {
            if (obj is bool && ((bool)obj) == true)
            {
                RefreshUserData(() => 
                {
                    if(callback != null)
                        callback(true);
                });
            }
            else if (callback != null)
            {
                callback(false);
            }
        });
    }
    #endregion

    #region Market
    /// <summary>
    /// Reloads inventory before running the sell callback, then clears the selling flag.
    /// </summary>
    void OnMyMarketSellItemCompleted(object response)
    {
        RefreshInventory(() =>
        {
            if (m_onSellingMarketCompleted != null)
                m_onSellingMarketCompleted();

            m_sellingToMyMarket = false;
        });
    }
    #endregion

    #region MapData
    /// <summary>
    /// Collects dirty placed units into the shared scratch list and clears their dirty marks before
    /// sending, so edits made during the save mark them dirty again. OnMapSaved uses the same list
    /// to restore the marks when the save fails. When nothing is dirty, nothing is sent and the
    /// flag is not raised.
    /// </summary>
    public void SaveDirtyMap()
    {
        QDebug.Assert(IsBusyWithMap == false);

        temp_MapUnitsDirty.Clear();
        for (int i = 0; i < m_playerData.m_allPlacedUnits.Count; i++)
        {
            if (m_playerData.m_allPlacedUnits[i].IsDirty)
            {
                temp_MapUnitsDirty.Add(m_playerData.m_allPlacedUnits[i]);
                m_playerData.m_allPlacedUnits[i].ClearDirty();
            }
        }

        if (temp_MapUnitsDirty.Count > 0)
        {
            m_playerData.PrepareToSave();
            FVApplication.instance.m_serviceCallManager.SaveDirtyMap(UserID, temp_MapUnitsDirty.ToArray(), OnMapSaved);
            m_savingMap = true;
        }
    }

    /// <summary>
    /// The map flag is raised right after the request starts; OnMapLoaded hands the units and
    /// regions to the model and then clears it.
    /// </summary>
    public void LoadMap(Action onLoadingCompleted = null)
    {
        FVApplication.instance.m_serviceCallManager.LoadMap(UserID, OnMapLoaded);
        m_loadingMap = true;
        m_onLoadingMapCompleted = onLoadingCompleted;
        m_temp_MapUnitsLoaded = null;
    }

    /// <summary>
    /// Accepts only a FVPlacedUnitDataAndMapRegions response; the model's OnMapDataLoaded and
    /// OnLoaded run before the caller's callback.
    /// </summary>
    void OnMapLoaded(object response)
    {
        QDebug.Assert(response != null, "you should not set m_loadingMap to false");
        m_temp_MapUnitsLoaded = response;

        if (m_temp_MapUnitsLoaded != null && m_temp_MapUnitsLoaded is LoadMapServiceCall.FVPlacedUnitDataAndMapRegions)
        {
            LoadMapServiceCall.FVPlacedUnitDataAndMapRegions responseObject = m_temp_MapUnitsLoaded as LoadMapServiceCall.FVPlacedUnitDataAndMapRegions;
            m_playerData.OnMapDataLoaded(responseObject);
            m_playerData.OnLoaded();
            if(m_onLoadingMapCompleted != null)
                m_onLoadingMapCompleted(); // load completion - called

            m_loadingMap = false;
        }
        else
        {
            QDebug.Assert(false, "we are supposed to get array here");
        }
    }

    void OnMapSaved(object response)
    {
        // A failed save marks its units dirty again, so the next save sends them.
        if (response == null)
            temp_MapUnitsDirty.ForEach(unit => unit.MarkAsDirty());

         if (m_onSavingMapCompleted != null)
            m_onSavingMapCompleted();

        m_savingMap = false;
    }

    /// <summary>
    /// Shares the map saving flag, so periodic map saves wait while a placement is pending.
    /// </summary>
    public void CreateNewMapBuilding(Model.FVPlacedUnitData newlyCreatedUnit, Model.eCurrency currencyType)
    {
        FVApplication.instance.m_serviceCallManager.BuildingPlaced(UserID, newlyCreatedUnit, currencyType, OnBuildingCreationCallback);
        m_savingMap = true;
    }

    /// <summary>
    /// The flag is cleared first. A unit ID of 0 or less counts as failure and raises error event
    /// 1. On success, the server ID and expiry time are written into the placed unit data carried
    /// by the response.
    /// </summary>
    void OnBuildingCreationCallback(object response)
    {
        m_savingMap = false;
        bool gotError = false;

        if (response != null && response is BuildingPlacedServiceCall)
        {
            int buildingID = -1;
            buildingID = (response as BuildingPlacedServiceCall).unitID;
            if (buildingID <= 0)
            {
                gotError = true;
            }
            else
            {
                (response as BuildingPlacedServiceCall).placedUnitData.objectId = buildingID;
                (response as BuildingPlacedServiceCall).placedUnitData.expiryTime = (response as BuildingPlacedServiceCall).ExpiryTime;
                QDebug.Log("OnBuilding successfully placed", QDebug.LogLevel.COMM);
                // SaveDirtyMap asserts the map is not busy, which holds only because the flag was
                // cleared at the top of this handler.
                SaveDirtyMap();
                RefreshUserData();
            }
        }
        else
        {
            QDebug.Assert(false);
            gotError = true;
        }

        if (gotError)
        {
            Delegates.FVDelegatesAndEvents.OnErrorOccurred(1, "Building was not created on the map.");
        }

    }


    /// <summary>
    /// OnMapRegionPuchaseCompleted clears the map flag before reloading user data and runs the
    /// callback only after that reload.
    /// </summary>
    public void PurchaseMapRegion(int regionID, System.Action oncompleted)
    {
        m_onMapRegionPurchasedCallback = oncompleted;
        FVApplication.instance.m_serviceCallManager.PurchaseMapRegion(UserID, regionID, OnMapRegionPuchaseCompleted);
        m_savingMap = true;
    }


    /// <summary>
    /// A null response is only asserted; the flag is still cleared and user data still reloads, so
    /// the callback runs on failure too.
    /// </summary>
    void OnMapRegionPuchaseCompleted(object response)
    {
        if(response == null)
        {
            QDebug.Assert(false, "something went wrong");
        }

        m_savingMap = false;
        RefreshUserData(() =>
        {
            if (m_onMapRegionPurchasedCallback != null)
                m_onMapRegionPurchasedCallback();
        });
    }

    /// <summary>
    /// The unit ID and callback are kept in fields for OnBuildingUpgradeCompleted, so overlapping
    /// upgrades overwrite each other's values.
    /// </summary>
    public void UpgradeBuilding(int buildingID, Model.eCurrency currencyType, System.Action oncompleted)
    {
        m_upgradeBuildingID = buildingID;
        m_onBuildingUpgradeCallback = oncompleted;
        FVApplication.instance.m_serviceCallManager.UpgradePlacedUnit(UserID, buildingID, currencyType, OnBuildingUpgradeCompleted);
        m_savingMap = true;
    }

    /// <summary>
    /// After user data reloads, the stored unit's queue count goes up through its dirty-marking
    /// setter, so the next SaveDirtyMap sends it. The map flag stays raised until then, which keeps
    /// periodic map saves out in the meantime.
    /// </summary>
    void OnBuildingUpgradeCompleted(object response)
    {
        if (response == null)
        {
            QDebug.Assert(false, "something went wrong");
        }

        RefreshUserData(() =>
        {
            QDebug.Assert(m_upgradeBuildingID != -1);

            Model.FVPlacedUnitData unit = m_playerData.GetPlacedUnit(m_upgradeBuildingID);
            QDebug.Assert(unit != null);
            unit.IncrementQueueCount_Dirty();
            m_savingMap = false;

            if (m_onBuildingUpgradeCallback != null)
                m_onBuildingUpgradeCallback();

            Delegates.FVDelegatesAndEvents.OnBuildingUpgraded();
        });
    }

    /// <summary>
    /// Uses the map saving flag, although the request concerns a product type.
    /// </summary>
    public void UpgradeProduct(Model.eProductType type, System.Action oncompleted)
    {
        m_onProductUpgradeCallback = oncompleted;
        FVApplication.instance.m_serviceCallManager.UpgradeProduct(UserID, type, OnProductUpgradeCompleted);
        m_savingMap = true;
    }

    /// <summary>
    /// Runs in order: user data reload, crop level list reload, flag clear, product-upgraded event,
    /// then the caller's callback.
    /// </summary>
    void OnProductUpgradeCompleted(object response)
    {
        if (response == null)
        {
            QDebug.Assert(false, "something went wrong");
        }

        RefreshUserData(() => 
        { 
            RefreshCropUpgradeList(() => 
            { 
                m_savingMap = false;
                Delegates.FVDelegatesAndEvents.OnProductUpgraded();
                if (m_onProductUpgradeCallback != null) m_onProductUpgradeCallback(); 
            });
        });
    }

    /// <summary>
    /// For other users nothing is requested and the callback runs at once, though the stored
    /// callback field is still overwritten.
    /// </summary>
    public void RefreshCropUpgradeList(System.Action callbackOnComplete = null)
    {
        m_onCropUpgradeRefreshCallback = callbackOnComplete;
        if (IsThisMe)
        {
            FVApplication.instance.m_serviceCallManager.GetProductUpgradeList(UserID, OnProductUpgradeListLoaded);
        }
        else if(callbackOnComplete != null)
        {
            callbackOnComplete();
        }
    }

    /// <summary>
    /// Levels come from the application-wide server data, not m_serverData. All products are first
    /// reset to level 1 and then the listed ones are raised. For example, a response of one entry
    /// with level 2 leaves that product at 2 and every other at 1; a null response leaves all at 1.
    /// </summary>
    void OnProductUpgradeListLoaded(object obj)
    {
        var productData = FVApplication.instance.m_references.m_serverData.ProductPropertyData;

        //default all are at level 1 ;but server doesnt give that info if its 1
        foreach (var itr in productData)
        {
            itr.Value.SetCurrentLevel(1);
        }

        if (obj == null)
        {
            if(m_onCropUpgradeRefreshCallback != null)
                m_onCropUpgradeRefreshCallback();
            return;
        }

        // Each entry's productType integer is cast to eProductType and used as the dictionary key.
        ProductGetUpgradedListServiceCall.ResponseObject[] upgraded = (ProductGetUpgradedListServiceCall.ResponseObject[])obj;
        for (int i = 0; i < upgraded.Length; i++)
        {
            productData[(Model.eProductType)upgraded[i].productType].SetCurrentLevel(upgraded[i].level);
        }

        if(m_onCropUpgradeRefreshCallback != null)
            m_onCropUpgradeRefreshCallback();
    }
    #endregion

    #region InventoryData
    /// <summary>
    /// Reusable scratch lists cleared at the start of each dirty save; the map list must stay
    /// untouched until OnMapSaved has read it.
    /// </summary>
    List<Model.FVPlacedUnitData> temp_MapUnitsDirty = new List<Model.FVPlacedUnitData>();
    List<Model.FVInventoryItem> temp_InventoryUnitsDirty = new List<Model.FVInventoryItem>();

    /// <summary>
    /// Event rather than field, so several callers waiting on one inventory load are all notified.
    /// </summary>
    event System.Action m_onLoadingInventoryCompleted;

    /// <summary>
    /// Sends the whole inventory list rather than only dirty items; the callback runs whatever the
    /// response.
    /// </summary>
    public void SaveInventory(Action onSavingComplete)
    {
        m_playerData.PrepareToSave();

        m_savingInventory = true;
        FVApplication.instance.m_serviceCallManager.SaveCompleteInventory(UserID, m_playerData.m_allInventoryItemsList.ToArray(), (object obj) =>
        {
            m_savingInventory = false;
            if(onSavingComplete != null)
                onSavingComplete();
        });
    }

    /// <summary>
    /// Dirty marks are cleared before sending. When nothing is dirty, the callback runs
    /// synchronously, so chained work such as the reload in Update still happens. Callers must not
    /// call this while any inventory operation is pending.
    /// </summary>
    public void SaveDirtyInventory(System.Action callback)
    {
        QDebug.Assert(!IsBusyWithInventory);

        temp_InventoryUnitsDirty.Clear();
        
        for (int i = 0; i < m_playerData.m_allInventoryItemsList.Count; i++)
        {
            if (m_playerData.m_allInventoryItemsList[i].IsDirty)
            {
                temp_InventoryUnitsDirty.Add(m_playerData.m_allInventoryItemsList[i]);
                m_playerData.m_allInventoryItemsList[i].ClearDirty();
            }
        }

        if (temp_InventoryUnitsDirty.Count > 0)
        {
            m_playerData.PrepareToSave();

            m_savingDirtyInventory = true;
            FVApplication.instance.m_serviceCallManager.SaveDirtyInventory(UserID, temp_InventoryUnitsDirty.ToArray(), (object obj) =>
            {
                m_savingDirtyInventory = false;

                if(callback != null)
                    callback();
            });
        }
        else
        {
            if (callback != null)
                callback();
        }
    }

    /// <summary>
    /// Issues one service call per product type, then clears the totals right away without waiting
    /// for the responses.
    /// </summary>
    void InformAboutRecentlyProducedItems()
    {
        if (m_recentlyProducedItems.Count <= 0)
            return;

        foreach (var item in m_recentlyProducedItems)
        {
            FVApplication.instance.m_serviceCallManager.ProductProduced(UserID, item.Key, item.Value, OnInformAboutRecentlyProducedItemsSuccess);
        }

        m_recentlyProducedItems.Clear();
    }

    /// <summary>
    /// Each success asks for a user data reload; because LoadUserData merges requests, several
    /// successes during one pending load share a single request.
    /// </summary>
    void OnInformAboutRecentlyProducedItemsSuccess(object obj)
    {
        RefreshUserData();
    }

    /// <summary>
    /// Dirty inventory is pushed before the purchase request, so the server sees current counts
    /// when it checks the cost.
    /// </summary>
    public void PurchaseProduct(Model.eProductType type, System.Action<bool> onPurchaseProductSuccessful)
    {
        SaveDirtyInventory(() =>
        {
            FVApplication.instance.m_serviceCallManager.PurchaseProduct(UserID, type, OnPurchaseProductComplete);
        });
        m_onPurchaseProductCompleted = onPurchaseProductSuccessful;
    }

    /// <summary>
    /// A non-null response counts as success. The user data reload is started but not awaited;
    /// callback(true) waits only for the inventory reload. On null, callback(false) runs at once.
    /// </summary>
    void OnPurchaseProductComplete(object obj)
    {
        if (obj != null)
        {
            RefreshUserData();
            RefreshInventory(() =>
            {
                if (m_onPurchaseProductCompleted != null)
                    m_onPurchaseProductCompleted(true);
            });
        }
        else
        {
            if (m_onPurchaseProductCompleted != null)
                m_onPurchaseProductCompleted(false);

        }
    }

    /// <summary>
    /// OnProductInstantCompletionCallback reloads user data, then reports true when the response
    /// was non-null.
    /// </summary>
    public void DeductCurrencyUsingServiceCall(int gemsCount, int goldCount, Action<bool> onInstantCompletionCallback)
    {
            FVApplication.instance.m_serviceCallManager.DeductCurrency(UserID, gemsCount, goldCount, OnProductInstantCompletionCallback);
            m_onProductInstantlyProducedCallback = onInstantCompletionCallback;
    }

    void OnProductInstantCompletionCallback(object obj)
    {
        RefreshUserData(() =>
        {
            if (m_onProductInstantlyProducedCallback != null)
                m_onProductInstantlyProducedCallback(obj == null ? false : true);
        });
    }

    /// <summary>
    /// For viewed users there is no server inventory to fetch: both collections are emptied, counts
    /// refreshed, and the callback runs synchronously.
    /// </summary>
    public void LoadGuestInventory(Action onLoadingCompleted)
    {
        m_playerData.m_allInventoryItemsList.Clear();
        m_playerData.m_AllInventoryItemsSorted.Clear();
        m_playerData.RefreshInventoryCount();

        if (onLoadingCompleted != null)
            onLoadingCompleted();
    }

    /// <summary>
    /// The callback is queued before the busy check, so a caller arriving during a pending load is
    /// notified by that load's response instead of starting a second request.
    /// </summary>
    public void LoadInventory(Action onLoadingCompleted = null)
    {
        QDebug.Assert(IsThisMe == true);

        if (onLoadingCompleted != null)
            m_onLoadingInventoryCompleted += onLoadingCompleted;

        if (m_loadingInventory)
        {
            return;
        }

        FVApplication.instance.m_serviceCallManager.LoadInventory(UserID, OnInventoryLoaded);
        m_loadingInventory = true;
        m_temp_inventoryItemsLoaded = null;
    }

    /// <summary>
    /// Quantities from the response replace local ones per type; types missing from the response
    /// keep their local values. Queued callbacks run whatever the response, then the event is
    /// emptied and the flag cleared.
    /// </summary>
    void OnInventoryLoaded(object response)
    {
        QDebug.Assert(response != null);
        m_temp_inventoryItemsLoaded = response;
        if (m_temp_inventoryItemsLoaded != null && m_temp_inventoryItemsLoaded is Model.FVInventoryItem[])
        {
            UpdateInventoryItems(m_temp_inventoryItemsLoaded as Model.FVInventoryItem[]);
            m_playerData.OnLoaded();
        }
        else
        {
            QDebug.Assert(false, "we are supposed to get array here");
        }

        if (m_onLoadingInventoryCompleted != null)
            m_onLoadingInventoryCompleted(); // load completion - called

        m_onLoadingInventoryCompleted = null;

        m_loadingInventory = false;
    }
    #endregion

    #region OrderBoard

    /// <summary>
    /// Only one completion batch may be pending: the list is stored for the completion handler, and
    /// the board must be idle.
    /// </summary>
    public void MarkOrderboardBoxAsCompleted(List<Model.FVOrderBoardBox> OrderboardBox, System.Action onOrderBoardSavedCallback)
    {
        QDebug.Assert(m_temp_completedOrders == null);
        QDebug.Assert(!IsBusyWithOrderBoard);

        m_onSavingMyOrderboardCompleted = onOrderBoardSavedCallback;
        m_temp_completedOrders = OrderboardBox;
        FVApplication.instance.m_serviceCallManager.SaveOrderboard(UserID, OrderboardBox, OnOrderBoardCompleteCallback);
        m_savingMyOrderboard = true;
    }

    /// <summary>
    /// The caller's callback runs before the inventory and full board reloads start, so it sees
    /// pre-reload state.
    /// </summary>
    void OnOrderBoardCompleteCallback(object response)
    {
        if (m_onSavingMyOrderboardCompleted != null)
            m_onSavingMyOrderboardCompleted();

        QDebug.Assert(m_temp_completedOrders != null);

        RefreshInventory();

        LoadFullOrderboard(null);

        m_savingMyOrderboard = false;
    }

    /// <summary>
    /// Requests the whole board without a user ID; the previous stored callback is replaced.
    /// </summary>
    public void LoadFullOrderboard(Action onLoadingCompleted = null)
    {
        QDebug.Assert(!IsBusyWithOrderBoard);

        FVApplication.instance.m_serviceCallManager.LoadAllOrderboard(OnFullOrderboardCallback);
        m_loadingMyOrderboard = true;
        m_onLoadingMyOrderboardCompleted = onLoadingCompleted;
    }

    /// <summary>
    /// The model's OnLoaded and the callback run even when the response is not a board array, in
    /// which case the board contents stay as they were.
    /// </summary>
    void OnFullOrderboardCallback(object response)
    {
        QDebug.Assert(response != null && response is Model.FVOrderBoardBox[]);

        var responseObject = response as Model.FVOrderBoardBox[];

        if (responseObject != null)
            m_playerData.OnOrderboardLoaded(responseObject);
        m_playerData.OnLoaded();

        if (m_onLoadingMyOrderboardCompleted != null)
            m_onLoadingMyOrderboardCompleted();

        m_loadingMyOrderboard = false;
    }

    /// <summary>
    /// Shares the order board saving flag with MarkOrderboardBoxAsCompleted.
    /// </summary>
    public void CollectOrderboardRewards(System.Action<object> onOrderBoardCollectRewaredsCallback)
    {
        QDebug.Assert(!IsBusyWithOrderBoard);

        m_onCollectMyOrderboardRewardsCompleted = onOrderBoardCollectRewaredsCallback;
        FVApplication.instance.m_serviceCallManager.CollectOrderboardRewards(UserID, OnOrderboardRewardsCollected);
        m_savingMyOrderboard = true;
    }

    /// <summary>
    /// The flag is cleared before the user data reload. The callback gets the data field of the
    /// CollectOrderboardRewardsServiceCall response, or null when the response is null.
    /// </summary>
    void OnOrderboardRewardsCollected(object response)
    {
        m_savingMyOrderboard = false;
        
        RefreshUserData(() => 
        {
            if (m_onCollectMyOrderboardRewardsCompleted != null)
            {
                if (response != null)
                {
                    m_onCollectMyOrderboardRewardsCompleted(((CollectOrderboardRewardsServiceCall)response).data);
                }
                else
                {
                    m_onCollectMyOrderboardRewardsCompleted(null);
                }
            }
        });
    }

    /// <summary>
    /// Fire-and-forget; the only follow-up is a user data reload.
    /// </summary>
    public void OrderBoardDeliverTruck()
    {
        FVApplication.instance.m_serviceCallManager.DeliverTruckWithGoods(UserID, OnOrderBoardDeliverTruckCompleted);
    }

    void OnOrderBoardDeliverTruckCompleted(object response)
    {
        RefreshUserData();
    }


    #endregion

    #region UserData
    /// <summary>
    /// Callers waiting on the same pending load all subscribe here and are notified together.
    /// </summary>
    event System.Action m_onUserDataLoadedCallback;

    /// <summary>
    /// Merges requests like LoadInventory. The local player uses the logged-in user info call and
    /// other users are fetched by ID.
    /// </summary>
    public void LoadUserData(Action onLoadingCompleted = null)
    {
        if (onLoadingCompleted != null)
            m_onUserDataLoadedCallback += onLoadingCompleted;

        if (m_loadingUserData)
        {
            return;
        }

        if (IsThisMe)
        {
            FVApplication.instance.m_serviceCallManager.GetLoggedInUserInfo(false, OnUserDataLoaded);
        }
        else
        {
           FVApplication.instance.m_serviceCallManager.GetOthersUserInfoUsingUserID(UserID, OnUserDataLoaded);
        }
        m_loadingUserData = true;
    }

    /// <summary>
    /// A null texture falls back to the engine's white texture, so Avatar is non-null after the
    /// callback.
    /// </summary>
    public void LoadAvatarOfUser()
    {
        FVApplication.instance.m_serviceCallManager.GetUserAvatar(m_playerData.m_userData.AvatarURL, (Texture2D tex) =>
        {
            m_playerData.m_userData.Avatar = tex;
            if (tex == null)
            {
                QDebug.Assert(false, "GetUserAvatar failed for user :" + m_playerData.m_userData.userID);
                m_playerData.m_userData.Avatar = Texture2D.whiteTexture;
            }
        });
    }

    /// <summary>
    /// The current level data is looked up by the loaded Level, e.g. level 5 reads
    /// LevelPropertyData[5]. Queued callbacks then run, the event is emptied and the flag cleared,
    /// whatever the response.
    /// </summary>
    void OnUserDataLoaded(object response)
    {
        QDebug.Assert(response != null);

        if (response != null && response is Model.FVUserData)
        {
            m_playerData.OnUserDataLoaded(response as Model.FVUserData);
            m_playerData.OnLoaded();

            //Note: m_currentLevelData should not be null else a bug in Start up data sequence
            m_currentLevelData = m_serverData.LevelPropertyData[m_playerData.m_userData.Level];
            QDebug.Assert(m_currentLevelData != null);
        }
        else
        {
            QDebug.Assert(false, "Why did we get wrong response");
        }

        if (m_onUserDataLoadedCallback != null)
            m_onUserDataLoadedCallback();

        m_onUserDataLoadedCallback = null;

        m_loadingUserData = false;
    }
    #endregion

    #region ThirdPartyCurrencyPurchase
    /// <summary>
    /// Sapphire and coin purchases keep separate callbacks but share OnPurchaseCompleted.
    /// </summary>
    public void PurchaseSapphires(int sapphireCount, Action callback)
    {
        QDebug.Assert(IsThisMe || m_purchasingSapphiresCallback == null);
        m_purchasingSapphiresCallback = callback;
        //Temp hacking to mimic pruchase
        FVApplication.instance.m_serviceCallManager.Cheats_AwardSapphires(UserID, sapphireCount, OnPurchaseCompleted);
    }

    public void PurchaseCoins(int coinsCount, Action callback)
    {
        QDebug.Assert(IsThisMe || m_purchasingGoldCallback == null);
        m_purchasingGoldCallback = callback;
        //Temp hacking to mimic pruchase
        FVApplication.instance.m_serviceCallManager.Cheats_AwardCoins(UserID, coinsCount, OnPurchaseCompleted);
    }

    /// <summary>
    /// Both callbacks are captured and the fields cleared before the reload, so a purchase started
    /// during the reload keeps its own callback. If both kinds were pending, one completion runs
    /// both callbacks.
    /// </summary>
    void OnPurchaseCompleted(object obj)
    {
        Action goldCallback = m_purchasingGoldCallback, sapphiresCallback = m_purchasingSapphiresCallback;
        m_purchasingGoldCallback = m_purchasingSapphiresCallback = null;
        RefreshUserData(() => 
        {
            if(goldCallback != null)
                goldCallback();

            if(sapphiresCallback != null)
                sapphiresCallback();
        });
    }
    #endregion

    #region OtherUsersMarket
    /// <summary>
    /// The box must be empty. It is filled locally, given a deal ID of -1, and then sent through
    /// SellToMyMarket.
    /// </summary>
    public void AddProductToMarket(int boxID, Model.eProductType type, int quantity, int cost, bool freeAdvertize, bool paidAdvertize, System.Action callback)
    {
        var box = GetMarketBox(boxID);
        QDebug.Assert(box != null);
        QDebug.Assert(box.productType == Model.eProductType.NONE);
        box.productType = type;
        box.quantity = quantity;
        box.cost = cost;
        box.boxIDInDeals = -1;
        SellToMyMarket(box, freeAdvertize, paidAdvertize, callback);
    }

    /// <summary>
    /// Clears the box locally and sends it as a sale with no advertising and no callback.
    /// </summary>
    public void ClearMarketBox(int boxID)
    {
        var box = GetMarketBox(boxID);
        box.Clear();
        SellToMyMarket(box, false, false, null);
    }

    /// <summary>
    /// Only boxes with a product and a positive deal ID can be bought.
    /// </summary>
    public void PurchaseMarketBox(int boxID, System.Action callback)
    {
        var box = GetMarketBox(boxID);
        QDebug.Assert(box != null && box.productType != Model.eProductType.NONE);
        QDebug.Assert(box != null && box.boxIDInDeals > 0);
        PurchaseFromMarket(box, callback);
    }

    /// <summary>
    /// Asserts the box exists before indexing the dictionary.
    /// </summary>
    public Model.FVMyMarketBox GetMarketBox(int boxID)
    {
        QDebug.Assert(m_playerData.m_myMarketBoxes.ContainsKey(boxID));
        return m_playerData.m_myMarketBoxes[boxID];
    }
    #endregion

    #region Placable Units

    /// <summary>
    /// Checks queue capacity, then ingredients, then removes the ingredients locally and appends
    /// the product to the unit's queue. No server call is made here.
    /// </summary>
    public bool AddProductToQueue(FVUnitOnMap mapUnit, Model.eProductType type)
    {
        if (mapUnit.m_placedUnitPlayerData.CanAddItemToQueue() == false)
        {
            QDebug.Assert(false);
            return false;
        }
        QDebug.Assert(mapUnit.CanIProduceThisProduct(type));

        if (DoIHaveIngredientsToProduceThis(type) == false)
        {
            return false;
        }

        //consume ingredients
        ConsumeIngredientsFor(type);

        //add to
        mapUnit.m_placedUnitPlayerData.queueItems.Add(type);
        return true;
    }

    /// <summary>
    /// True when making this product would use up the last of any seed ingredient. For example, a
    /// recipe needing 2 of a seed returns true with 2 or fewer in stock and false with 3. Seeds
    /// themselves always return false.
    /// </summary>
    public bool WouldThisConsumeTheLastCrop(Model.eProductType type)
    {
        var product = m_productList.GetProductData(type);

        //only crops can empty the kitchen
        if (product.IsSeed)
        {
            return false;
        }

        for (int i = 0; i < product.Ingredients.Count; i++)
        {
            var indiProduct = m_productList.GetProductData(product.Ingredients[i].productType);
            if (indiProduct.IsSeed && GetProductCountInInventory(product.Ingredients[i].productType) <= product.Ingredients[i].quantity)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Every ingredient must be present in the required quantity; a recipe with no ingredients
    /// returns true.
    /// </summary>
    public bool DoIHaveIngredientsToProduceThis(Model.eProductType type)
    {
        var product = m_productList.GetProductData(type);
        for (int i = 0; i < product.Ingredients.Count; i++)
        {
            if (DoIHaveThisInInventory(product.Ingredients[i].productType, product.Ingredients[i].quantity) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Each ingredient is re-checked before removal, so a missing one is skipped with an assert
    /// rather than partly removed.
    /// </summary>
    void ConsumeIngredientsFor(Model.eProductType type)
    {
        var product = m_productList.GetProductData(type);
        for (int i = 0; i < product.Ingredients.Count; i++)
        {
            if (DoIHaveThisInInventory(product.Ingredients[i].productType, product.Ingredients[i].quantity))
            {
                ConsumeInventoryItem(product.Ingredients[i].productType, product.Ingredients[i].quantity);
            }
            else
            {
                QDebug.Assert(false);
            }
        }
    }

    #endregion

    #region InventoryItems
    public int GetInventoryItemQuantity(Model.eProductType type)
    {
        if (m_playerData.m_AllInventoryItemsSorted.ContainsKey(type))
        {
            return m_playerData.m_AllInventoryItemsSorted[type].quantity;
        }
        return 0;
    }

    /// <summary>
    /// A non-NONE nonAliasType replaces type. A new entry is added to both the dictionary and the
    /// list as the same object, so edits through either stay in step. Positive amounts are added to
    /// the production report and trigger a recount. For example, adding 3 to 5 eggs gives 8 and a
    /// pending report of 3.
    /// </summary>
    public void AddInventoryItem(Model.eProductType type, int quantity, Model.eProductType nonAliasType = Model.eProductType.NONE )
    {
        if (nonAliasType != Model.eProductType.NONE)
        {
            type = nonAliasType;
        }
        if (m_playerData.m_AllInventoryItemsSorted.ContainsKey(type))
        {
            m_playerData.m_AllInventoryItemsSorted[type].quantity += quantity;
        }
        else
        {
            m_playerData.m_AllInventoryItemsSorted[type] = new Model.FVInventoryItem(type);
            m_playerData.m_AllInventoryItemsSorted[type].quantity = quantity;
            m_playerData.m_allInventoryItemsList.Add(m_playerData.m_AllInventoryItemsSorted[type]);
        }

        if (quantity > 0)
        {
            if (m_recentlyProducedItems.ContainsKey(type))
                m_recentlyProducedItems[type] += quantity;
            else
                m_recentlyProducedItems[type] = quantity;

            m_playerData.RefreshInventoryCount();
        }
    }

    /// <summary>
    /// Sets an absolute quantity, unlike AddInventoryItem; it is used only when applying server
    /// data.
    /// </summary>
    void UpdateInventoryItem(Model.eProductType type, int quantity)
    {
        if (m_playerData.m_AllInventoryItemsSorted.ContainsKey(type))
        {
            m_playerData.m_AllInventoryItemsSorted[type].quantity = quantity;
        }
        else
        {
            m_playerData.m_AllInventoryItemsSorted[type] = new Model.FVInventoryItem(type);
            m_playerData.m_AllInventoryItemsSorted[type].quantity = quantity;
            m_playerData.m_allInventoryItemsList.Add(m_playerData.m_AllInventoryItemsSorted[type]);
        }
    }

    /// <summary>
    /// Recounts once after applying the whole list instead of per item.
    /// </summary>
    void UpdateInventoryItems(Model.FVInventoryItem[] list)
    {
        if (list == null)
        {
            return;
        }

        for (int i = 0; i < list.Length; i++)
        {
            UpdateInventoryItem(list[i].type, list[i].quantity);
        }

        m_playerData.RefreshInventoryCount();
    }

    /// <summary>
    /// Subtracts only when stock covers the request. For example, with 2 in stock, consuming 3
    /// leaves 2 and raises no assert.
    /// </summary>
    public void ConsumeInventoryItem(Model.eProductType type, int quantity)
    {
        if (m_playerData.m_AllInventoryItemsSorted.ContainsKey(type))
        {
            if (m_playerData.m_AllInventoryItemsSorted[type].quantity <= 0)
            {
                QDebug.Assert(false);
            }
            else if (m_playerData.m_AllInventoryItemsSorted[type].quantity >= quantity)
            {
                m_playerData.m_AllInventoryItemsSorted[type].quantity -= quantity;
            }
        }
        else
        {
            QDebug.Assert(false);
        }

        if (quantity > 0)
            m_playerData.RefreshInventoryCount();
    }
    #endregion

    #region helper functions
    public List<Model.FVInventoryItem> GetAllInventoryItems()
    {
        return m_playerData.m_allInventoryItemsList;
    }

    /// <summary>
    /// Returns 0 for types never seen.
    /// </summary>
    public int GetProductCountInInventory(Model.eProductType type)
    {
        if (m_playerData.m_AllInventoryItemsSorted.ContainsKey(type))
        {
            return m_playerData.m_AllInventoryItemsSorted[type].quantity;
        }

        return 0;
    }

    /// <summary>
    /// Returns false for unknown types even when count is 0 or less.
    /// </summary>
    public bool DoIHaveThisInInventory(Model.eProductType type, int count)
    {
        if (m_playerData.m_AllInventoryItemsSorted.ContainsKey(type))
        {
            return m_playerData.m_AllInventoryItemsSorted[type].quantity >= count;
        }

        return false;
    }

    public bool IsProductUnlocked(Model.eProductType type)
    {
        return m_currentLevelData.IsProductUnlocked(type);
    }

    public Model.FVPlacedUnitData AddInstalledUnit(Model.ePlacableUnitType type)
    {
        return m_playerData.AddPlacebleUnit(type);
    }

    /// <summary>
    /// Strictly greater: with a level cap of 3 and 3 placed, no more can be placed.
    /// </summary>
    public bool CanPlaceThisPlacableUnit(Model.ePlacableUnitType type)
    {
        return m_currentLevelData.GetMaxPlacableUnits(type) > m_playerData.GetCountOfPlacedUnits(type);
    }

    public int GetPlacedUnitCount(Model.ePlacableUnitType type)
    {
        return m_playerData.GetCountOfPlacedUnits(type);
    }

    /// <summary>
    /// nextUnlockLevel is -1 when the current cap already equals the top-level cap. Otherwise it
    /// walks from the current level through nextLevelData to the first level whose cap is higher.
    /// For example, a cap of 2 now and 3 at level 7 gives 7.
    /// </summary>
    public void GetPlacableUnitCounts(Model.ePlacableUnitType type, ref int have, ref int max, ref int nextUnlockLevel)
    {
        have = m_playerData.GetCountOfPlacedUnits(type);
        max = m_currentLevelData.GetMaxPlacableUnits(type);

        if (max == m_serverData.maxLevelPropertyData.GetMaxPlacableUnits(type))
        {
            nextUnlockLevel = -1;       //there are no next levels
            return;
        }

        Model.FVLevelPropertyData currentLevel = m_currentLevelData;
        while (currentLevel != null)
        {
            if (currentLevel.GetMaxPlacableUnits(type) > max)
            {
                break;
            }

            currentLevel = currentLevel.nextLevelData;
        }

        QDebug.Assert(currentLevel != null);
        if (currentLevel != null)
        {
            nextUnlockLevel = currentLevel.LevelNumber;
        }
        else
        {
            nextUnlockLevel = -1;       //there are no next levels
        }
    }

    /// <summary>
    /// Fire-and-forget with no callback; local user data is not reloaded here.
    /// </summary>
    public void SetUserDataLevel(int level)
    {
        QDebug.Assert(IsThisMe);
        FVApplication.instance.m_serviceCallManager.SetUserDataLevel(UserID, level, null);
    }

    /// <summary>
    /// SAPPHIRES is compared with Currency_HC and COINS with Currency_SC; any other currency
    /// asserts and returns false.
    /// </summary>
    public bool IsCurrencyAvailable(Model.eCurrency currencyType, int count)
    {
        if (currencyType == Model.eCurrency.SAPPHIRES)
        {
            return (count <= m_playerData.m_userData.Currency_HC);
        }
        else if (currencyType == Model.eCurrency.COINS)
        {
            return (count <= m_playerData.m_userData.Currency_SC);
        }

        QDebug.Assert(false);
        return false;
    }

    /// <summary>
    /// Both currency amounts in the cost must be covered; items other than these two currencies are
    /// not checked.
    /// </summary>
    public bool DoIHaveSufficientItems(Model.FVCost cost)
    {
        if (cost.Get(Model.eCurrency.SAPPHIRES) <= m_playerData.m_userData.Currency_HC && cost.Get(Model.eCurrency.COINS) <= m_playerData.m_userData.Currency_SC)
        {
            return true;
        }

        return false;
    }
    #endregion
}
