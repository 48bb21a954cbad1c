/*
 * Searches groups by title. Init registers the callback, binds a ResponseHandler to a
 * GroupSearchResponse array, and posts the credentials, plus a title when one is given, through a
 * WWWPostRequestHandler. Each GroupSearchResponse exposes private fields through properties bound
 * to JSON keys. These cover the group id, title, member count, minimum level, and whether a join
 * request can be made.
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class GroupSearchService : ServiceCallBase 
{
    public MonoBehaviour m_mono;

    public GroupSearchService( MonoBehaviour mono )
    {
        m_mono = mono;
    }

    public void Init(string userId, string accessToken, string groupTitle, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(GroupSearchResponse[]), OnRequestCompleted);

		m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.search", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);
        
        // A null or empty title adds no title field at all rather than an empty one. For example,
        // "" sends only the three base fields.
        if (!String.IsNullOrEmpty(groupTitle))
        {
            m_request.AddField("title", groupTitle);
        }
        
        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }

    public class GroupSearchResponse
    {
        private int m_groupId;

        [JsonProperty("group_id")]
        public int GroupId
        {
            get { return m_groupId; }
            set { m_groupId = value; }
        }

        private string m_groupTitle;

        [JsonProperty("group_title")]
        public string Title
        {
            get { return m_groupTitle; }
            set { m_groupTitle = value; }
        }

        private int m_total_members;

        /// <summary>
        /// The JSON key is total_members, while the property is named Members.
        /// </summary>
        [JsonProperty("total_members")]
        public int Members
        {
            get { return m_total_members; }
            set { m_total_members = value; }
        }

        private int minimumLevel;
        [JsonProperty("minimum_level")]
        public int MinimumLevelRequired
        {
            get { return minimumLevel; }
            set { minimumLevel = value; }
        }

        private bool canMakeJoinRequest;
        /// <summary>
        /// Bound to join_request, the same key that FriendSearchService maps to canRequestBeSent.
        /// </summary>
        [JsonProperty("join_request")]
        public bool CanMakeJoinRequest
        {
            get { return canMakeJoinRequest; }
            set { canMakeJoinRequest = value; }
        }
    }
}
