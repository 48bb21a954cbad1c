/*
 * Debug request that grants a number of coins to a user and reads the reply as a bool. Init
 * follows the shared order: base Init with the callback, a new response handler, a request bound
 * to it, the form fields, then the request handler.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class Cheats_AwardCoinsServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono;

    public Cheats_AwardCoinsServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int coinsCount, Action<System.Object> callback)
    {
        this.Init(callback);
        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=debug.awardCoins", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("userId", userID);
        // coinsCount is sent as is; no range check happens here, so zero or negative values reach
        // the server.
        m_request.AddField("coins", coinsCount);
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }
}
