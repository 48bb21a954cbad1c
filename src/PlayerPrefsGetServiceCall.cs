/*
 * Requests the player data entries saved for a user and reads the reply as an array of
 * MyPlayerPref.Data. This is the same element type that PlayerPrefsSaveServiceCall serializes when
 * saving.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class PlayerPrefsGetServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public PlayerPrefsGetServiceCall(MonoBehaviour mono)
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

        {
            m_responseHandler = new ResponseHandler();
            // The result type must match what PlayerPrefsSaveServiceCall sends, so that saved data
            // reads back into the same shape.
            m_responseHandler.Init(typeof(MyPlayerPref.Data[]), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=playerData.get";


			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }
}
