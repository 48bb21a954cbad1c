/*
 * Buys a map region by posting its region ID, with the user ID and access token, to the map-region
 * purchase method. Init calls base.Init for the callback, then builds a handler that expects a
 * bool and calls OnRequestCompleted, fills the form and wraps the request. Reset clears the
 * handler created there.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class PurchaseMapRegionServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;
		
	public PurchaseMapRegionServiceCall(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}

    public void Init(string userID, string accessKey, int regionID, Action<object> onResponseRecievedCallback)
    {
		base.Init (onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.mapRegion_purchase, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);
        m_request.AddField(Wparam.MAP_REGION_ID, regionID);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
