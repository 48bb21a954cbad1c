/*
 * Removes a user from a group. Init registers the callback, binds a ResponseHandler to bool, and
 * posts the credentials, group_id and the target user's id through a WWWPostRequestHandler.
 */
using System;
using UnityEngine;
using UniWWWKit;

public class GroupRemoveUserService : ServiceCallBase 
{
    private MonoBehaviour m_mono;

    public GroupRemoveUserService( MonoBehaviour mono )
    {
        m_mono = mono;
    }

    public void Init(string userID, string accessKey, int groupId, string friend_user_id, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.removeUser", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userID);
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("group_id", groupId);
        // friend_user_id is taken as a string here, whereas the invite call passes an int under
        // the same key.
        m_request.AddField("friend_user_id", friend_user_id);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
}
