/*
 * Prepares a POST request for one group task's detail, decoded into GameWeekendTask. Unlike the
 * group list call, this handler is not told to expect multiple response codes.
 */
using System;
using Model;
using UnityEngine;
using UniWWWKit;

public class GameWeekendGetTaskInfoCreateService : ServiceCallBase {

  private MonoBehaviour m_mono;

  public GameWeekendGetTaskInfoCreateService(MonoBehaviour mono)
  {
    m_mono = mono;
  }

  /// <summary>
  /// Each call replaces the handler, the request and the request handler, so the same instance can
  /// be initialised again for another task id.
  /// </summary>
  public void Init(string userID, string accessKey, int groupTaskID, Action<object> onResponseRecievedCallback)
  {
    Init(onResponseRecievedCallback);

    m_responseHandler = new ResponseHandler ();
    m_responseHandler.Init (typeof(GameWeekendTask), OnRequestCompleted);

    m_request = new WWWPostRequest("https://api.gameserver.example/API-V3/rest.php?methodName=groupTask.getDetail", m_mono, m_responseHandler);
    m_request.AddField("applicationKey", APP_KEY);
    m_request.AddField("userId", userID);
    m_request.AddField("accessToken", accessKey);
    m_request.AddField("group_task_id", groupTaskID);


    m_requestHandler = new WWWPostRequestHandler (m_request, 60);
  }
}
