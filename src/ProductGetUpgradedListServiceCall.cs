/*
 * Requests a user's list of upgraded products and reads the reply as an array of ResponseObject,
 * where each entry pairs a product number with its level. The call sends only the application key
 * and the user's credentials.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class ProductGetUpgradedListServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public ProductGetUpgradedListServiceCall(MonoBehaviour mono)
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

        {
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(ResponseObject[]), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=product.getList";


			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }

    public class ResponseObject
    {
        /// <summary>
        /// The product_id key fills productType. The other product calls send (int)eProductType
        /// under that same key, so this int maps back to that enum.
        /// </summary>
        [JsonProperty("product_id")]
        public int productType;

        [JsonProperty("level")]
        public int level;
    }
}
