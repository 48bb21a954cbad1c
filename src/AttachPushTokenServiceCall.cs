/*
 * Sends a push token to the same user-update method that the email and name calls use, so only the
 * field key tells the server what changes. Init registers the callback and creates a bool-typed
 * handler wired to OnRequestCompleted. It then fills the credential fields plus the token and
 * wraps the request for sending.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class AttachPushTokenServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public AttachPushTokenServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    /// <summary>
    /// Acts on the handler built by the latest Init.
    /// </summary>
    public override void Reset()
    {
        m_responseHandler.Reset();
    }



    public void Init(string userID, string accessKey, string token, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Model.Wparam.METHOD + Model.Wparam.user_update, m_mono, m_responseHandler);

        m_request.AddField(Model.Wparam.APPLICATION_KEY, Model.Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Model.Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Model.Wparam.USER_ID, userID);
        m_request.AddField(Model.Wparam.ANDROID_PUSH_TOKEN, token);


        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
