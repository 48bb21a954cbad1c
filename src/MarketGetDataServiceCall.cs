/*
 * Requests another user's market item list, with that user given as guestUserID, using the
 * caller's credentials. The reply is read as an array of FVMyMarketBox.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class MarketGetDataServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public MarketGetDataServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, string guestUserID, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        {
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(FVMyMarketBox[]), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=market.itemList";

			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);

            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
            // The guest's ID goes under other_user_id, the same key LoadMapServiceCall uses for
            // the owner of the map.
            m_request.AddField("other_user_id", guestUserID);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }
}
