/*
 * Claims order-board rewards and exposes the points and currency the server grants through the
 * data property. Init wires a handler that parses the reply into Rewards. OnRequestCompleted first
 * zeroes the held values, then swaps in the parsed object and hands this call to the callback. It
 * hands null instead when no response object is present.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;


public class CollectOrderboardRewardsServiceCall : ServiceCallBase
{
    public class Rewards
    {
        [JsonProperty("points")]
        public int points;
        [JsonProperty("currency")]
        public int currency;
    }

    MonoBehaviour m_mono = null;
    Rewards m_data = new Rewards();
		
		
	public CollectOrderboardRewardsServiceCall(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}

    public void Init(string userID, string accessKey, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(Rewards), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.order_collectReward, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }

    public Rewards data
    {
        get { return m_data; }
    }

	public override void OnRequestCompleted()
	{
        // The zeroing changes the object that data currently returns. A caller still holding the
        // previous Rewards therefore sees zeros before a new object replaces it.
        m_data.points = 0;
        m_data.currency = 0;

		if(m_responseHandler.Response != null)
		{
			UnityEngine.Debug.Log("Service call sucess");
			
			if(m_onResponseRecievedCallback != null
               && m_responseHandler != null
               && m_responseHandler.Response != null)
			{
                m_data = (Rewards)m_responseHandler.Response;

                m_onResponseRecievedCallback(this);
            }
		}
		else if (m_onResponseRecievedCallback != null)
		{
			m_onResponseRecievedCallback(null);
		}
	}
}
