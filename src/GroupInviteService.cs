/*
 * Invites another user into a group. Init registers the callback, binds a ResponseHandler to bool,
 * and flags the handler as low priority. It then posts the credentials, group_id and the invitee's
 * id through a WWWPostRequestHandler.
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class GroupInviteService : ServiceCallBase 
{
    public MonoBehaviour m_mono;

    public GroupInviteService(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public void Init(string userId, string accessToken, int groupID, int inviteUserID, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        // The low-priority flag is set on the handler before the request is built around it.
        m_responseHandler.MarkThisLowPriority(true);

		m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.invite", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);

        m_request.AddField("group_id", groupID);
        m_request.AddField("friend_user_id", inviteUserID);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
}
