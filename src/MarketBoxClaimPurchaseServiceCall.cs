/*
 * Claims a purchase for a market box by posting its user market ID, with the user ID and access
 * token, to the market claim-purchase method. Init registers the callback, creates a bool-typed
 * handler that calls OnRequestCompleted, fills the form and wraps the request. Reset clears that
 * handler.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class MarketBoxClaimPurchaseServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;
		
		
	public MarketBoxClaimPurchaseServiceCall(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}

    public void Init(string userID, string accessKey, int boxMarketID, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.market_claimPurchase, m_mono, m_responseHandler);
       
        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);
         m_request.AddField(Wparam.USER_MARKET_ID, boxMarketID);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
