/*
 * Gathers the local player's data loaded from the server: the user profile, placed map units,
 * bought map regions, inventory, own market slots and order board. Each On...Loaded method takes a
 * server payload and rebuilds or updates the matching local structures. The lookup dictionaries
 * mirror the main lists, such as placed units grouped by type and order boxes keyed by filter and
 * slot, so they must change together; AddPlacebleUnit, AddNewPlacedUnit and OnMapDataLoaded update
 * both. InitOrderBoard has to run before the order board load methods, which index both filter
 * dictionaries directly. The inventory total is a cached value that is recomputed only on request.
 */
using System.Linq;
using System.Collections.Generic;

namespace Model
{
    public class FVPlayerData
    {
        /// <summary>
        /// The total quantity across all inventory items; it stays stale until
        /// RefreshInventoryCount runs.
        /// </summary>
        private int m_inventoryItemCount;
        /// <summary>
        /// Must already be assigned before OnUserDataLoaded, which copies into this object instead
        /// of replacing it.
        /// </summary>
        public FVUserData m_userData;

        public List<FVPlacedUnitData> m_allPlacedUnits = new List<FVPlacedUnitData>();
        /// <summary>
        /// Only the keys matter: the loader always stores true, and IsRegionPurchased checks only
        /// whether a key is present.
        /// </summary>
        private Dictionary<int, bool> m_mapRegionsBought = new Dictionary<int, bool>();

		#region Data structures for holding player related data

        // using few data structures for fast access to some databunch elements
        // THESE ARE JUST THERE TO REDUCE LINEAR ACCESS TIME OF CERTAIN OPERATIONS

        // MAP STUFF
        public Dictionary<ePlacableUnitType, List<FVPlacedUnitData>> m_allPlacedUnitsSorted = new Dictionary<ePlacableUnitType, List<FVPlacedUnitData>>();

        // INVENTORY STUFF
        public List<FVInventoryItem> m_allInventoryItemsList = new List<FVInventoryItem>();
        public Dictionary<eProductType, FVInventoryItem> m_AllInventoryItemsSorted = new Dictionary<eProductType, FVInventoryItem>();

        // MARKET STUFF
        public Dictionary<int, FVMyMarketBox> m_myMarketBoxes = new Dictionary<int, FVMyMarketBox>();

        // ORDER BOARD
        public Dictionary<FVOrderBoardBox.eOrderBoxType, Dictionary<int, FVOrderBoardBox>> m_orderBoardBoxes = new Dictionary<FVOrderBoardBox.eOrderBoxType, Dictionary<int, FVOrderBoardBox>>();

        #endregion

        public MyPlayerPref m_playerPrefs = new MyPlayerPref();

        public Dictionary<int, bool> mapRegionsBought { get { return m_mapRegionsBought; } }

        public bool IsRegionPurchased(int regionID)
        {
            return m_mapRegionsBought.ContainsKey(regionID);
        }

        public int inventoryItemCount { get { return m_inventoryItemCount; } }

        public int GetInventoryItemCount()
        {
            return m_inventoryItemCount;
        }

        public void OnUserDataLoaded(FVUserData loadedUserData)
        {
            // Copying in place keeps any references to m_userData valid. FVUserData.Copy does not
            // copy the user id.
            m_userData.Copy(loadedUserData);
        }

        public void RefreshInventoryCount()
        {
            m_inventoryItemCount = 0;
            for (int a = 0; a < m_allInventoryItemsList.Count; a++)
            {
                m_inventoryItemCount += m_allInventoryItemsList[a].quantity;
            }
        }

