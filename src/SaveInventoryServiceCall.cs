/*
 * Saves the user's inventory through the server's inventory-update method, in either save mode or
 * delete-and-insert mode depending on a flag. The item array is serialised to JSON with Json.NET
 * and sent as one form field. Init stores the callback, builds a bool-typed handler bound to
 * OnRequestCompleted, and wraps the request.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class SaveInventoryServiceCall : ServiceCallBase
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
		
		
	public SaveInventoryServiceCall(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}

    public void Init(string userID, string accessKey, bool deleteAndInsertMode, FVInventoryItem[] inventoryData, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.inventory_update, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);

        // true selects TYPE_DELETE_INSERT and false selects TYPE_SAVE. The chosen constant itself
        // is posted as the type field.
        m_request.AddField(Wparam.TYPE, deleteAndInsertMode ? Wparam.TYPE_DELETE_INSERT : Wparam.TYPE_SAVE);

        // The whole array becomes one JSON string; for example, two items give a JSON array of two
        // objects. A null array serialises to the text null.
        string dataSerialized = JsonConvert.SerializeObject(inventoryData);
        m_request.AddField(Wparam.DATA, dataSerialized);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
