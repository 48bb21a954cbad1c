/*
 * Holds one market slot's listing as exchanged with the server in JSON, with Newtonsoft attributes
 * mapping the server's field names. The cost, product type and quantity setters raise a shared
 * dirty flag only when the value actually changes. The sold state is kept as a bool and converted
 * to and from the server's integer status codes, using the constants reached through
 * FVApplication.instance. Clear resets a slot to an empty active listing, and Copy pulls listing
 * fields from another box through the same setters, so both can raise the dirty flag.
 * FVMyMarketBox adds a fixed slot index and an advertisement end time, which FVPlayerData uses to
 * keep one object per slot.
 */
using System;

using Newtonsoft.Json;

namespace Model
{
    public class FVMarketBox
    {
        public FVMarketBox()
        { }

        protected int m_cost;
        [JsonProperty("cost")]
        public int cost
        {
            get
            {
                return m_cost;
            }
            set
            {
                // The dirty flag is raised only when the value differs, so writing 50 over 50
                // leaves it as it was; the field is assigned in both cases.
                if (m_cost != value)
                {
                    this.SetDirty();
                }
                this.m_cost = value;
            }
        }

        protected eProductType m_productType;
        [JsonProperty("product_id")]
        public eProductType productType
        {
            get
            {
                return m_productType;
            }
            set
            {
                if (this.m_productType != value)
                {
                    SetDirty();
                }
                this.m_productType = value;
            }
        }

        protected int m_quantity;
        [JsonProperty("count")]
        public int quantity
        {
            get
            {
                return m_quantity;
            }
            set
            {
                if (this.m_quantity != value)
                {
                    SetDirty();
                }
                this.m_quantity = value;
            }
        }

        /// <summary>
        /// The slot id is serialized as "user_market_id" and, unlike cost or quantity, changing it
        /// never raises the dirty flag.
        /// </summary>
        protected int m_boxIDInMarket;
        [JsonProperty("user_market_id")]
        public int boxIDInDeals
        {
            get
            {
                return m_boxIDInMarket;
            }
            set
            {
                m_boxIDInMarket = value;
            }
        }

        /// <summary>
        /// The status is held only as this bool, so any status code other than active or sold
        /// cannot be represented.
        /// </summary>
        protected bool m_isSold;
        [JsonProperty("status")]
        public int status
        {
            get
            {
                // With the default constants, a sold box reports 11 (CONTENT_SOLD) and an unsold
                // one reports 1 (CONTENT_ACTIVE).
                return this.m_isSold?FVApplication.instance.m_references.m_serverData.serverConstantsData.CONTENT_SOLD:FVApplication.instance.m_references.m_serverData.serverConstantsData.CONTENT_ACTIVE;
            }
            set
            {
                if (value == FVApplication.instance.m_references.m_serverData.serverConstantsData.CONTENT_ACTIVE)
                {
                    this.m_isSold = false;
                }
                else if (value == FVApplication.instance.m_references.m_serverData.serverConstantsData.CONTENT_SOLD)
                {
                    this.m_isSold = true;
                }
                else
                {
                    // Any other code, such as CONTENT_PENDING, only triggers the assert, and
                    // m_isSold keeps its previous value.
                    QDebug.Assert(false);
                }
            }
        }

        protected string m_userID;
        [JsonProperty("user_id")]
        public string userID
        {
            get
            {
                return m_userID;
            }
            set
            {
                this.m_userID = value;
            }
        }

        protected string m_userName;
        [JsonProperty("user_name")]
        public string userName
        {
            get
            {
                return m_userName;
            }
            set
            {
                this.m_userName = value;
            }
        }

        protected string m_purchasedByUserName;
        [JsonProperty("purchased_by_user_name")]
        public string purchasedByUserName
        {
            get
            {
                return this.m_purchasedByUserName;
            }
            set
            {
                this.m_purchasedByUserName = value;
            }
        }

        protected string m_userImageURL;

        /// <summary>
        /// Writes the flag directly, so unlike the status setter no server code is checked and the
        /// dirty flag is not raised.
        /// </summary>
        public bool isSold { get { return m_isSold; } set { m_isSold = value; } }

        /// <summary>
        /// Raised by SetDirty and cleared by ClearDirty; it is read through FVMyMarketBox.IsDirty.
        /// </summary>
        protected bool m_isDirty;
        public void ClearDirty()
        {
            this.m_isDirty = false;
        }

        public void SetDirty()
        {
            this.m_isDirty = true;
        }

        /// <summary>
        /// Returns the slot to an empty active listing. The product type, quantity and cost go
        /// through their setters, so they raise the dirty flag only if they were not already empty.
        /// The id becomes -1 and the user id is written straight to its field. userName and
        /// purchasedByUserName keep their values.
        /// </summary>
        public virtual void Clear()
        {
            productType = eProductType.NONE;
            quantity = 0;
            cost = 0;
            boxIDInDeals = -1;
            status = FVApplication.instance.m_references.m_serverData.serverConstantsData.CONTENT_ACTIVE;
            m_userID = String.Empty;
        }

        /// <summary>
        /// Copies through the setters, so only fields whose values change raise the dirty flag.
        /// userName is not among the copied fields.
        /// </summary>
        public virtual void Copy(FVMarketBox other)
        {
            this.productType = other.productType;
            this.quantity = other.quantity;
            this.cost = other.cost;
            this.boxIDInDeals = other.boxIDInDeals;
            // Goes through the other box's getter and this box's setter, so only the active or
            // sold state carries over.
            this.status = other.status;
            this.m_userID = other.userID;
            this.purchasedByUserName = other.purchasedByUserName;
        }
    }

    /// <summary>
    /// The player's own market slot. boxID is its fixed slot index, and
    /// FVPlayerData.OnMyMarketLoaded creates one for each index from 0 to
    /// FVConstants.MAX_MARKET_SLOTS - 1.
    /// </summary>
    public class FVMyMarketBox : FVMarketBox
    {
        [JsonProperty("box_id")]
        public readonly int boxID;

        /// <summary>
        /// Backing field for advertizementEndTime below; its setter does not raise the dirty flag.
        /// </summary>
        private DateTime m_advertizementEndTime;
        [JsonIgnore]
        public bool IsDirty { get { return this.m_isDirty; } }

        [JsonProperty("market_end_time")]
        public DateTime advertizementEndTime
        {
            get
            {
                return this.m_advertizementEndTime;
            }
            set
            {
                this.m_advertizementEndTime = value;
            }
        }

        public FVMyMarketBox(int boxID)
        {
            this.boxID = boxID;
        }

        public override void Copy(FVMarketBox other)
        {
            base.Copy(other);
            // When the source is a plain FVMarketBox, this slot keeps its own end time.
            if (other is FVMyMarketBox)
            {
                this.advertizementEndTime = (other as FVMyMarketBox).advertizementEndTime;
            }
        }
    }
}
