/*
 * Updates a group's title on the server, sending the group ID and the new title, and reads the
 * reply as a bool. This class declares no Reset override, so Reset is whatever ServiceCallBase
 * provides.
 */
using System;
using UnityEngine;

public class GroupChangeMinService : ServiceCallBase
{
    MonoBehaviour m_mono;

    public GroupChangeMinService(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public void Init(string userId, string accessToken, string groupName, int groupId, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandler();

        m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=group.update", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);

        m_request.AddField("group_id", groupId);
        // groupName goes out under group_title; this is the only group setting the request sends.
        m_request.AddField("group_title", groupName);
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }
}
