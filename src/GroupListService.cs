/*
 * Fetches the user's group list. Init registers the callback and binds a ResponseHandler to a
 * GameWeekendGroup array, so each entry of the reply becomes one element. It then posts the
 * credentials through a WWWPostRequestHandler.
 */
using System;
using UnityEngine;
using UniWWWKit;

public class GroupListService : ServiceCallBase 
{
    private MonoBehaviour m_mono;

    public GroupListService( MonoBehaviour mono )
    {
        m_mono = mono;
    }

    public void Init(string userID, string accessKey, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(GameWeekendGroup[]), OnRequestCompleted);

		m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.userGroupList", m_mono, m_responseHandler);
		m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
		m_request.AddField("userId", userID);
		m_request.AddField("accessToken", accessKey);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
}
