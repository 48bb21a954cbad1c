/*
 * Uploads profile-picture bytes to the server's upload method as binary form data, alongside the
 * application key, access token and user ID. Init records the callback and builds a handler that
 * expects a bool reply and calls OnRequestCompleted, then wraps the request. The bytes are
 * attached exactly as given, with no resizing or encoding here.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class AttachUserAvatarServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public AttachUserAvatarServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }


    public void Init(string userID, string accessKey, byte[] bytes, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Model.Wparam.METHOD + Model.Wparam.user_uploadProfilePicture, m_mono, m_responseHandler);

        m_request.AddField(Model.Wparam.APPLICATION_KEY, Model.Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Model.Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Model.Wparam.USER_ID, userID);
        m_request.AddBinaryData(Model.Wparam.AVATAR, bytes);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
