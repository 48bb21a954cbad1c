/*
 * Builds a POST request to the server's groupTask.getContribution method and defines the JSON
 * shapes its reply is parsed into. Init chooses the reply type from its type argument: 1 gives a
 * single task summary, 2 gives an array of per-user totals, and 3 gives a member list whose
 * entries carry per-product counts. The response handler is created before the request because the
 * request is constructed with it, and the request handler is built last from the finished request.
 * The nested classes are plain Newtonsoft.Json targets whose JsonProperty names match the server's
 * snake_case keys.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class GetTaskContributionService : ServiceCallBase
{
    /// <summary>
    /// Handed to the WWWPostRequest built in Init; it is stored at construction so Init can be
    /// called later with only request data.
    /// </summary>
    MonoBehaviour m_mono;

    public GetTaskContributionService(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    /// <summary>
    /// Each call replaces the response handler, request and request handler with new objects, so
    /// nothing from an earlier call is reused.
    /// </summary>
    public void Init(string userId, string accessToken, int groupID, int groupTaskId, int type, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandler();
        // Values outside 1 to 3 fail this assert and then match no case below, so the response
        // handler's Init is never called with a target type.
        QDebug.Assert(type >= 1 && type <= 3, string.Empty);

        // The same value is also sent as the "type" field, so the expected shape follows what was
        // asked for; for example, type 2 expects a JSON array of per-user rows rather than an
        // object.
        switch (type)
        {
            case 1:
                m_responseHandler.Init(typeof(GWBasicContributionDetailsForATask), OnRequestCompleted);
                break;

            case 2:
                m_responseHandler.Init(typeof(GWUserContributionDetailsForATask[]), OnRequestCompleted);
                break;

            case 3:
                m_responseHandler.Init(typeof(GWUserCollectionForAllTasksCollection), OnRequestCompleted);
                break;
        }

        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=groupTask.getContribution", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);
        m_request.AddField("type", type);
        m_request.AddField("group_task_id", groupTaskId);
        m_request.AddField("group_id", groupID);

        // This check runs after the new request object is built but before the request handler is
        // replaced; it only logs, and the new handler is created either way.
        if (IsBusy())
        {
            QDebug.LogError("We are calling the same server call twice with out waiting");
        }

        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }

    #region server calls
    /// <summary>
    /// Reply shape for type 1: one task's id, total count and status code.
    /// </summary>
    public class GWBasicContributionDetailsForATask
    {
        int m_groupTaskId;
        int totalCount;
        int status;

        [JsonProperty("group_task_id")]
        public int GroupTaskId
        {
            get
            {
                return m_groupTaskId;
            }

            set
            {
                m_groupTaskId = value;
            }
        }

        [JsonProperty("total_count")]
        public int TotalCount
        {
            get
            {
                return totalCount;
            }

            set
            {
                totalCount = value;
            }
        }

        /// <summary>
        /// Holds the raw integer from the server; compare it against eStatus, where 12 means
        /// COMPLETED.
        /// </summary>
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

        /// <summary>
        /// The values are not contiguous (1, 2 and 12), so casting any other Status number gives an
        /// unnamed enum value rather than an error.
        /// </summary>
        public enum eStatus
        {
            ACTIVE = 1,
            COMPLETED = 12,
            INACTIVE = 2
        }
    }

    /// <summary>
    /// Element type of the array returned for type 2, with one row per user holding that user's
    /// contributed total.
    /// </summary>
    public class GWUserContributionDetailsForATask
    {
        int userID;
        int totalContribution;
        string userName;
        string userDisplayPicURL;
        int userLevel;
        string avatarURL;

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

        /// <summary>
        /// The JSON key total_contributed_count differs from the property name, so renaming the
        /// property is safe but changing this attribute is not.
        /// </summary>
        [JsonProperty("total_contributed_count")]
        public int TotalContribution
        {
            get
            {
                return totalContribution;
            }

            set
            {
                totalContribution = value;
            }
        }

        [JsonProperty("level")]
        public int UserLevel
        {
            get
            {
                return userLevel;
            }

            set
            {
                userLevel = value;
            }
        }

        [JsonProperty("name")]
        public string UserName
        {
            get
            {
                return userName;
            }

            set
            {
                userName = value;
            }
        }

        [JsonProperty("avatar_url")]
        public string AvatarURL
        {
            get
            {
                return avatarURL;
            }

            set
            {
                avatarURL = value;
            }
        }
    }

    /// <summary>
    /// Reply shape for type 3. Unlike type 2, it is an object that wraps the member_list array, not
    /// a bare array.
    /// </summary>
    public class GWUserCollectionForAllTasksCollection
    {
        GWUserContributionDetailsForAllTasks[] user;

        [JsonProperty("member_list")]
        public GWUserContributionDetailsForAllTasks[] Users
        {
            get
            {
                return user;
            }

            set
            {
                user = value;
            }
        }
    }

    /// <summary>
    /// Per-user entry in member_list. It carries the same identity fields as the type 2 row, but it
    /// has a contribution array in place of a single total.
    /// </summary>
    public class GWUserContributionDetailsForAllTasks
    {
        int userID;

        int totalContribution;
        string userName;
        string userDisplayPicURL;
        ContributionDetails[] contributionDetails;
        int userLevel;
        string avatarURL;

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

        [JsonProperty("level")]
        public int UserLevel
        {
            get
            {
                return userLevel;
            }

            set
            {
                userLevel = value;
            }
        }

        [JsonProperty("name")]
        public string UserName
        {
            get
            {
                return userName;
            }

            set
            {
                userName = value;
            }
        }

        [JsonProperty("avatar_url")]
        public string AvatarURL
        {
            get
            {
                return avatarURL;
            }

            set
            {
                avatarURL = value;
            }
        }

        /// <summary>
        /// Bound to the JSON key contribution; if the key is absent, the array stays null after
        /// parsing.
        /// </summary>
        [JsonProperty("contribution")]
        public ContributionDetails[] ContributionDetailsArr
        {
            get
            {
                return contributionDetails;
            }

            set
            {
                contributionDetails = value;
            }
        }

        public class ContributionDetails
        {
            int productID;
            int count;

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
            /// <summary>
            /// Bound to the JSON key count, even though the property is named ContributedCount.
            /// </summary>
            [JsonProperty("count")]
            public int ContributedCount
            {
                get
                {
                    return count;
                }

                set
                {
                    count = value;
                }
            }
        }

    }
    #endregion
}
