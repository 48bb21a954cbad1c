/*
 * Searches for players by name. Init first registers the callback through the base Init. It then
 * binds a ResponseHandler to an array of UserSearchResponse, so each result row becomes one entry.
 * Finally it builds a POST request with the credentials and the search name and wraps it in a
 * WWWPostRequestHandler. The response handler is created first because the request's constructor
 * takes it.
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class FriendSearchService : ServiceCallBase 
{
    public MonoBehaviour m_mono;

    public FriendSearchService( MonoBehaviour mono )
    {
        m_mono = mono;
    }

    public void Init(string userId, string accessToken, string userName, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(UserSearchResponse[]), OnRequestCompleted);

        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=user.searchByName", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);
        // A null name is sent as an empty string, so the user_name field is always present in the
        // request.
        m_request.AddField("user_name", userName != null ? userName : String.Empty);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }

    /// <summary>
    /// Each public field is filled from the JSON key named in its attribute. For example,
    /// "join_request": true sets canRequestBeSent.
    /// </summary>
    public class UserSearchResponse
    {
        [JsonProperty("user_id")]
        public int userID;

        [JsonProperty("name")]
        public string userName;

        [JsonProperty("group_name")]
        public string groupName;

        [JsonProperty("level")]
        public int level;

        [JsonProperty("join_request")]
        public bool canRequestBeSent;
    }
}
