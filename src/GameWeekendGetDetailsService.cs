/*
 * Prepares a POST request for a group's task list, decoded into GameWeekendDetails. The base Init
 * takes the callback first, and a new response handler wired to OnRequestCompleted is made before
 * the request is built.
 */
using System;
using Model;
using UnityEngine;
using UniWWWKit;

public class GameWeekendGetDetailsService : ServiceCallBase {

  private MonoBehaviour m_mono;

  public GameWeekendGetDetailsService(MonoBehaviour mono)
  {
    m_mono = mono;
  }

  public void Init(string userID, int groupId, string accessKey, Action<object> onResponseRecievedCallback)
  {
    Init(onResponseRecievedCallback);

    m_responseHandler = new ResponseHandler ();
    m_responseHandler.SetMultipleResponseCodesExpected ();
    m_responseHandler.Init (typeof(GameWeekendDetails), OnRequestCompleted);

    m_request = new WWWPostRequest("https://api.gameserver.example/API-V3/rest.php?methodName=groupTask.getList", m_mono, m_responseHandler);
    m_request.AddField("applicationKey", APP_KEY);
    m_request.AddField("userId", userID);
    m_request.AddField("accessToken", accessKey);
    // The group id is sent as the int it arrives as, while the other fields are strings.
    m_request.AddField("group_id", groupId);
   

    m_requestHandler = new WWWPostRequestHandler (m_request, 60);
  }
}
