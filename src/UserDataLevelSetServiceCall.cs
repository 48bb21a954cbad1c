/*
 * Prepares a POST request that sets the user's level on the server, with the reply decoded as a
 * bool. Init must run before Reset, which uses the handler that Init creates.
 */
using System;
using Model;
using UnityEngine;
using UniWWWKit;

public class UserDataLevelSetServiceCall : ServiceCallBase {

  private MonoBehaviour m_mono;
  
  public UserDataLevelSetServiceCall(MonoBehaviour mono)
  {
    m_mono = mono;
  }
  
  override public void Reset()
  {
    m_responseHandler.Reset ();
  }
  
  public void Init(string userID, string accessKey, int level, Action<object> onResponseRecievedCallback)
  {
    Init(onResponseRecievedCallback);

    m_responseHandler = new ResponseHandler ();
    m_responseHandler.Init (typeof(bool), OnRequestCompleted);

    m_request = new WWWPostRequest("https://api.gameserver.example/API-V3/rest.php?methodName=debug.levelUpdate", m_mono, m_responseHandler);
    m_request.AddField("applicationKey", APP_KEY);
    m_request.AddField("accessToken", accessKey);
    m_request.AddField("userId", userID);
    // The level is sent as an int field, alongside the id and access key that identify the user.
    m_request.AddField("level", level);

    m_requestHandler = new WWWPostRequestHandler (m_request, 60);
  }
}
