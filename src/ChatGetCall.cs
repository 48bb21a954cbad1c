/*
 * Fetches a group's chat entries, sending a last chat ID and a limit. Unlike most calls here, Init
 * also marks the response handler as low priority and registers a separate failure callback. It
 * also passes 20.0f to the request handler where the others pass 60.0f. Replies deserialize into
 * ChatGetResponse.
 */
using System;
using UnityEngine;

public class ChatGetCall : ServiceCallBase
{
    MonoBehaviour m_mono;

    public ChatGetCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int groupId, int lastChatId, int limit,
        Action<System.Object> onResponseRecievedCallback, Action onFailedCallback)
    {
        this.Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(ChatGetResponse), OnRequestCompleted);
        m_responseHandler.MarkThisLowPriority(true);
        // onFailedCallback is registered only on this handler; the success callback goes through
        // the base Init.
        m_responseHandler.SendCallbackOnFailure(onFailedCallback);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=group.chatGet", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userID);
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("group_id", groupId);
        m_request.AddField("last_chat_id", lastChatId);
        m_request.AddField("limit", limit);
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 20.0f);
    }

    /// <summary>
    /// One chat entry; elapsed_time is kept as the raw string from the reply.
    /// </summary>
    public sealed class ConversationList
    {
        public int chat_group_id;
        public int user_id;
        public string name;
        public string message;
        public string elapsed_time;
    }

    /// <summary>
    /// These classes have no JsonProperty attributes, so the snake_case field names must match the
    /// JSON keys; renaming a field stops it being filled.
    /// </summary>
    public sealed class ChatGetResponse
    {
        public ConversationList[] conversation;
        public int last_chat_id;
        public int group_id;
    }
}
