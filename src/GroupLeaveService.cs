/*
 * Leaves a group. Init registers the callback, binds a ResponseHandler to bool, and posts the
 * credentials and group_id through a WWWPostRequestHandler. The handler is built first because the
 * request's constructor takes it.
 */
using System;
using UnityEngine;
using UniWWWKit;

public class GroupLeaveService : ServiceCallBase 
{
	private MonoBehaviour m_mono;

    public GroupLeaveService( MonoBehaviour mono )
	{
		m_mono = mono;
	}

    public void Init(string userId, string accessToken, int groupId, Action<object> onResponseRecievedCallback)
    {
		Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

		m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.leave", m_mono, m_responseHandler);
		m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
		m_request.AddField("userId", userId);
		m_request.AddField("accessToken", accessToken);
		m_request.AddField("group_id", groupId);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
}
