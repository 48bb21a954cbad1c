/*
 * Asks the server how long the player must still wait on group actions. Init registers the
 * callback, binds a ResponseHandler to RemainingTimeResponse, and posts the credentials through a
 * WWWPostRequestHandler. The response carries two remaining-time counts. Its helper methods turn
 * these into yes/no checks: one for a cooldown, one for a still-active join request, and one for
 * either.
 */
using UnityEngine;
using System;
using UniWWWKit;
using Newtonsoft.Json;

public class GetCoolDownTimeService : ServiceCallBase 
{
    public MonoBehaviour m_mono;

    public GetCoolDownTimeService( MonoBehaviour mono )
    {
        m_mono = mono;
    }

    public void Init(string userId, string accessToken, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(RemainingTimeResponse), OnRequestCompleted);

        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.getRequestTimeout", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }

    public class RemainingTimeResponse
    {
        private int remainingCoolDownTime;
        [JsonProperty ("remaining_cool_down_time")] 
        public int RemainingCoolDownTime
        {
            get { return remainingCoolDownTime; }
            set { remainingCoolDownTime = value; }
        }

        private int remainingJoinRequestTime;
        [JsonProperty ("remaining_join_request_time")] 
        public int RemainingJoinRequestTime
        {
            get { return remainingJoinRequestTime; }
            set { remainingJoinRequestTime = value; }
        }

        public bool IsInCoolDown()
        {
            // Only a positive count means active; zero or a negative value reads as no cooldown.
            return RemainingCoolDownTime > 0;
        }

        public bool IsPreviousRequestStillActive()
        {
            // The same rule applies to the join-request timer: above zero means the earlier
            // request is still active.
            return RemainingJoinRequestTime > 0;
        }

        public bool IsAnyWaitingTimerActive()
        {
            // True if either timer is running. For example, cooldown 0 and join request 30 gives
            // false || true, which is true.
            return IsInCoolDown() || IsPreviousRequestStillActive(); 
        }
    }
}
