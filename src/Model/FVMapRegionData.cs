/*
 * Holds one map region's data as read from JSON. The two write-only currency properties exist only
 * for deserialization: each incoming amount goes into the shared cost object under coins or
 * sapphires, and callers read the result through cost.
 */
using Newtonsoft.Json;

namespace Model
{
    public class FVMapRegionData
    {
        [JsonProperty("map_region_id")]
        public int regionID
        {
            get { return m_regionID; }
            set { m_regionID = value; }
        }
        private int m_regionID;

        [JsonProperty("currency_sc")]
        public int currency_sc
        {
            set
            {
                m_cost.Set(eCurrency.COINS, value);
            }
        }

        [JsonProperty("currency_hc")]
        public int currency_hc
        {
            set
            {
                m_cost.Set(eCurrency.SAPPHIRES, value);
            }
        }

        /// <summary>
        /// Created with the instance so the currency setters always have a target while JSON is
        /// being read.
        /// </summary>
        private FVCost m_cost = new FVCost();
        public FVCost cost
        {
            get { return m_cost; }
        }
    }

}
