/*
 * Renames the user through the shared user-update method by posting a name field next to the
 * application key, access token and user ID. Init stores the callback, sets up a bool-typed
 * response handler bound to OnRequestCompleted, and then wraps the built request. The request
 * handler exists only after Init has run.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class AttachUserNameServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public AttachUserNameServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, string name, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Model.Wparam.METHOD + Model.Wparam.user_update, m_mono, m_responseHandler);

        m_request.AddField(Model.Wparam.APPLICATION_KEY, Model.Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Model.Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Model.Wparam.USER_ID, userID);

        m_request.AddField(Model.Wparam.NAME, name);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
