/*
 * Prepares a POST request for the caller's own user record, decoded into FVUserData. The userId
 * sent is the caller's own id, paired with its access key.
 */
using System;
using Model;
using UnityEngine;
using UniWWWKit;

public class GetMyUserDataServiceCall : ServiceCallBase {

  private MonoBehaviour m_mono;
  
  public GetMyUserDataServiceCall(MonoBehaviour mono)
  {
    m_mono = mono;
  }
  
  override public void Reset()
  {
    m_responseHandler.Reset ();
  }
  
  public void Init(string userID, string accessKey, Action<object> onResponseRecievedCallback, bool ignoreError = false)
  {
    Init(onResponseRecievedCallback);

    m_responseHandler = new ResponseHandler ();
    m_responseHandler.Init (typeof(FVUserData), OnRequestCompleted);

    // The handler is marked low priority only when ignoreError is set. Otherwise it keeps whatever
    // priority a new ResponseHandler has.
    if (ignoreError)
    {
      m_responseHandler.MarkThisLowPriority (true);
    }

   	m_request = new WWWPostRequest("https://api.gameserver.example/API-V3/rest.php?methodName=user.get", m_mono, m_responseHandler);

    m_request.AddField("applicationKey", APP_KEY);
    m_request.AddField("accessToken", accessKey);
    m_request.AddField("userId", userID);

    m_requestHandler = new WWWPostRequestHandler (m_request, 60);
  }
}
