/*
 * Prepares a POST to the server's user-update method that attaches an email address to the user
 * named by the user ID and access token. Init stores the callback through the base Init and builds
 * a handler that parses the reply as a bool and reports to OnRequestCompleted. It then fills the
 * form fields and wraps the request in a request handler.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class AttachEmailAddressServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public AttachEmailAddressServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    /// <summary>
    /// Resets the handler created by the most recent Init.
    /// </summary>
    public override void Reset()
    {
        m_responseHandler.Reset();
    }


    public void Init(string userID, string accessKey, string emailAddress, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Model.Wparam.METHOD + Model.Wparam.user_update,m_mono, m_responseHandler);

        m_request.AddField(Model.Wparam.APPLICATION_KEY, Model.Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Model.Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Model.Wparam.USER_ID, userID);
		m_request.AddField (Model.Wparam.EMAIL_ID, emailAddress);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
