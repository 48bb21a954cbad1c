using Newtonsoft.Json;

namespace Model
{
    public class FVInventoryItem
    {
        private bool                    m_isDirty;

        /// <summary>
        /// Ignored so the type is written once, under product_id, and not again as this public
        /// field.
        /// </summary>
        [JsonIgnore]
        public readonly eProductType    m_type;
        
        private int                     m_quantity  = 0;

        /// <summary>
        /// A new item starts at zero and not dirty.
        /// </summary>
        public FVInventoryItem(eProductType type)
        {
            m_type = type;
        }

        /// <summary>
        /// The type of the item.
        /// </summary>
        [JsonProperty("product_id")]
        public eProductType type
        {
            get { return m_type; }
        }

        /// <summary>
        /// The current quantity of the item in the inventory
        /// </summary>
        [JsonProperty("count")]
        public int quantity
        {
            get { return m_quantity; }

            set
            {
                // Assigning the same count leaves the dirty flag alone, so only real changes get
                // saved. The flag stays set until ClearDirty is called.
                if(m_quantity != value)
                {
                    SetDirty();
                }

                m_quantity = value;
            }
        }

        /// <summary>
        /// Has this inventory item been updated since the last time it was saved
        /// </summary>
        [JsonIgnore]
        public bool IsDirty
        {
            get { return m_isDirty; }
        }

        public void ClearDirty()
        {
            m_isDirty = false;
        }

        public void SetDirty()
        {
            m_isDirty = true;
        }
    }
}
