/*
 * Lets a group admin accept or reject a join request. Init registers the callback and binds a
 * plain ResponseHandler to bool. It then posts the credentials, the membership id and a 1/0 type
 * flag through a WWWPostRequestHandler. Unlike the invite-respond call, it uses the stock handler,
 * so response codes are not mapped to named outcomes here.
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class GroupJoinAdminResponseService : ServiceCallBase 
{
    public MonoBehaviour m_mono;

    public GroupJoinAdminResponseService(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public void Init(string userId, string accessToken, int userGroupID, bool accept, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.adminRespond", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);
        m_request.AddField("user_group_id", userGroupID);

        int acceptRejectFlag = accept ? 1 : 0; // true indicates ADD member and false indicates REJECT member	  
        m_request.AddField("type", acceptRejectFlag);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
}
