/*
 * Sends a purchase of one product type for a user and expects a bool result. The enum is sent as
 * its int value under product_id, the same encoding the other product calls use.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class ProductPurchaseServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public ProductPurchaseServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, eProductType type, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        {
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=product.purchase";

			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
            // The cast sends the enum's numeric value, not its name.
            m_request.AddField("product_id", (int)type);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }
}
