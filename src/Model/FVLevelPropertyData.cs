/*
 * Describes one player level read from JSON and turns its raw unlock arrays into lookup tables.
 * Init fills the tables from this level's own arrays, counting repeated placable units and reward
 * products. CommulatePreviousLevelProperties then merges in the previous level's tables, which
 * were already merged. When levels are processed in ascending order, each level ends up holding
 * everything unlocked up to and including itself. The IsXUnlocked and GetMaxPlacableUnits queries
 * read only these tables, so they find nothing before Init runs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model
{
	public class FVLevelPropertyData
	{
		[JsonProperty("level_id")]
		public readonly int LevelNumber;
		private int m_maxXP, m_minXP;
		private eProductType[] m_unlockedProductList;
		private ePlacableUnitType[] m_unlockedPlacableUnitList;
		private int[] m_unlockedMapRegionList;
		private int[] m_rewardedProductList;
		/// <summary>
		/// Set by CommulatePreviousLevelProperties so that a second merge trips the assert; a
		/// second merge would add the previous level's placable counts twice.
		/// </summary>
		private bool m_haveIAddedAlready;

		[JsonIgnore]
		public Dictionary<int, int> rewardProductsSorted = new Dictionary<int, int>();

		[JsonIgnore]
		public Dictionary<eProductType, bool> AllAvailableProducts = new Dictionary<eProductType, bool>();

		[JsonIgnore]
		public Dictionary<ePlacableUnitType, int> AllAvailablePlacableUnits = new Dictionary<ePlacableUnitType, int>();

		[JsonIgnore]
		public SortedDictionary<int, bool> AllAvailableRegionsUnits = new SortedDictionary<int, bool>();

		public FVLevelPropertyData() { }

		public FVLevelPropertyData(int levelNumber)
		{
			this.LevelNumber = levelNumber;
			QDebug.Assert(levelNumber > 0, string.Empty);
		}

		[JsonProperty("points_start_count")]
		public int MinXP
		{
			get
			{
				return m_minXP;
			}
			set
			{
				m_minXP = value;
			}
		}

		[JsonProperty("points_end_count")]
		public int MaxXP
		{
			get
			{
				return m_maxXP;
			}
			set
			{
				m_maxXP = value;
			}
		}

		[JsonProperty("unlocked_product_list")]
		public eProductType[] unlockedProductList
		{
			get
			{ 
				return m_unlockedProductList;
			}
			set
			{
				m_unlockedProductList = value;
			}
		}


		[JsonProperty("unlocked_placeable_unit_list")]
		public ePlacableUnitType[] unlockedPlacableUnitList
		{
			get
			{ 
				return m_unlockedPlacableUnitList;
			}
			set
			{
				m_unlockedPlacableUnitList = value;
			}
		}

		[JsonProperty("unlocked_map_region")]
		public int[] unlockedMapRegionList
		{
			get
			{ 
				return m_unlockedMapRegionList;
			}
			set
			{
				m_unlockedMapRegionList = value;
			}
		}

		[JsonProperty("reward_product")]
		public int[] rewardedProductList
		{
			get
			{ 
				return m_rewardedProductList;
			}
			set
			{
				m_rewardedProductList = value;
			}
		}


		/// <summary>
		/// Adds this level's own unlocks to the lookup tables and skips any array that is null.
		/// Products and regions are only marked present, so repeating them is harmless. Placable
		/// units and rewards are counted, so calling Init twice doubles them. Example:
		/// unlockedPlacableUnitList [A, A, B] yields A=2, B=1.
		/// </summary>
		public void Init()
		{
			if (unlockedProductList != null)
			{
				for (int i = 0; i < unlockedProductList.Length; ++i)
				{ 
					AllAvailableProducts[unlockedProductList[i]] = true;
				}
			}

			if (unlockedMapRegionList != null)
			{
				for (int i = 0; i < unlockedMapRegionList.Length; ++i)
				{ 
					AllAvailableRegionsUnits[unlockedMapRegionList[i]] = true;
				}
			}

			// placable uses summation
			if (unlockedPlacableUnitList != null)
			{
				for (int i = 0; i < unlockedPlacableUnitList.Length; ++i)
				{ 
					if (AllAvailablePlacableUnits.ContainsKey(unlockedPlacableUnitList[i]))
					{
						AllAvailablePlacableUnits[unlockedPlacableUnitList[i]] = AllAvailablePlacableUnits[unlockedPlacableUnitList[i]] + 1;
					} else
					{
						AllAvailablePlacableUnits[unlockedPlacableUnitList[i]] = 1;
					}
				}
			}

			if (rewardedProductList != null)
			{
				for (int i = 0; i < rewardedProductList.Length; ++i)
				{ 
					if (!rewardProductsSorted.ContainsKey(rewardedProductList[i]))
					{
						rewardProductsSorted[rewardedProductList[i]] = 1;
					}
					// summation
					else
					{
						rewardProductsSorted[rewardedProductList[i]] = rewardProductsSorted[rewardedProductList[i]] + 1;
					}
				}
			}
		}

		/// <summary>
		/// Copies the presence of products and regions from levelData and adds its placable counts
		/// to this level's own counts. Example: previous has A=2, this level has A=1 and B=1,
		/// result A=3, B=1.
		/// </summary>
		private void Commulate(FVLevelPropertyData levelData)
		{

			if (levelData.AllAvailableProducts != null)
			{
				foreach (eProductType product in levelData.AllAvailableProducts.Keys)
				{
					AllAvailableProducts[product] = levelData.AllAvailableProducts[product];
				}
			}

			if (levelData.AllAvailableRegionsUnits != null)
			{
				foreach (int mapregion in levelData.AllAvailableRegionsUnits.Keys)
				{
					AllAvailableRegionsUnits[mapregion] = levelData.AllAvailableRegionsUnits[mapregion];
				}
			}

			if (levelData.AllAvailablePlacableUnits != null)
			{
				foreach (ePlacableUnitType placableUnits in levelData.AllAvailablePlacableUnits.Keys)
				{
					if (AllAvailablePlacableUnits.ContainsKey(placableUnits))
					{
						AllAvailablePlacableUnits[placableUnits] += levelData.AllAvailablePlacableUnits[placableUnits];
					} else
					{
						AllAvailablePlacableUnits[placableUnits] = levelData.AllAvailablePlacableUnits[placableUnits];
					}
				}
			}
		}


		public void CommulatePreviousLevelProperties(FVLevelPropertyData beforeLevel)
		{
			// Guards against merging twice, which would inflate the placable counts.
			QDebug.Assert(!m_haveIAddedAlready, string.Empty);
			this.m_haveIAddedAlready = true;
			// Expects beforeLevel to be exactly one level lower, so the chain is built from
			// consecutive level numbers.
			QDebug.Assert(LevelNumber == beforeLevel.LevelNumber + 1, string.Empty);
			Commulate(beforeLevel);
		}

		public bool IsProductUnlocked(eProductType type)
		{
			return AllAvailableProducts.ContainsKey(type);
		}

		public bool IsPlacableUnitUnlocked(ePlacableUnitType type)
		{
			return AllAvailablePlacableUnits.ContainsKey(type);
		}

		/// <summary>
		/// Returns the count merged up to this level, or 0 for a unit not unlocked yet.
		/// </summary>
		public int GetMaxPlacableUnits(ePlacableUnitType type)
		{
			return AllAvailablePlacableUnits.ContainsKey(type) ? AllAvailablePlacableUnits[type] : 0;
		}

		public bool IsRegionUnlocked(int regionID)
		{
			return AllAvailableRegionsUnits.ContainsKey(regionID);
		}

		/// <summary>
		/// Only stores the link; no unlock data is merged here.
		/// </summary>
		public void AssignPreviousLevelData(FVLevelPropertyData previousLevelData)
		{
			this.previousLevelData = previousLevelData;
		}

		public void AssignNextLevelData(FVLevelPropertyData nextLevelData)
		{
			this.nextLevelData = nextLevelData;
		}

		public FVLevelPropertyData previousLevelData { get; private set; }

		public FVLevelPropertyData nextLevelData { get; private set; }
	}
}
