/*
 * Reports that a quantity of one product type was made, and reads back the XP and coins awarded.
 * The enum is sent as its int value under product_id and the count under total_count, and the
 * reply fills ResponseObject.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class ProductProducedServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public ProductProducedServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, eProductType type, int quantity, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        {
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(ResponseObject), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=product.created";


			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
            m_request.AddField("product_id", (int)type);
            m_request.AddField("total_count", quantity);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }

    /// <summary>
    /// These fields have no JsonProperty attributes, so their names must equal the JSON keys. A key
    /// missing from the reply leaves its field at 0.
    /// </summary>
    public class ResponseObject
    {
        public int total_xp_rewarded;
        public int total_coins_rewarded;
    }
}
