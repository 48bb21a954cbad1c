/*
 * Builds a POST request that asks the server whether the signed-in user, identified by a Facebook
 * token or a Google id, has another account, and decodes the reply into the nested Response type.
 * Init must run before Reset, since Reset uses the response handler that Init creates.
 */
using System;
using Model;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class CheckForAnyOtherAccountsForSameUserServiceCall : ServiceCallBase {
  
  private MonoBehaviour m_mono;

  /// <summary>
  /// Reply shape; each field keeps its initialiser value when the JSON omits it.
  /// </summary>
  public class Response
  {
    [JsonProperty("user_id")]
    public int userID = 0;
    [JsonProperty("user_name")]
    public string userName;
    [JsonProperty("level")]
    public int userLevel = 0;

    public Response()
    {
    }

    /// <summary>
    /// True only for a positive user id, so a reply with no "user_id" (left at 0) means no other
    /// account.
    /// </summary>
    public bool DoWeHaveOneMoreAccout()
    {
      return (userID > 0);
    }
  }

  public CheckForAnyOtherAccountsForSameUserServiceCall(MonoBehaviour mono)
  {
    m_mono = mono;
  }
  
  override public void Reset()
  {
    m_responseHandler.Reset ();
  }
  
  public void Init(string userID, string accessKey, string facebookToken, string googleID, Action<object> onResponseRecievedCallback)
  {
    Init(onResponseRecievedCallback);

    m_responseHandler = new ResponseHandler ();
    m_responseHandler.Init (typeof(Response), OnRequestCompleted);
    m_responseHandler.SetMultipleResponseCodesExpected ();
    
    m_request = new WWWPostRequest("https://api.gameserver.example/API-V3/rest.php?methodName=user.checkAccountType", m_mono, m_responseHandler);
    m_request.AddField("applicationKey", APP_KEY);
    m_request.AddField("accessToken", accessKey);
    m_request.AddField("userId", userID);
    m_request.AddField("facebook_access_token", facebookToken);
    m_request.AddField("google_id", googleID);
    
    m_requestHandler = new WWWPostRequestHandler (m_request, 60);
  }
}
