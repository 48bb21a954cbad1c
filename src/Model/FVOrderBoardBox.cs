/*
 * Describes one order on the order board as loaded from the server: its requested products,
 * currency and point rewards, required level, raw-materials or completed-goods type, and slot
 * number. FVPlayerData keys these boxes first by Filter and then by boxID. Copy refreshes an
 * existing box in place from a newer one with the same key. Callers may attach an arbitrary object
 * through SetCustomData, and ToString builds a multi-line text of the order for debugging.
 */
using Newtonsoft.Json;

using UnityEngine;

namespace Model
{
    public class FVOrderBoardBox
    {
        private ProductAndCountForOrderBoard[] m_productList;
        [JsonProperty("product_list")]
        public ProductAndCountForOrderBoard[] productList
        {
            get
            {
                return m_productList;
            }
            set
            {
                m_productList = value;
            }
        }

        private int m_orderID;
        [JsonProperty("order_id")]
        public int OrderID
        {
            get
            {
                return m_orderID;
            }
            set
            {
                m_orderID = value;
            }
        }

        /// <summary>
        /// RAW_MATERIALS is 1 and COMPLETED_GOODS is 2. COUNT is also set to 2, so it equals
        /// COMPLETED_GOODS and gives the number of real types rather than a value past them.
        /// </summary>
        public enum eOrderBoxType
        {
            UNKNOWN = 0,
            RAW_MATERIALS,
            COMPLETED_GOODS,
            COUNT = 2
        }
        /// <summary>
        /// Read from "type"; it selects which inner dictionary of FVPlayerData.m_orderBoardBoxes
        /// holds this box.
        /// </summary>
        private eOrderBoxType m_filterValue;
        [JsonProperty("type")]
        public eOrderBoxType Filter
        {
            get
            {
                return m_filterValue;
            }
            set
            {
                m_filterValue = value;
            }
        }

        private int m_currency;
        [JsonProperty("currency")]
        public int Currency
        {
            get
            {
                return m_currency;
            }
            set
            {
                m_currency = value;
            }
        }

        private int m_points;
        [JsonProperty("points")]
        public int Points
        {
            get
            {
                return m_points;
            }
            set
            {
                m_points = value;
            }
        }

        private int m_forUserLevel;
        [JsonProperty("level_id")]
        public int UserLevel
        {
            get
            {
                return m_forUserLevel;
            }
            set
            {
                m_forUserLevel = value;
            }
        }

        private int m_boxID;
        [JsonProperty("order_box_number")]
        public int boxID
        {
            get
            {
                return m_boxID;
            }
            set
            {
                m_boxID = value;
            }
        }

        public FVOrderBoardBox()
        { }

        /// <summary>
        /// Private and without a JsonProperty, so Newtonsoft leaves it out of the JSON by default;
        /// it exists only on this client object.
        /// </summary>
        private object m_customData;
        public void SetCustomData(object customData)
        {
            m_customData = customData;
        }
        public object GetCustomData()
        {
            return m_customData;
        }

        /// <summary>
        /// The boxes must share boxID and Filter, because those form the dictionary key and are not
        /// copied. productList is assigned by reference, so afterwards both boxes share one array.
        /// </summary>
        public void Copy(FVOrderBoardBox other)
        {
            QDebug.Assert(this.boxID == other.boxID && this.Filter == other.Filter);
            this.OrderID = other.OrderID;
            this.Currency = other.Currency;
            this.Points = other.Points;
            this.UserLevel = other.UserLevel;
            this.productList = other.productList;
        }

        public override string ToString()
        {
            // Any filter other than RAW_MATERIALS, including UNKNOWN, is labelled "Completed
            // Goods", and the "cost" shown is the currency field.
            string toRetVal = "Order:" + m_orderID + " " + ((Filter == eOrderBoxType.RAW_MATERIALS) ? "Raw Materials" : "Completed Goods") + "\ncost:" + m_currency + "\nproducts:";
            if (m_productList != null && m_productList.Length > 0)
            {
                for (int a = 0; a < m_productList.Length; a++)
                {
                    // Each product adds its own line ending in a comma. For example, order 7 for
                    // 30 currency with two units of one product gives "Order:7 Raw
                    // Materials\ncost:30\nproducts:\n\t<type>(2),".
                    toRetVal += "\n\t" + m_productList[a].productType + "(" + m_productList[a].quantity + "),";
                }
            }
            else
            {
                toRetVal += "null";
            }
            return toRetVal;
        }

        /// <summary>
        /// Overrides the base product and count members only to give them the order board's JSON
        /// names "product_id" and "count".
        /// </summary>
        public class ProductAndCountForOrderBoard : ProductAndCount
        {
            public ProductAndCountForOrderBoard()
            {
            }

            [JsonProperty("product_id")]
            public override eProductType productType { get { return this.m_productType; } set { this.m_productType = value; } }

            [JsonProperty("count")]
            public override int quantity { get { return this.m_count; } set { this.m_count = value; } }
        }
    }
}
