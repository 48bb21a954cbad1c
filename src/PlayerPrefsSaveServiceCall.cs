/*
 * Saves an array of player data entries for a user and expects a bool result. The whole array is
 * serialized to JSON and sent as one form field, next to the usual credentials.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class PlayerPrefsSaveServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public PlayerPrefsSaveServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, MyPlayerPref.Data[] data, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        {
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=playerData.save";

			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
            // The array is serialized with Json.NET, which turns a null array into the text null
            // rather than failing.
            string saveData = JsonConvert.SerializeObject(data);

            m_request.AddField("data", saveData);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }
}