        public void InitOrderBoard()
        {
            // Creates both filter dictionaries only while fewer than two entries exist, so calling
            // this again after both exist keeps their contents.
            if (m_orderBoardBoxes.Count < 2)
            {
                m_orderBoardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS] = new Dictionary<int, FVOrderBoardBox>();
                m_orderBoardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS] = new Dictionary<int, FVOrderBoardBox>();
            }
        }

        public void OnSpecificOrderboardBoxLoaded(FVOrderBoardBox newOrderboardBox)
        {
            // The slot must already exist from OnOrderboardLoaded. Otherwise the assert fires, and
            // the indexer on the next line throws KeyNotFoundException.
            QDebug.Assert(m_orderBoardBoxes.ContainsKey(newOrderboardBox.Filter) && m_orderBoardBoxes[newOrderboardBox.Filter].ContainsKey(newOrderboardBox.boxID));

            FVOrderBoardBox toBeUpdated = m_orderBoardBoxes[newOrderboardBox.Filter][newOrderboardBox.boxID];

            // Updates the stored box in place, so any references to it see the new order.
            toBeUpdated.Copy(newOrderboardBox);
        }

        public void OnOrderboardLoaded(FVOrderBoardBox[] allOrders)
        {
            // Needs InitOrderBoard to have run first, or the indexer throws. The whole board is
            // replaced, and a later box with the same filter and boxID overwrites an earlier one.
            m_orderBoardBoxes[FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS].Clear();
            m_orderBoardBoxes[FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS].Clear();
            for (int a = 0; a < allOrders.Length; a++)
            {
                // An UNKNOWN filter trips this assert, and the next line then throws, because no
                // dictionary is stored for that key.
                QDebug.Assert(allOrders[a].Filter == FVOrderBoardBox.eOrderBoxType.RAW_MATERIALS || allOrders[a].Filter == FVOrderBoardBox.eOrderBoxType.COMPLETED_GOODS);
                m_orderBoardBoxes[allOrders[a].Filter][allOrders[a].boxID] = allOrders[a];
            }
        }

        public void OnLoaded()
        { }

        public void PrepareToSave()
        { }

        public FVPlacedUnitData GetPlacedUnit(int objectID)
        {
            // A linear scan that returns the first match or null. Units still waiting for a server
            // id all hold -1, so looking up -1 returns the first of them.
            for (int a = 0; a < m_allPlacedUnits.Count; a++)
            {
                if (m_allPlacedUnits[a].objectId == objectID)
                {
                    return m_allPlacedUnits[a];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the server sent no box for that slot index.
        /// </summary>
        private FVMyMarketBox GetBoxDataWithID(FVMyMarketBox[] data, int id)
        {
            for (int a = 0; a < data.Length; a++)
            {
                if (data[a].boxID == id)
                {
                    return data[a];
                }
            }
            return null;
        }

        public void OnMyMarketLoaded(FVMyMarketBox[] loadedMarketData)
        {
            // Creates an empty box for each missing slot index from 0 to MAX_MARKET_SLOTS - 1, so
            // the same box objects are reused on later loads.
            if (m_myMarketBoxes.Count < FVConstants.MAX_MARKET_SLOTS)
            {
                for (int a = 0; a < FVConstants.MAX_MARKET_SLOTS; a++)
                {
                    if (!m_myMarketBoxes.ContainsKey(a))
                    { 
                        FVMyMarketBox newBox = new FVMyMarketBox(a);
                        newBox.productType = eProductType.NONE;
                        m_myMarketBoxes[a] = newBox;
                    }
                }
            }

            FVMyMarketBox data = null;
            FVMyMarketBox currentlyPresentData = null;
            // Treats each index below Count as a key, which matches the keys 0 to MAX_MARKET_SLOTS
            // - 1 created above. For example, with 4 slots and server boxes with ids 1 and 3,
            // slots 1 and 3 are copied and slots 0 and 2 are cleared.
            for (int a = 0; a < m_myMarketBoxes.Count; a++)
            {
                currentlyPresentData = m_myMarketBoxes[a];
                data = GetBoxDataWithID(loadedMarketData, a);
                if (data != null)
                {
                    QDebug.Assert((a == m_myMarketBoxes[a].boxID) && (a == data.boxID));
                    currentlyPresentData.Copy(data);
                }
                else
                {
                    currentlyPresentData.Clear();
                }
            }
        }

        /// <summary>
        /// Creates a unit that has no server id yet and adds it to both the main list and the
        /// by-type dictionary, so GetCountOfPlacedUnits counts it at once.
        /// </summary>
        public FVPlacedUnitData AddPlacebleUnit(ePlacableUnitType type)
        {
            FVPlacedUnitData data = new FVPlacedUnitData(type);
            // A new unit's id is 0, so the setter accepts -1, and the server id can still replace
            // it later because -1 is not positive.
            data.objectId = -1;
            data.MarkAsDirty();
            m_allPlacedUnits.Add(data);
            AddItemToMapUnitSortedList(data);
            return data;
        }

        /// <summary>
        /// Counts the units of a type that have not expired. For example, 5 units with 2 expired
        /// gives 3, and a type never added gives 0.
        /// </summary>
        public int GetCountOfPlacedUnits(ePlacableUnitType type)
        {
            if (m_allPlacedUnitsSorted.ContainsKey(type))
            {
                List<FVPlacedUnitData> thingsOfSameType = m_allPlacedUnitsSorted[type];
                int extraThings = 0;
                for (int a = 0; a < thingsOfSameType.Count; a++)
                {
                    if (thingsOfSameType[a].IsExpired())
                    {
                        extraThings++;
                    }
                }
                return m_allPlacedUnitsSorted[type].Count - extraThings;
            }
            return 0;
        }

        private void AddItemToMapUnitSortedList(FVPlacedUnitData unit)
        {
            if (!m_allPlacedUnitsSorted.ContainsKey(unit.type))
            {
                m_allPlacedUnitsSorted[unit.type] = new List<FVPlacedUnitData>();
            }
            m_allPlacedUnitsSorted[unit.type].Add(unit);
        }

        public void OnMapDataLoaded(LoadMapServiceCall.FVPlacedUnitDataAndMapRegions mapData)
        {
            // Copies the received array into a new list, then rebuilds the region set and the
            // by-type dictionary from scratch.
            m_allPlacedUnits = new List<FVPlacedUnitData>(mapData.placedUnitData);
            m_mapRegionsBought.Clear();
            for (int a = 0; a < mapData.mapRegions.Length; a++)
            {
                m_mapRegionsBought[mapData.mapRegions[a]] = true;
            }

            // sorting based onn item types
            m_allPlacedUnitsSorted.Clear();
            for (int a = 0; a < m_allPlacedUnits.Count; a++)
            {
                AddItemToMapUnitSortedList(m_allPlacedUnits[a]);
            }

            // start and end times should be set to proper values
            for (int a = 0; a < m_allPlacedUnits.Count; a++)
            {
                if (m_allPlacedUnits[a] != null)
                {
                    // DateTime.MinValue is the default when no value was set, and it is replaced
                    // by MaxValue. These setters mark the unit dirty when they change the value.
                    if (m_allPlacedUnits[a].timeOfIdleStart == System.DateTime.MinValue)
                    {
                        m_allPlacedUnits[a].timeOfIdleStart = System.DateTime.MaxValue;
                    }

                    if (m_allPlacedUnits[a].timeOfQueueStart == System.DateTime.MinValue)
                    {
                        m_allPlacedUnits[a].timeOfQueueStart = System.DateTime.MaxValue;
                    }

                    // Empty lists replace null ones, so DoWeHaveAnyFinishedProducts and
                    // CanAddItemToQueue can read Count.
                    if (m_allPlacedUnits[a].queueItems == null)
                    {
                        m_allPlacedUnits[a].queueItems = new List<eProductType>();
                    }

                    if (m_allPlacedUnits[a].completedItems == null)
                    {
                        m_allPlacedUnits[a].completedItems = new List<eProductType>();
                    }
                }
            }
        }

        /// <summary>
        /// Adds an already built unit to both the list and the by-type dictionary and leaves its id
        /// unchanged.
        /// </summary>
        public void AddNewPlacedUnit(FVPlacedUnitData newPlacedUnit)
        {
            m_allPlacedUnits.Add(newPlacedUnit);
            AddItemToMapUnitSortedList(newPlacedUnit);
        }
    }
}
