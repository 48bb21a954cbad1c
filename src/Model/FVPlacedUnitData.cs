/*
 * Holds the saved state of one unit placed on the map: its server id, parent id, type, state,
 * primary and secondary grid cells, production queue and finished items, queue and idle start
 * times, level and expiry. Most setters mark the unit dirty only when a value changes, so callers
 * can read IsDirty to detect unsaved edits and call ClearDirty after saving. Grid cells are
 * serialized as separate x and y integers that write into the IntVector2 fields. The expiry
 * arrives as a number of seconds and is turned into an absolute UTC time when it is set. The
 * "current_level" value serves both as the unit's level and as the size limit of its queue.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model
{
    public class FVPlacedUnitData
    {
        private int m_objectID;

        [JsonProperty("user_placeable_unit_id")]
        public int objectId
        {
            get { return m_objectID; }
            // An id can be assigned while the current one is zero or negative, which covers the -1
            // used by FVPlayerData.AddPlacebleUnit. After that it is locked. For example, -1 to 42
            // is accepted and marks the unit dirty, 42 to 57 only asserts and stays 42, and
            // writing 0 is ignored silently.
            set
            {
                if ((m_objectID <= 0))
                {
                    m_objectID = value;
                    // This runs even when the new value equals the old one, so writing -1 over -1
                    // still marks the unit dirty.
                    MarkAsDirty();
                }
                else if (m_objectID != value && value != 0)
                {
                    QDebug.Assert(false, "Object ID of the placed Data is changed from " + m_objectID + " to " + value);
                }
            }
        }

        private int m_parentObjectID;

        /// <summary>
        /// Changing the parent id does not mark the unit dirty.
        /// </summary>
        [JsonProperty("parent_placeable_unit_id")]
        public int parentObjectID { get { return m_parentObjectID; }
            set { m_parentObjectID = value; }
        }

        private ePlacableUnitType m_type;

        [JsonProperty("type")]
        public ePlacableUnitType type
        {
            get { return m_type; }
            set
            {
                if ((m_type != value))
                {
                    m_type = value;
                    MarkAsDirty();
                }
            }
        }

        private ePlacableUnitState m_state;

        [JsonProperty("state")]
        public ePlacableUnitState state
        {
            get { return m_state; }
            set
            {
                if ((m_state != value))
                {
                    m_state = value;
                    MarkAsDirty();
                }
            }
        }

        private IntVector2 m_gridPosition;

        /// <summary>
        /// Left out of the JSON; the position travels through gridPositionX and gridPositionY
        /// below.
        /// </summary>
        [JsonIgnore]
        public IntVector2 gridPosition
        {
            get
            {
				return m_gridPosition;
            }
            set
            {
                if (m_gridPosition != value)
                {
                    m_gridPosition = value;
                    MarkAsDirty();
                }
            }
        }

        [JsonProperty("x_position")]
        public int gridPositionX
        {
            get { return m_gridPosition.x; }
            set
            {
                if (m_gridPosition.x != value)
                {
                    // Changes only one component of the stored position and leaves the other as it
                    // was.
                    m_gridPosition.x = value;
                    MarkAsDirty();
                }
            }
        }

        [JsonProperty("y_position")]
        public int gridPositionY
        {
            get { return m_gridPosition.y; }
            set
            {
                if (m_gridPosition.y != value)
                {
                    m_gridPosition.y = value;
                    MarkAsDirty();
                }
            }
        }

        private IntVector2 m_secondaryGridPosition;

		/// <summary>
		/// Also left out of the JSON. Unlike its X and Y setters, this whole-value setter never
		/// marks the unit dirty.
		/// </summary>
		[JsonIgnore]
        public IntVector2 secondaryGridPosition
        {
            get { return m_secondaryGridPosition; }
            set
            {
                if (m_secondaryGridPosition != value)
                {
                    m_secondaryGridPosition = value;
                }
            }
        }

        [JsonProperty("x_secondary_position")]
        public int secondaryGridPositionX
        {
            get { return m_secondaryGridPosition.x; }
            set
            {
                if (m_secondaryGridPosition.x != value)
                {
                    m_secondaryGridPosition.x = value;
                    MarkAsDirty();
                }
            }
        }

        [JsonProperty("y_secondary_position")]
        public int secondaryGridPositionY
        {
            get { return m_secondaryGridPosition.y; }
            set
            {
                if (m_secondaryGridPosition.y != value)
                {
                    m_secondaryGridPosition.y = value;
                    MarkAsDirty();
                }
            }
        }

        /// <summary>
        /// Both lists start out non-null, but deserialization may replace them with null;
        /// FVPlayerData.OnMapDataLoaded puts empty lists back in that case.
        /// </summary>
        private List<eProductType> m_queueItemTypes = new List<eProductType>();

        [JsonProperty("queue")]
        public List<eProductType> queueItems
        {
            get { return m_queueItemTypes; }
            set
            {
                m_queueItemTypes = value;
            }
        }

        private List<eProductType> m_completedItems = new List<eProductType>();

        [JsonProperty("completed_item_type")]
        public List<eProductType> completedItems
        {
            get { return m_completedItems; }
            set
            {
                m_completedItems = value;
            }
        }

        /// <summary>
        /// A null list counts the same as an empty one and gives false.
        /// </summary>
        public bool DoWeHaveAnyFinishedProducts()
        {
            if (completedItems != null && completedItems.Count > 0)
            {
                return true;
            }
            
            return false;
        }

        public bool CanAddItemToQueue()
        {
            // The queue is full once its length reaches the limit. With the default limit of 1 and
            // one item queued, this returns false.
            if (queueItems.Count < m_maxUnlockedQueueCount) { return true; }
            return false;
        }

        private DateTime m_timeOfQueueStart;

        [JsonProperty("queue_start_time")]
        public DateTime timeOfQueueStart
        {
            get { return m_timeOfQueueStart; }
            set
            {
                if (m_timeOfQueueStart != value)
                {
                    m_timeOfQueueStart = value;
                    MarkAsDirty();
                }
            }
        }

        private DateTime m_timeOfIdleStart;

        [JsonProperty("idle_start_time")]
        public DateTime timeOfIdleStart
        {
            get { return m_timeOfIdleStart; }
            set
            {
                if (m_timeOfIdleStart != value)
                {
                    m_timeOfIdleStart = value;
                    MarkAsDirty();
                }
            }
        }

        /// <summary>
        /// Starts at 1 and is overwritten from "current_level". GetLevel and
        /// GetMaxUnlockedQueueCount both return it.
        /// </summary>
        private int m_maxUnlockedQueueCount = 1;

        /// <summary>
        /// A setter-only property: JSON can write the value, but reading it goes through GetLevel
        /// or GetMaxUnlockedQueueCount.
        /// </summary>
        [JsonProperty("current_level")]
        public int maxUnlockedQueueCount
        {
            set
            {
                m_maxUnlockedQueueCount = value;
                // The assert runs after the assignment, so a zero or negative value is still
                // stored.
                QDebug.Assert(m_maxUnlockedQueueCount > 0, string.Empty);
            }
        }

        private long m_expiryTime;

        [JsonProperty("expiry_time")]
        public long expiryTime
        {
            get { return m_expiryTime; }
            set
            {
                m_expiryTime = value;
                // The value counts seconds from the current server time, so setting 3600 at 10:00
                // UTC gives an expiry at 11:00 UTC. The time is fixed when the property is set,
                // not when it is read.
                expiresAtUTC = QServerTime.GetUTC.AddSeconds(m_expiryTime);
            }
        }
        [JsonIgnore]
        public DateTime expiresAtUTC { get; private set; }

        public bool IsGoingToExpire()
        {
            // Only a positive expiryTime means the unit has an expiry at all.
            return m_expiryTime > 0;
        }

        public bool IsExpired()
        {
            // A unit with no expiry is never expired; otherwise it expires once the remaining
            // seconds reach zero or less.
            return IsGoingToExpire() ? (expiresAtUTC - QServerTime.GetUTC).TotalSeconds <= 0 : false;
        }

        public int GetLevel()
        {
            return m_maxUnlockedQueueCount;
        }

        public void IncrementQueueCount_Dirty()
        {
            // Raises the limit by one without calling MarkAsDirty.
            m_maxUnlockedQueueCount++;
        }

        public int GetMaxUnlockedQueueCount()
        {
            return m_maxUnlockedQueueCount;
        }

        public FVPlacedUnitData(ePlacableUnitType type)
        {
            // Goes through the type setter, which marks the unit dirty whenever the type differs
            // from the enum's default value.
            this.type = type;
        }

        private bool m_dirty;

        [JsonIgnore]
        public bool IsDirty { get { return m_dirty; } }

        public void ClearDirty()
        {
            m_dirty = false;
        }
        public void MarkAsDirty()
        {
            m_dirty = true;
        }
    }
}
