/*
 * Asks the server to add a placeable unit to the user's map, paid with coins or sapphires, and
 * reads back the new unit's server ID and expiry time. Init builds the request and remembers the
 * placed unit data for the caller. When the reply arrives, OnRequestCompleted copies the ID and
 * expiry out of the parsed temp object and passes this call object to the callback. It passes null
 * instead when no response object was produced.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class BuildingPlacedServiceCall : ServiceCallBase
{
    /// <summary>
    /// Shape of the JSON reply: the JSON names userPlaceableUnitId and expiry_time fill ID and
    /// expiryTimer.
    /// </summary>
    public class temp
    {
        [JsonProperty("userPlaceableUnitId")]
        public int ID;
        [JsonProperty("expiry_time")]
        public long expiryTimer;
    }


    FVPlacedUnitData m_placedUnitData = null;
	MonoBehaviour m_mono = null;
	int m_unitID = 0;
	long expiryTime = 0;

	public BuildingPlacedServiceCall(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}

	public virtual void Init(string userID, string accessKey, FVPlacedUnitData placedUnitData, eCurrency currencyType, Action<object> onResponseRecievedCallback)
	{
		Init (onResponseRecievedCallback);

		m_responseHandler = new ResponseHandler();
		m_responseHandler.Init(typeof(temp), OnRequestCompleted);

		m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.map_addPlaceableUnit, m_mono, m_responseHandler);

		m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
		m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
		m_request.AddField(Wparam.USER_ID, userID);

		m_request.AddField(Wparam.PLACEABLE_UNIT_ID, (int)placedUnitData.type);
		// Maps the client currency enum onto the server's numeric currency code. Any other value
		// trips the assert, and the request then carries no currency field.
		if(currencyType == eCurrency.COINS)
		{
			m_request.AddField(Wparam.CURRENCY_TYPE, (int)Wparam.currency_TYPE.COIN);
		}
		else if(currencyType == eCurrency.SAPPHIRES)
		{
			m_request.AddField(Wparam.CURRENCY_TYPE, (int)Wparam.currency_TYPE.SAPPHIRE);
		}
		else
		{
            QDebug.Assert(false,string.Empty);
		}
		
		
		m_placedUnitData = placedUnitData;

		m_requestHandler = new WWWPostRequestHandler(m_request);
	}

	public FVPlacedUnitData placedUnitData
	{
		get
		{
			return m_placedUnitData;
		}
	}

	public int unitID
	{
		get
		{
			return m_unitID;
		}
	}

	public long ExpiryTime
	{
		get
		{
			return expiryTime;
		}
	}

	public override void OnRequestCompleted()
	{
		// The unit ID stays -1 when the reply is empty or no callback is set, and in that case
		// expiryTime keeps its previous value.
		m_unitID = -1;

		if(m_responseHandler.Response != null)
		{
			UnityEngine.Debug.Log("Service call sucess");

			if(m_onResponseRecievedCallback != null
			   && m_responseHandler != null
			   && m_responseHandler.Response != null)
			{
				m_unitID = ((temp)m_responseHandler.Response).ID;
				expiryTime = ((temp)m_responseHandler.Response).expiryTimer;
               


                m_onResponseRecievedCallback(this);
			}
		}
		else if (m_onResponseRecievedCallback != null)
		{
			m_onResponseRecievedCallback(null);
		}
	}
}
