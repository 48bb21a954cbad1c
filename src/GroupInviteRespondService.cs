/*
 * Answers a group invitation. Init registers the callback and installs ResponseHandlerExt, bound
 * to bool and set to expect several response codes. It then posts the credentials, the membership
 * id and an accept flag through a WWWPostRequestHandler. ResponseHandlerExt turns the server's
 * response code into a ResponseExt whose Status names the outcome and passes it on through
 * OnResponseSuccess; otherwise it reports the reply as invalid.
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class GroupInviteRespondService : ServiceCallBase 
{
    public MonoBehaviour m_mono;

    public GroupInviteRespondService(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public void Init(string userId, string accessToken, int userGroupID, bool accept, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

		m_responseHandler = new ResponseHandlerExt();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        m_responseHandler.SetMultipleResponseCodesExpected();

		m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.respond", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);

        m_request.AddField("user_group_id", userGroupID);

        int acceptRejectFlag = accept ? 1 : 0; // true indicates ADD member and false indicates REJECT member	  
        m_request.AddField("type", acceptRejectFlag);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }

    public class ResponseExt
    {
        public enum eStatus
        {
            SUCCESS = 0,
            FAILED_GROUP_DOES_NOT_EXIST = 1,
            FAILED_LEVEL_NOT_SUFFICIENT = 2,
            FAILED_COOLDOWN = 3,
        }

        /// <summary>
        /// Json.NET ignores this field, so Status is set only by the handler from the response
        /// code, never from the body.
        /// </summary>
        [JsonIgnoreAttribute]
        public eStatus Status;
    }

    public class ResponseHandlerExt : ResponseHandler
    {
        public override void OnResponseReceived(string response, WWWResponseBase responseBase)
        {
            // The handler's own status is marked completed before the response code is examined.
            Status = eStatus.COMPLETED_SUCCESS;
            // When shouldResponseBeOnlySuccess is false, every response code reaches the mapping
            // below. When it is true, only code 1 does.
            if ((responseBase.responseCode == 1 && shouldResponseBeOnlySuccess) || (shouldResponseBeOnlySuccess == false))
            {
                ResponseExt inviteRespondResponse = new ResponseExt();

                // Mapping examples: code 266 yields FAILED_GROUP_DOES_NOT_EXIST, and 245 yields
                // FAILED_LEVEL_NOT_SUFFICIENT. The body is not parsed on any branch.
                if (responseBase.responseCode == 0)
                {
                    inviteRespondResponse.Status = ResponseExt.eStatus.SUCCESS;
                }
                else if (responseBase.responseCode == 266)
                {
                    inviteRespondResponse.Status = ResponseExt.eStatus.FAILED_GROUP_DOES_NOT_EXIST;
                }
                else if (responseBase.responseCode == WebServicesEnum.eMethodReturnCodes.WAIT_BEFORE_PERFORMING_AN_ACTION)
                {
                    inviteRespondResponse.Status = ResponseExt.eStatus.FAILED_COOLDOWN;
                }
                else if (responseBase.responseCode == 245)
                {
                    inviteRespondResponse.Status = ResponseExt.eStatus.FAILED_LEVEL_NOT_SUFFICIENT;
                }
                else
                {
                    // An unmapped code is reported as an invalid response.
                    OnResponseInvalid(response, responseBase.responseInfo);
                    QDebug.Assert(false, " this needs to be handled ");
                    // Returning here keeps the unmapped case from also reaching OnResponseSuccess.
                    return;
                }

                // The ResponseExt reaches the caller whatever its Status. Outcomes such as a
                // cooldown therefore arrive as successful responses and must be checked through
                // Status.
                OnResponseSuccess(inviteRespondResponse);
            }
            else
            {
                OnResponseInvalid(response, responseBase.responseInfo);
            }
        }
    }
}
