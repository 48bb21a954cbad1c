/*
 * Deletes a market item by posting the box's deal ID, under the user market ID key, to the market
 * item-delete method. Init stores the callback, sets up a bool-typed handler bound to
 * OnRequestCompleted and wraps the request. Only boxIDInDeals is read from the box data, so its
 * other fields have no effect.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class MarketDeleteItemServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public MarketDeleteItemServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }
	

    public void Init(string userID, string accessKey, FVMyMarketBox inventoryData, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.market_itemDelete, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);
        m_request.AddField(Wparam.USER_MARKET_ID, inventoryData.boxIDInDeals);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
