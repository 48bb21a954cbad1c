/*
 * Sends a mini-game score and reads back the XP and coins rewarded. Its nested Response and
 * ResponseHandlerForMini are separate types from the same-named ones in
 * GetMiniGameDataServiceCall. Here the handler calls the base success path first and then calls
 * Init on the stored response object.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class SetMiniGameDataServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public SetMiniGameDataServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int miniGameID, int score, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        {
            // This is the nested handler of this class, not the one in GetMiniGameDataServiceCall.
            m_responseHandler = new ResponseHandlerForMini();
            m_responseHandler.Init(typeof(Response), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=miniGame.save";


			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
            m_request.AddField("mini_game_id", miniGameID);
            m_request.AddField("score", score);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }

    public class Response
    {
        [JsonProperty("xp_rewarded")]
        public int xpRewarded;

        [JsonProperty("coin_rewarded")]
        public int coinsRewarded;

        public void Init()
        {
        }
    }

    public class ResponseHandlerForMini : ResponseHandler
    {
        public override void OnResponseSuccess(object responseObject)
        {
            // Init runs after the base call, the reverse of the order in
            // GetMiniGameDataServiceCall, and it reads m_responseObject from the base class
            // instead of the responseObject argument.
            base.OnResponseSuccess(responseObject);
            (m_responseObject as SetMiniGameDataServiceCall.Response).Init();
        }
    }
}
