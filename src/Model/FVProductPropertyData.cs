/*
 * Holds one product's market limits, production rewards and per-level upgrade data, read from
 * JSON. It also keeps a runtime current level, which has no JSON mapping. GetProductionCount uses
 * that 1-based level to index the production-per-level array. GetMaxLevel takes the number of
 * levels from the length of the upgrade cost array.
 */
using Newtonsoft.Json;

namespace Model
{
	public class FVProductPropertyData
	{
		[JsonProperty("product_id")]
		public readonly eProductType Type;
		private int m_instantCompletionCost;
		private int m_maxCount, m_minCount;

		// product info
		private int m_maxCost, m_minCost;
		private int m_xpReward;
		private int m_coinReward;
		private int m_purchaseCost;

		// upgradation info
		private int[] costOfUpgradePerLevel;
		private int[] productionQuantityPerLevel;

		/// <summary>
		/// Current level is 1-based and starts at 1; SetCurrentLevel raises anything below 1 up to
		/// 1.
		/// </summary>
		private int currentLevel = 1;

		public FVProductPropertyData() { }

		public FVProductPropertyData(eProductType type)
		{
			this.Type = type;
		}

		[JsonProperty("min_cost")]
		public int MinCost
		{
			get
			{
				return m_minCost;
			}
			set
			{
				m_minCost = value;
			}
		}

		[JsonProperty("max_cost")]
		public int MaxCost
		{
			get
			{
				return m_maxCost;
			}
			set
			{
				m_maxCost = value;
			}
		}

		[JsonProperty("min_sellable_unit_count")]
		public int MinCount
		{
			get
			{
				return m_minCount;
			}
			set
			{
				m_minCount = value;
			}
		}

		[JsonProperty("max_sellable_unit_count")]
		public int MaxCount
		{
			get
			{
				return m_maxCount;
			}
			set
			{
				m_maxCount = value;
			}
		}

		[JsonProperty("xp_reward_when_produced")]
		public int XPReward
		{
			get
			{
				return m_xpReward;
			}
			set
			{
				m_xpReward = value;
			}
		}

		[JsonProperty("coins_rewarded_when_produced")]
		public int CoinReward
		{
			get
			{
				return m_coinReward;
			}
			set
			{
				m_coinReward = value;
			}
		}

		[JsonProperty("purchase_cost")]
		public int PurchaseCost
		{
			get
			{
				return m_purchaseCost;
			}
			set
			{
				m_purchaseCost = value;
			}
		}

		[JsonProperty("cost_of_completion_in_sapphires")]
		public int InstantCompletionCost
		{
			get
			{
				return m_instantCompletionCost;
			}
			set
			{
				m_instantCompletionCost = value;
			}
		}

		[JsonProperty("produce_per_level")]
		public int[] ProductionQuantityPerLevel
		{
			get
			{
				return productionQuantityPerLevel;
			}
			set
			{
				productionQuantityPerLevel = value;
			}
		}

		[JsonProperty("upgrade_cost_per_level")]
		public int[] CostOfUpgradePerLevel
		{
			get
			{
				return costOfUpgradePerLevel;
			}
			set
			{
				costOfUpgradePerLevel = value;
			}
		}

		/// <summary>
		/// The number of levels equals the number of entries in the upgrade cost array.
		/// </summary>
		public int GetMaxLevel()
		{
			return CostOfUpgradePerLevel.Length;
		}

		/// <summary>
		/// Example: 0 or -3 become 1. There is no upper clamp against GetMaxLevel, so the caller
		/// must keep the level within the length of ProductionQuantityPerLevel.
		/// </summary>
		public void SetCurrentLevel(int currentLevel)
		{
			this.currentLevel = currentLevel;

			if (this.currentLevel < 1)
			{
				this.currentLevel = 1;
			}
		}

		public int GetCurrentLevel()
		{
			return currentLevel;
		}

		public int GetProductionCount()
		{
			
			// Converts the 1-based level to an array index: level 1 reads index 0, level 3 reads
			// index 2.
			return productionQuantityPerLevel[currentLevel - 1];
		}
	}
}
