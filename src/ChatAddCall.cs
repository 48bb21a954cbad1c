/*
 * Posts a chat message to a group and expects the last chat entry ID in reply. Init binds the
 * reply to ChatAddResponse, a private nested class. Callers outside ChatAddCall receive it only as
 * an object and cannot refer to its type by name.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class ChatAddCall : ServiceCallBase
{
    MonoBehaviour m_mono;

    public ChatAddCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int groupId, string message, Action<System.Object> onResponseRecievedCallback)
    {
        this.Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(ChatAddResponse), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=group.chatAdd", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userID);
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("group_id", groupId);
        m_request.AddField("message", message);
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }

    /// <summary>
    /// Only last_chat_id is read into this class; the deserializer ignores any other keys in the
    /// reply.
    /// </summary>
    sealed class ChatAddResponse
    {
        int p_lastchatId;

        public ChatAddResponse() { }

        [JsonProperty("last_chat_id")]
        public int LastChatId
        {
            get
            {
                return p_lastchatId;
            }

            set
            {
                p_lastchatId = value;
            }
        }
    }
}
