/*
 * Puts an inventory box up for sale on the market. The product type, box ID, cost and item count
 * go to the market item-sale method along with an advertising choice. Init checks the two
 * advertising flags, stores the callback, builds a bool-typed handler bound to OnRequestCompleted
 * and wraps the finished request.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;


using Model;

public class MarketSellItemServiceCall : ServiceCallBase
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
		
		
	public MarketSellItemServiceCall(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}
	

    public void Init(string userID, string accessKey, FVMyMarketBox inventoryData, bool freeAdvertize, bool paidAdvertize, Action<object> onResponseRecievedCallback)
    {
        // Free and paid advertising exclude each other. This check runs first, before Init touches
        // any state.
        QDebug.Assert(!(freeAdvertize && paidAdvertize), string.Empty);
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.market_itemSale, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);

        // The product type enum is sent as its integer value.
        m_request.AddField(Wparam.PRODUCT_ID, (int)inventoryData.productType);
        m_request.AddField(Wparam.BOX_ID, inventoryData.boxID);
        m_request.AddField(Wparam.COST, inventoryData.cost);
        m_request.AddField(Wparam.ITEM_COUNT, inventoryData.quantity);

        // Free takes precedence over paid, and with neither flag set the don't-advertise code is
        // sent. For example, freeAdvertize=false with paidAdvertize=true sends the PAID value.
        m_request.AddField(Wparam.ADVERTISE, freeAdvertize ?
						    (int)Wparam.itemSale_advertise.FREE : paidAdvertize ?
						    (int)Wparam.itemSale_advertise.PAID : (int)Wparam.itemSale_advertise.DONT
						                   );

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
