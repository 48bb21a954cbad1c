/*
 * Builds a POST request that sends a gem count and a coin count for a user to the
 * instant-queue-complete method, and expects a bool result. Each Init call replaces the handler,
 * the request and the request handler, so the same instance can be set up again for another call.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class DeductCurrencyServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public DeductCurrencyServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int sapphiresCount, int goldCount, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        {
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=placedUnit.instantQueueComplete";


			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
            // The sapphire count is sent under gem_count and the gold count under coin_count.
            m_request.AddField("gem_count", sapphiresCount);
            m_request.AddField("coin_count", goldCount);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }
}
