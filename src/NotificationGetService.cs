/*
 * Fetches notifications after a given ID, up to a limit, and parses them into
 * NotificationGetResponse, which holds an array of NotificationDetail and a last notification ID.
 * Unlike the other calls here, Init marks the handler low priority, registers a separate failure
 * callback and passes 20 instead of 60 to the request handler. Each NotificationDetail turns its
 * notification_type string into eType in a setter and flags entries it cannot parse. Each also
 * carries a NotificationData payload in which the product_id and product_type keys share one
 * field.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class NotificationGetService : ServiceCallBase
{
    MonoBehaviour m_mono = null;

	public NotificationGetService(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int lastNotificationID, int maxCountOfMessagesToFetch, Action<object> onResponseRecievedCallback, Action onFailedCallback)
	{
		Init(onResponseRecievedCallback);

		{
			m_responseHandler = new ResponseHandler();
			m_responseHandler.Init(typeof(NotificationGetResponse), OnRequestCompleted);
			// This call alone marks its handler low priority.
			m_responseHandler.MarkThisLowPriority(true);
			// This call alone takes a separate callback for failure, next to the success callback
			// given to Init above.
			m_responseHandler.SendCallbackOnFailure(onFailedCallback);
		}

		{
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=notification.get";


			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("userId", userID);
            m_request.AddField("accessToken", accessKey);
            // This is the same key that NotificationGetResponse.LastNotificationID is read from.
            m_request.AddField("last_notification_id", lastNotificationID);
            m_request.AddField("limit", maxCountOfMessagesToFetch);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 20);
    }

    
    /// <summary>
    /// The public properties wrap private fields, and Json.NET fills them through their
    /// JsonProperty names.
    /// </summary>
    public sealed class NotificationGetResponse
    {
        private NotificationDetail[] notifications;
        private int lastNotificationID;

        [JsonProperty("content")]
        public NotificationDetail[] Notifications
        {
            get
            {
                return notifications;
            }
            set
            {
                notifications = value;
            }
        }

        [JsonProperty("last_notification_id")]
        public int LastNotificationID
        {
            get
            {
                return lastNotificationID;
            }
            set
            {
                lastNotificationID = value;
            }
        }
    }

    public sealed class NotificationDetail
    {
        [JsonProperty("notification_id")]
        public int notificationID;
        
        /// <summary>
        /// This field is written only by SetType and read through Type.
        /// </summary>
        private eType type;

        /// <summary>
        /// A write-only property: Json.NET writes developer_notification here, and the value is
        /// exposed through isDeveloperNotification, whose setter is private.
        /// </summary>
        [JsonProperty("developer_notification")]
        public bool SetDeveloperNotification
        {
            set
            {
                isDeveloperNotification = value;
            }
        }

        public bool isDeveloperNotification { get; private set; }

        [JsonProperty("message")]
        public string message;

        /// <summary>
        /// JsonIgnore keeps this out of the JSON. SetType sets it when the type string cannot be
        /// parsed, and because it is public, other code can set it too.
        /// </summary>
        [JsonIgnoreAttribute]
        public bool isRemoved_dirty;

        /// <summary>
        /// Enum.Parse is case-sensitive; a null value or a name missing from eType leaves the
        /// type at its default value and marks the entry removed, so it is not shown and the rest of
        /// the response still deserializes.
        /// </summary>
        [JsonProperty("notification_type")]
        public string SetType
        {
            set
            {
                try
                {
                    // Example: "NOTIFICATION_TYPE_GROUP_INVITE" gives that member, while
                    // "notification_type_group_invite" throws and goes to the catch. A numeric
                    // string such as "5" also parses, to the member with value 5.
                    type = (eType)Enum.Parse(typeof(eType), value);
                }
                catch (Exception)
                {
                    // default(eType) is the first member, NOTIFICATION_TYPE_GROUP_JOIN_REJECT, so
                    // check isRemoved_dirty before trusting Type.
                    type = default(eType);
                    isRemoved_dirty = true;
                }
            }
        }

        public eType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// The field starts as an empty object, so it is not null when the data key is absent. An
        /// explicit JSON null still replaces it.
        /// </summary>
        [JsonProperty("data")]
        public NotificationData data = new NotificationData();

        /// <summary>
        /// Member names must match the server's strings exactly, since SetType parses by name. The
        /// first member is the fallback after a failed parse.
        /// </summary>
        public enum eType
        {
            NOTIFICATION_TYPE_GROUP_JOIN_REJECT,
            NOTIFICATION_TYPE_GROUP_JOIN_ACCEPT,
            NOTIFICATION_TYPE_GROUP_JOIN_REQUEST,
            NOTIFICATION_TYPE_WEEKEND_END,
            NOTIFICATION_TYPE_WEEKEND_START,
            NOTIFICATION_TYPE_GROUP_INVITE,
            NOTIFICATION_TYPE_GROUP_LEFT,
            NOTIFICATION_TYPE_GROUP_REMOVE,
            NOTIFICATION_TYPE_TASK_COMPLETE,
            NOTIFICATION_TYPE_MARKET_ITEM_SOLD,
            NOTIFICATION_GROUP_JOIN_REQUEST_EXPIRED,
            NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_ACCEPT,
            NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_REJECT,
        }
    }

    public class NotificationData
    {
        [JsonProperty("user_id")]
        public int userID;

        [JsonProperty("group_id")]
        public int groupID;

        [JsonProperty("user_group_id")]
        public int userGroupID;

        [JsonProperty("user_name")]
        public string userName;

        [JsonProperty("user_group_name")]
        public string userGroupName;

        [JsonProperty("group_name")]
        public string groupName;

        [JsonProperty("group_task_id")]
        public int taskId;

        [JsonProperty("product_type")]
        public int productType;

        /// <summary>
        /// product_id and product_type both write the same productType field. Json.NET reads keys
        /// in document order, so the later key wins. Example: product_type 3 followed by product_id
        /// 7 leaves 7, and GetProductType casts that int to eProductType.
        /// </summary>
        [JsonProperty("product_id")]
        public int productID
        {
            get
            {
                return productType;
            }
            set
            {
                productType = value;
            }
        }

        public eProductType GetProductType()
        {
            return (eProductType)productType;
        }

        [JsonProperty("task_completed")]
        public int taskCompleted;

        [JsonProperty("count")]
        public int count;

        [JsonProperty("cost")]
        public int cost;

        [JsonProperty("purchased_by_user_id")]
        public int purchasedByUserID;
    }
}
