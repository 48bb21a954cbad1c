/*
 * Saves the full set of placed units on the user's map by serialising the array to JSON and
 * posting it as the map field to the map-save method. Init stores the callback and creates a
 * bool-typed response handler tied to OnRequestCompleted. It then adds the application key, access
 * token and user ID and wraps the request.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class SaveMapServiceCall : ServiceCallBase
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
		
		
	public SaveMapServiceCall(MonoBehaviour mono)
	{
		m_mono = mono;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}

    public void Init(string userID, string accessKey, FVPlacedUnitData[] placedUnitData, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();

        m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.map_save, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);

        // Every FVPlacedUnitData goes into a single JSON array string, in array order. An empty
        // array sends [] and a null array sends null.
        string dataSerialized = JsonConvert.SerializeObject(placedUnitData);
        m_request.AddField(Wparam.MAP, dataSerialized);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
