/*
 * Registers a user by email through the server's register method. The email is taken at
 * construction rather than in Init, so Init overrides the base one-argument Init. It calls the
 * base version for the callback, creates a handler that parses the reply into ResponseObject (a
 * single success flag), and builds the form request with that email.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;


public class RegisterServiceCall : ServiceCallBase
{
    public class ResponseObject
    {
        public bool success;
    }


    MonoBehaviour m_mono = null;
	string m_emailID = null;
		
		
	public RegisterServiceCall(MonoBehaviour mono, string emailID)
	{
		m_mono = mono;
		m_emailID = emailID;
	}

	public override void Reset()
	{
		m_responseHandler.Reset();
	}

    public override void Init(Action<object> onResponseRecievedCallback)
    {
		base.Init(onResponseRecievedCallback);

		m_responseHandler = new ResponseHandler();
		m_responseHandler.Init(typeof(ResponseObject), OnRequestCompleted);

            m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.user_register, m_mono, m_responseHandler);

            m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
            m_request.AddField(Wparam.TYPE, "3");
		m_request.AddField(Wparam.EMAIL_ID,m_emailID);
            m_request.AddField(Wparam.DEVICE_ID, "3215");
            m_request.AddField(Wparam.PASSWORD, "test");

            m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
