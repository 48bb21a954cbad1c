/*
 * Buys a market item by posting the box's deal ID, under the user market ID key, with the user ID
 * and access token to the market item-purchase method. Init reads only boxIDInDeals from the box
 * data and registers the callback. It then builds a handler expecting a bool that calls
 * OnRequestCompleted and wraps the request for sending.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class MarketPurchaseItemServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public MarketPurchaseItemServiceCall(MonoBehaviour mono)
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

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.market_itemPurchase, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);
        m_request.AddField(Wparam.USER_MARKET_ID, inventoryData.boxIDInDeals);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
