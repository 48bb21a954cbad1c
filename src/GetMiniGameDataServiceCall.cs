/*
 * Requests a user's mini-game states and, on success, turns each game's relative reset time into
 * an absolute UTC end time before the result is passed on. The nested handler does this conversion
 * on the deserialized Response and then calls the base success path, so anything downstream sees
 * endTimeInUTC already filled in. Response wraps the MiniGameData array read from the minigame
 * key.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class GetMiniGameDataServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public GetMiniGameDataServiceCall(MonoBehaviour mono)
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
            // The custom handler is needed for the endTimeInUTC step. A plain ResponseHandler
            // would leave that field at its default.
            m_responseHandler = new ResponseHandlerForMini();
            m_responseHandler.Init(typeof(Response), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=miniGame.get";

			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }

    public class Response
    {
        [JsonProperty("minigame")]
        public MiniGameData[] miniGames;
    }

    
    public class MiniGameData
    {
        [JsonProperty("lives")]
        public int livesLeft;

        [JsonProperty("max_lives_count")]
        public int maxLives;

        [JsonProperty("mini_game_id")]
        public int miniGameID;

        [JsonProperty("lives_reset_time")]
        public int resetTimeInSeconds;

        public DateTime endTimeInUTC;//will be inited by the framework

        public bool AreLivesExhausted()
        {
            // Only a count of exactly zero counts as exhausted.
            return (livesLeft == 0);
        }

        public void Init()
        {
            // Example: with a server time of 12:00:00 UTC and resetTimeInSeconds of 90, the end
            // time is 12:01:30. The base time is taken when the response is handled.
            endTimeInUTC = QServerTime.GetUTC.AddSeconds(resetTimeInSeconds);
        }
    }

    public class ResponseHandlerForMini : ResponseHandler
    {
        public override void OnResponseSuccess(object responseObject)
        {
            // A response of another type, or a null miniGames array, skips the conversion but
            // still reaches the base call below.
            Response res = responseObject as Response;

            if (res != null)
            {
				if (res.miniGames != null)
                {
                    for (int n = 0; n < res.miniGames.Length; n++)
                    {
                        res.miniGames[n].Init();
                    }
                }
			}

			// The conversion runs before the base call, so whatever the base passes the object to
			// already sees the end times.
			base.OnResponseSuccess(responseObject);
        }
    }
}
