/*
 * Fetches the current caterpillar attack for a user and maps the JSON reply onto the nested
 * Response class, which holds casualty, master info and spawn count classes. Init registers
 * Response as the type the handler deserializes into, so each value is filled from the key named
 * in its JsonProperty attribute. Response also sorts the attack into one of three states from its
 * numeric Status code.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using UnityEngine;

public class CaterpillarGetStatusServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono;

    public CaterpillarGetStatusServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, Action<System.Object> onResponseRecievedCallback)
    {
        this.Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandler();
        // Response is the nested class below; CaterpillarSetDamageStatusServiceCall also uses it
        // for its own reply.
        m_responseHandler.Init(typeof(Response), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=caterpillar.getAttack", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("userId", userID);
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }

    #region Inherited Classes

    /// <summary>
    /// One casualty entry: a count and a product ID. The two-argument constructor stores its
    /// productType argument in ProductID, and the parameterless one lets the deserializer create
    /// list entries.
    /// </summary>
    public class Casuality
    {
        int m_count;
        int productID;

        public Casuality() { }

        public Casuality(int count, int productType)
        {
            this.Count = count;
            this.ProductID = productType;
        }

        [JsonProperty("count")]
        public int Count
        {
            get
            {
                return m_count;
            }

            set
            {
                m_count = value;
            }
        }

        [JsonProperty("product_id")]
        public int ProductID
        {
            get
            {
                return productID;
            }

            set
            {
                productID = value;
            }
        }
    }

    /// <summary>
    /// Holds the spawn counts under the caterpillar_spawn key; spawnInfo stays null if the reply
    /// has no such key.
    /// </summary>
    public class MasterInfo
    {
        [JsonProperty("caterpillar_spawn")]
        public SpawnInfo spawnInfo;

        /// <summary>
        /// Counts of small, medium and big caterpillars, each read from its own key; a missing key
        /// leaves that count at 0.
        /// </summary>
        public class SpawnInfo
        {
            int smallCaterpillarCount;
            int mediumCaterpillarCount;
            int bigCaterpillarCount;

            [JsonProperty("small_count")]
            public int SmallCaterpillarCount
            {
                get
                {
                    return smallCaterpillarCount;
                }

                set
                {
                    smallCaterpillarCount = value;
                }
            }

            [JsonProperty("medium_count")]
            public int MediumCaterpillarCount
            {
                get
                {
                    return mediumCaterpillarCount;
                }

                set
                {
                    mediumCaterpillarCount = value;
                }
            }

            [JsonProperty("big_count")]
            public int BigCaterpillarCount
            {
                get
                {
                    return bigCaterpillarCount;
                }

                set
                {
                    bigCaterpillarCount = value;
                }
            }
        }
    }

    public class Response
    {
        /// <summary>
        /// Both start as empty objects, so a reply without casualty or master info keys still
        /// leaves MasterInfoL and Casualities non-null.
        /// </summary>
        MasterInfo m_masterInfo = new MasterInfo();
        int caterpillarAttackID;
        int userID;
        int status;
        string message;
        List<Casuality> m_casualityList = new List<Casuality>();

        public Response() { }

        [JsonProperty("casualty")]
        public List<Casuality> Casualities
        {
            get
            {
                return m_casualityList;
            }

            set
            {
                m_casualityList = value;
            }
        }

        [JsonProperty("caterpillar_attack_id")]
        public int CaterpillarAttackID
        {
            get
            {
                return caterpillarAttackID;
            }

            set
            {
                caterpillarAttackID = value;
            }
        }

        [JsonProperty("user_id")]
        public int UserID
        {
            get
            {
                return userID;
            }

            set
            {
                userID = value;
            }
        }

        [JsonProperty("status")]
        public int Status
        {
            get
            {
                return status;
            }

            set
            {
                status = value;
            }
        }

        [JsonProperty("message")]
        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                message = value;
            }
        }

        /// <summary>
        /// Deserialization follows the attribute string, so the property name MasterInfoL can
        /// change while the key cannot.
        /// </summary>
        [JsonProperty("cater_pillar_master_info")]
        public MasterInfo MasterInfoL
        {
            get
            {
                return m_masterInfo;
            }

            set
            {
                m_masterInfo = value;
            }
        }

        /// <summary>
        /// Status 1 means in progress and 2 means commenced; every other value, including 0 when
        /// the status key is missing, counts as no attack started.
        /// </summary>
        public bool IsAttackIsProgress()
        {
            return Status == 1;
        }

        public bool HasAttackCommenced()
        {
            return Status == 2;
        }

        /// <summary>
        /// Written as the complement of the other two checks, so exactly one of the three is true
        /// for any Status; for example, 3 or -1 returns true here.
        /// </summary>
        public bool HasNoAttackStarted()
        {
            return (Status != 1 && Status != 2);
        }
    }

    #endregion
}
