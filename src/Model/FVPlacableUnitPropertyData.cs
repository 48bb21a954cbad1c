/*
 * Holds the costs and timings of one placable unit type, read from JSON. The two per-level upgrade
 * cost lists arrive as JSON-encoded strings through write-only properties. Their setters parse the
 * strings into int arrays, which the HC and SC properties expose; a null or empty string leaves
 * the array as it was. CanExpire treats any positive expiry time as a unit that expires.
 */
using Newtonsoft.Json;

namespace Model
{
	public class FVPlacableUnitPropertyData
	{
		[JsonProperty("placeable_unit_id")]
		public readonly ePlacableUnitType Type;
		private int m_cost_sc;
		private int m_cost_hc;
		private int[] m_costOfUpgrade_hc;
		private int[] m_costOfUpgrade_sc;
		private long constructionTime;
		private long expiryTime;

		private int m_instantCompletionCost;

		public FVPlacableUnitPropertyData() { }

		public FVPlacableUnitPropertyData(ePlacableUnitType type)
		{
			this.Type = type;
		}

		[JsonProperty("cost_in_coins")]
		public int Cost_SC
		{
			get
			{
				return m_cost_sc;
			}
			set
			{
				m_cost_sc = value;
			}
		}

		[JsonProperty("cost_in_sapphires")]
		public int Cost_HC
		{
			get
			{
				return m_cost_hc;
			}
			set
			{
				m_cost_hc = value;
			}
		}

		[JsonProperty("construction_time")]
		public long ConstructionTime
		{
			get
			{
				return constructionTime;
			}
			set
			{
				constructionTime = value;
			}
		}

		[JsonProperty("expiry_time")]
		public long ExpiryTime
		{
			get
			{
				return expiryTime;
			}
			set
			{
				expiryTime = value;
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

		// we will read these string json and convert them to array format separately
		[JsonProperty("cost_per_level_in_sapphires")]
		public string CostOfUpgrades_in_HC_FromServer
		{
			// Parses a string such as "[10,20,30]" into {10, 20, 30}; a malformed string makes
			// JsonConvert throw while the object is being deserialized.
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					m_costOfUpgrade_hc = JsonConvert.DeserializeObject<int[]>(value);
				}
			}
		}

		/// <summary>
		/// Shares its backing array with CostOfUpgrades_in_HC_FromServer. It is ignored by JSON, so
		/// from data it is only filled through the string form.
		/// </summary>
		[JsonIgnore]
		public int[] CostOfUpgrades_hc
		{
			get
			{
				return m_costOfUpgrade_hc;
			}
			set
			{
				m_costOfUpgrade_hc = value;
			}
		}

		// we will read these string json and convert them to array format separately
		[JsonProperty("cost_per_level_in_coins")]
		public string CostOfUpgrades_in_SC_FromServer
		{
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					m_costOfUpgrade_sc = JsonConvert.DeserializeObject<int[]>(value);
				}
			}
		}

		[JsonIgnore]
		public int[] CostOfUpgrades_sc
		{
			get
			{
				return m_costOfUpgrade_sc;
			}
			set
			{
				m_costOfUpgrade_sc = value;
			}
		}

		/// <summary>
		/// An expiryTime of zero or below means the unit never expires.
		/// </summary>
		public bool CanExpire()
		{
			return expiryTime > 0;
		}
	}
}
