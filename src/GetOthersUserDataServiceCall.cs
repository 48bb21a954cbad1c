using System;
using Model;
using UnityEngine;
using UniWWWKit;

public class GetOthersUserDataServiceCall : ServiceCallBase {

  private MonoBehaviour m_mono;
  
  public GetOthersUserDataServiceCall(MonoBehaviour mono)
  {
    m_mono = mono;
  }
  
  override public void Reset()
  {
    m_responseHandler.Reset ();
  }
  
  /// <summary>
  /// Inits this instance. Either pass othersUserID OR facebookId. Don't pass both.
  /// Upon passing the facebookID, the system will look up the corresponding userID, on server
  /// </summary>
  /// <param name="userID">User I.</param>
  /// <param name="accessKey">Access key.</param>
  /// <param name="othersUserID">Others user I.</param>
  /// <param name="facebookID">Facebook ID.</param>
  /// <param name="onResponseRecievedCallback">On response recieved callback.</param>
  public void Init(string userID, string accessKey, string othersUserID, int facebookID, Action<object> onResponseRecievedCallback)
  {
    // Exactly one of othersUserID or a positive facebookID must be given. Otherwise this asserts
    // and returns before Init, so no request or callback is set up.
    if(string.IsNullOrEmpty(othersUserID) && facebookID <=0)
    {
      QDebug.Assert(false, string.Empty);
      return;
    }

    if(!string.IsNullOrEmpty(othersUserID) && facebookID >0)
    {
      QDebug.Assert(false, string.Empty);
      return;
    }

    Init(onResponseRecievedCallback);

    m_responseHandler = new ResponseHandler ();
    m_responseHandler.Init (typeof(FVUserData), OnRequestCompleted);
    
    m_request = new WWWPostRequest("https://api.gameserver.example/API-V3/rest.php?methodName=user.get", m_mono, m_responseHandler);
    m_request.AddField("applicationKey", APP_KEY);
    m_request.AddField("accessToken", accessKey);
    // userId is always the caller's own id. The user being looked up goes in facebook_id or
    // userDetailId.
    m_request.AddField("userId", userID);

    // Both-set input was already rejected, so only one identifier is ever sent. A positive
    // facebookID takes this branch.
    if(facebookID >0)
    {
      m_request.AddField("facebook_id", facebookID);
    }
    else
    {
      m_request.AddField("userDetailId", othersUserID);
    }
    
    m_requestHandler = new WWWPostRequestHandler (m_request, 60);
  }
}
