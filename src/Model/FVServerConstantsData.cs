/*
 * Holds constants shared with the server: integer content status codes with built-in values, plus
 * settings read from JSON for advertisement costs and durations, truck delivery time, game and API
 * versions, and club join costs. FVMarketBox uses CONTENT_ACTIVE and CONTENT_SOLD to convert its
 * sold flag into a status code.
 */
using Newtonsoft.Json;

namespace Model
{
    public class FVServerConstantsData
    {
        #region CONTENT CONSTANTS

        /// <summary>
        /// FVMarketBox.status needs CONTENT_ACTIVE and CONTENT_SOLD to differ, because it tells the
        /// two states apart by these values.
        /// </summary>
        public readonly int CONTENT_ACTIVE = 1;

        public readonly int CONTENT_INACTIVE = 2;

        public readonly int CONTENT_INPROGRESS = 4;

        public readonly int CONTENT_DELETED = 5;

        public readonly int CONTENT_PENDING = 6;

        public readonly int CONTENT_APPROVED = 7;

        public readonly int CONTENT_INCOMPLETE = 8;

        public readonly int CONTENT_REJECTED = 9;

        public readonly int CONTENT_CLOSED = 10;
        
        public readonly int CONTENT_SOLD = 11;
        #endregion

        #region ADVERTISEMENT

        [JsonProperty("ADVERTISEMENT_COST_PAID")]
        public readonly int ADVERTISEMENT_COST_PAID;

        [JsonProperty("ADVERTISEMENT_WAITTIME_FREE")]
        public readonly int ADVERTISEMENT_WAITTIME_FREE;

        [JsonProperty("ADVERTISEMENT_DURATION_PAID")]
        public readonly int ADVERTISEMENT_DURATION_PAID;

        [JsonProperty("ADVERTISEMENT_DURATION_FREE")]
        public readonly int ADVERTISEMENT_DURATION_FREE;

        #endregion

        #region TRUCK

        /// <summary>
        /// Read from "TRUCK_DELIVERY_TIME"; the field name states that the value is in seconds.
        /// </summary>
        [JsonProperty("TRUCK_DELIVERY_TIME")]
        public readonly int TRUCK_DELIVERY_TIME_IN_SECS;

        #endregion

        [JsonProperty("GAME_VERSION")]
        public readonly int GAME_VERSION;

        [JsonProperty("API_VERSION")]
        public readonly int API_VERSION;

        [JsonProperty("group_cost")]
        public readonly int[] CLUB_JOIN_COSTS;
        /// <summary>
        /// The club number counts from 1, and any number outside the array gives -1. For example,
        /// with costs [100, 250], club 2 costs 250, while club 0 or club 3 gives -1.
        /// </summary>
        public int GetCostForJoiningClub(int clubNumberOneBased)
        {
            if (CLUB_JOIN_COSTS.Length >= clubNumberOneBased && clubNumberOneBased > 0)
            {
                return CLUB_JOIN_COSTS[clubNumberOneBased - 1];
            }
            return -1;
        }
    }
}
