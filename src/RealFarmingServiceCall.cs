/*
 * Requests an external link for the user from the server's get-external-link method, sending the
 * application key, access token and user ID. Init stores the callback and wires a handler that
 * parses the JSON reply into RealFarmingResponse and calls the inherited OnRequestCompleted. It
 * then wraps the request.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;


    public class RealFarmingServiceCall : ServiceCallBase
    {
        /// <summary>
        /// Shape of the reply: the JSON key link fills realFarmingLink.
        /// </summary>
        public class RealFarmingResponse
        {
            [JsonProperty("link")]
            public string realFarmingLink;
        }

        MonoBehaviour m_mono = null;
		
		
	    public RealFarmingServiceCall(MonoBehaviour mono)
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
            m_responseHandler.Init(typeof(RealFarmingResponse), OnRequestCompleted);

            m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.user_getExternalLink, m_mono, m_responseHandler);

            m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
			m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
			m_request.AddField(Wparam.USER_ID, userID);

            m_requestHandler = new WWWPostRequestHandler(m_request);
        }
    }
