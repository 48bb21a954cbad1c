/*
 * Central store for the configuration tables loaded from server data: products, placable units,
 * map regions, levels and a constants object. Each OnXLoaded method expects an empty table and a
 * non-null array, asserts that keys are unique, and indexes the entries by their type or id.
 * OnLevelPropertiesLoaded also walks the levels in ascending order, running Init on each and
 * merging it with its predecessor. It then keeps the highest level as maxLevelPropertyData. The
 * getters return the live dictionaries, not copies.
 */
using System.Collections;
using System.Collections.Generic;

namespace Model
{
	public class FVServerData
	{

		private FVServerConstantsData m_serverConstantsData;

		private Dictionary<eProductType, FVProductPropertyData> m_productProperties = new Dictionary<eProductType, FVProductPropertyData>();
		private Dictionary<ePlacableUnitType,FVPlacableUnitPropertyData> m_buildingProperties = new Dictionary<ePlacableUnitType, FVPlacableUnitPropertyData>();
		private Dictionary<int, FVMapRegionData> m_mapRegionData = new Dictionary<int, FVMapRegionData>();
		/// <summary>
		/// Sorted by level number so the merge walk in OnLevelPropertiesLoaded runs from the lowest
		/// level to the highest.
		/// </summary>
		private SortedDictionary<int, FVLevelPropertyData> m_levelPropertyDataSorted = new SortedDictionary<int, FVLevelPropertyData>();

		// Use this to find max placable units buildable
		public FVLevelPropertyData maxLevelPropertyData;

		public FVServerData() { }

		public Dictionary<eProductType, FVProductPropertyData> ProductPropertyData
		{
			get
			{
				return this.m_productProperties;
			}
		}

		/// <summary>
		/// Exposed as IDictionary, but enumeration still follows the sorted order of the underlying
		/// table.
		/// </summary>
		public IDictionary<int, FVLevelPropertyData> LevelPropertyData
		{
			get
			{
				return this.m_levelPropertyDataSorted;
			}
		}

		public Dictionary<ePlacableUnitType, FVPlacableUnitPropertyData> PlacableUnitPropertyData
		{
			get
			{ 
				return this.m_buildingProperties;
			}
		}

		public Dictionary<int, FVMapRegionData> mapRegionData
		{
			get
			{ 
				return this.m_mapRegionData;
			}
		}

		public FVServerConstantsData serverConstantsData
		{
			get
			{ 
				return this.m_serverConstantsData;
			}
		}


		public void OnLevelPropertiesLoaded(FVLevelPropertyData[] levelProperties)
		{
			QDebug.Assert(this.m_levelPropertyDataSorted.Count == 0, string.Empty);
			QDebug.Assert(levelProperties != null, string.Empty);
			for (int i = 0; i < levelProperties.Length; ++i)
			{
				QDebug.Assert(!m_levelPropertyDataSorted.ContainsKey(levelProperties[i].LevelNumber), string.Empty);
				// Indexer assignment means a duplicate level number replaces the earlier entry
				// instead of throwing.
				m_levelPropertyDataSorted[levelProperties[i].LevelNumber] = levelProperties[i];
			}

			FVLevelPropertyData prevData = null;
			FVLevelPropertyData thisData = null;

			foreach (int levelnumber in m_levelPropertyDataSorted.Keys)
			{
				thisData = m_levelPropertyDataSorted[levelnumber];
				// Init must run before the merge, because the next iteration reads this level's
				// tables as prevData.
				thisData.Init();

				if (prevData != null)
				{
					// prevData already holds all lower levels, so one merge per level gives a
					// running total. Example: levels 1, 2 and 3 that each unlock unit A once give
					// A=1, 2 and 3.
					thisData.CommulatePreviousLevelProperties(prevData);
					prevData.AssignNextLevelData(thisData);
					thisData.AssignPreviousLevelData(prevData);
				}

				// After the loop, thisData is the highest-numbered level, or null if the array was
				// empty.
				prevData = thisData;
			}

			// last lvl has all units available!
			maxLevelPropertyData = thisData;
		}

		public void OnProductPropertiesLoaded(FVProductPropertyData[] productProperties)
		{
			QDebug.Assert(this.m_productProperties.Count == 0, string.Empty);
			QDebug.Assert(productProperties != null, string.Empty);
			for (int i = 0; i < productProperties.Length; ++i)
			{
				QDebug.Assert(!m_productProperties.ContainsKey(productProperties[i].Type), string.Empty);
				m_productProperties[productProperties[i].Type] = productProperties[i];
			}
		}

		public void OnBuildingPropertiesLoaded(FVPlacableUnitPropertyData[] buildingPropertyData)
		{
			QDebug.Assert(this.m_buildingProperties.Count == 0, string.Empty);
			QDebug.Assert(buildingPropertyData != null, string.Empty);
			for (int i = 0; i < buildingPropertyData.Length; ++i)
			{
				QDebug.Assert(!this.m_buildingProperties.ContainsKey(buildingPropertyData[i].Type), string.Empty);
				this.m_buildingProperties[buildingPropertyData[i].Type] = buildingPropertyData[i];
			}
		}

		public void OnMapRegionPropertiesLoaded(FVMapRegionData[] mapregionPropertyData)
		{
			QDebug.Assert(this.m_mapRegionData.Count == 0, string.Empty);
			QDebug.Assert(mapregionPropertyData != null, string.Empty);
			for (int i = 0; i < mapregionPropertyData.Length; ++i)
			{
				QDebug.Assert(!this.m_mapRegionData.ContainsKey(mapregionPropertyData[i].regionID), string.Empty);
				this.m_mapRegionData[mapregionPropertyData[i].regionID] = mapregionPropertyData[i];
			}
		}

		public void OnGameConstantsLoaded(FVServerConstantsData data)
		{
			this.m_serverConstantsData = data;
		}

		/// <summary>
		/// Returns null for an unknown type, whereas GetProductPropertyData asserts and indexes
		/// directly.
		/// </summary>
		public FVPlacableUnitPropertyData GetPlacableObjectPropertyData(ePlacableUnitType type)
		{
			if (m_buildingProperties.ContainsKey(type))
			{
				return m_buildingProperties[type];
			} else
			{
				return null;
			}
		}

		public FVProductPropertyData GetProductPropertyData(eProductType type)
		{
			// The dictionary indexer throws KeyNotFoundException for an unknown type.
			QDebug.Assert(this.m_productProperties.ContainsKey(type), string.Empty);
			return this.m_productProperties[type];
		}
	}
}
