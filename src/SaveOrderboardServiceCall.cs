/*
 * Reports completed order-board orders by sending only their order IDs to the order-complete
 * method. Init stores the callback and collects each box's OrderID into a list. It then builds a
 * bool-typed handler bound to OnRequestCompleted and posts the IDs as one JSON array under the
 * order ID field.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;
using System.Collections.Generic;


public class SaveOrderboardServiceCall : ServiceCallBase
{
    public class ResponseHandlerExt : ResponseHandler
    {
        public ResponseHandlerExt()
            : base()
        {

        }

        public override void OnResponseReceived(string response, WWWResponseBase responseBase)
        {
            Status = eStatus.COMPLETED_SUCCESS;

            if (responseBase.responseCode == 1)
            {
                if (m_onCompleted != null)
                    m_onCompleted();

                UnityEngine.Debug.Log("OnResponseReceived and successful");
            }
            else
            {
                m_responseObject = null;
                OnResponseInvalid(response, responseBase.responseInfo);
            }
        }
    }

    MonoBehaviour m_mono = null;
		
		
	public SaveOrderboardServiceCall(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}
	
    public void Init(string userID, string accessKey, List<FVOrderBoardBox> orderboardItem, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        // IDs keep the list order and duplicates are not removed. For boxes with OrderIDs 4, 7 and
        // 4, the field becomes [4,7,4].
        List<int> ids = new List<int>();
        // A null list throws here, after the base Init has already stored the callback.
        for (int i = 0; i < orderboardItem.Count; i++)
        {
            ids.Add(orderboardItem[i].OrderID);
        }

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.order_complete, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);

        string dataSerialized = JsonConvert.SerializeObject(ids);
        m_request.AddField(Wparam.ORDER_ID, dataSerialized);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
