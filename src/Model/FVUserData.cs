/*
 * Holds a user's profile as sent by the server: id, name, level, XP, two currencies, linked social
 * account ids, storage capacity, truck and free advertisement timers, and the order board reward
 * flag. Setting userID also stores an integer copy of it, so the id must be numeric text. The
 * avatar texture is kept only in memory and is left out of the JSON. Copy refreshes an existing
 * profile from a newly loaded one, and FVPlayerData.OnUserDataLoaded relies on it.
 */
using System;

using Newtonsoft.Json;

using UnityEngine;

namespace Model
{
    public class FVUserData
    {
        private string userIDInternal;

        [JsonProperty("user_id")]
        public string userID
        {
            get { return userIDInternal; }
            set
            {
                userIDInternal = value;
                // int.Parse throws on null, on text that is not a number, or on a number outside
                // the int range. The constructor also goes through this setter, so a profile
                // cannot be built with such an id.
                userIDCastedToInt = int.Parse(userIDInternal);
            }
        }

        /// <summary>
        /// Updated only by the userID setter; assigning this field directly does not change userID.
        /// </summary>
        [JsonIgnore]
        public int userIDCastedToInt;

        private Texture2D avatar;

        [JsonIgnore]
        public Texture2D Avatar
        {
            get { return this.avatar; }
            set { this.avatar = value; }
        }

        private string url;

        [JsonProperty("avatar_url")]
        public string AvatarURL
        {
            get { return this.url; }
            set { this.url = value; }
        }

        private string m_name;
        [JsonProperty("name")]
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// This field backs the XP property ("points") declared below, while m_level, declared
        /// further down, backs Level; the fields are declared in the opposite order to the
        /// properties they belong to.
        /// </summary>
        private int m_xp;
        [JsonProperty("level")]
        public int Level
        {
            get
            {
                return m_level;
            }
            set
            {
                m_level = value;
            }
        }

        private int m_level;
        [JsonProperty("points")]
        public int XP
        {
            get
            {
                return m_xp;
            }
            set
            {
                m_xp = value;
            }
        }

        private int m_currency_sc;
        [JsonProperty("currency_sc")]
        public int Currency_SC
        {
            get
            {
                return m_currency_sc;
            }
            set
            {
                m_currency_sc = value;
            }
        }

        private int m_currency_hc;
        [JsonProperty("currency_hc")]
        public int Currency_HC
        {
            get
            {
                return m_currency_hc;
            }
            set
            {
                m_currency_hc = value;
            }
        }

        private long m_facebookID;
        [JsonProperty("facebook_id")]
        public long FacebookID
        {
            get
            {
                return m_facebookID;
            }
            set
            {
                m_facebookID = value;
            }
        }

        private double m_googleID;
        [JsonProperty("google_id")]
        public double GoogleID
        {
            get
            {
                return m_googleID;
            }
            set
            {
                m_googleID = value;
            }
        }

        private bool m_isEmailIDValid;
        [JsonProperty("is_email_id")]
        public bool IsEmailIDValid
        {
            get
            {
                return m_isEmailIDValid;
            }
            set
            {
                m_isEmailIDValid = value;
            }
        }

        /// <summary>
        /// Maps a group's id and title from "group_id" and "group_title".
        /// </summary>
        public class UserGroupDetails
        {
            private int groupId;
            private string groupName;

            [JsonProperty("group_id")]
            public int GroupID
            {
                get { return groupId; }
                set { this.groupId = value; }
            }

            [JsonProperty("group_title")]
            public string GroupName
            {
                get { return groupName; }
                set { this.groupName = value; }
            }
        }

        /// <summary>
        /// A user counts as registered when either linked account id is positive; zero or a
        /// negative id means that account is not linked.
        /// </summary>
        public bool IsRegisteredUser()
        {
            return IsFacebookIDValid() || IsGoogleIDValid();
        }

        public bool IsGoogleIDValid()
        {
            return m_googleID > 0;
        }

        public bool IsFacebookIDValid()
        {
            return m_facebookID > 0;
        }

        private int m_storageCapacity;
        [JsonProperty("storage_capacity")]
        public int StorageCapacity
        {
            get { return m_storageCapacity; }
            set { m_storageCapacity = value; }
        }

        private DateTime m_truckBackToBaseAtTime;

        [JsonProperty("truck_delivery_time")]
        public DateTime TruckBackToBaseAtTime
        {
            get { return m_truckBackToBaseAtTime; }
            set { this.m_truckBackToBaseAtTime = value; }
        }

        private DateTime m_freeAdvertizement_StartTime;

        [JsonProperty("free_advertisement_start_time")]
        public DateTime FreeAdvertizeStartTime
        {
            get
            {
                return m_freeAdvertizement_StartTime;
            }
            set
            {
                m_freeAdvertizement_StartTime = value;
            }
        }

        /// <summary>
        /// Becomes true once the current server time is past the stored start time. For example,
        /// with a start of 12:00, this is true at 12:01. An unset start time, DateTime.MinValue,
        /// makes it true at once.
        /// </summary>
        public bool IsFreeAdvertizementEnabled
        {
            get
            {
                return QServerTime.GetUTC > m_freeAdvertizement_StartTime;
            }
        }

        private bool m_orderboardRewardsAvailable;

        [JsonProperty("order_board_rewards_available")]
        public bool areOrderboardRewardsAvailable
        {
            get { return m_orderboardRewardsAvailable; }
            set { m_orderboardRewardsAvailable = value; }
        }

        public FVUserData(string userID)
        {
            this.userID = userID;
        }

        /// <summary>
        /// Copies everything except userID, Avatar and IsEmailIDValid, so the target keeps its own
        /// values for those.
        /// </summary>
        public void Copy(FVUserData other)
        {
            this.Name = other.Name;
            this.Level = other.Level;
            this.XP = other.XP;
            this.Currency_SC = other.Currency_SC;
            this.Currency_HC = other.Currency_HC;
            this.StorageCapacity = other.StorageCapacity;
            this.TruckBackToBaseAtTime = other.TruckBackToBaseAtTime;
            this.FreeAdvertizeStartTime = other.FreeAdvertizeStartTime;
            this.areOrderboardRewardsAvailable = other.areOrderboardRewardsAvailable;
            this.FacebookID = other.FacebookID;
            this.GoogleID = other.GoogleID;
            this.AvatarURL = other.AvatarURL;
            // nothing is required to copy in texture2d;
        }
    }
}
