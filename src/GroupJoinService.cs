/*
 * Requests to join a group. Init registers the callback, installs ResponseHandlerForJoinGroup
 * bound to GroupJoinResponse, and marks it to expect several codes. It then posts the credentials
 * and group_id through a WWWPostRequestHandler. The custom handler maps the server's response code
 * to GroupJoinResponse.Status. Only on code 1 is the body deserialized, which fills the membership
 * id and wait time; any unmapped code goes to OnResponseInvalid instead.
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class GroupJoinService : ServiceCallBase 
{
	public MonoBehaviour m_mono;

    public GroupJoinService( MonoBehaviour mono )
	{
		m_mono = mono;
	}

    public void Init(string userId, string accessToken, int groupId, Action<object> onResponseRecievedCallback)
    {
		Init(onResponseRecievedCallback);

		m_responseHandler = new ResponseHandlerForJoinGroup();
		m_responseHandler.Init(typeof(GroupJoinResponse), OnRequestCompleted);
		m_responseHandler.SetMultipleResponseCodesExpected();

		m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.join", m_mono, m_responseHandler);
		m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
		m_request.AddField("userId", userId);
		m_request.AddField("accessToken", accessToken);
		m_request.AddField("group_id", groupId);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
	
	public class GroupJoinResponse
	{
        public enum eStatus
        {
            SUCCESS = 0,
            FAILED_GROUP_DOES_NOT_EXIST = 1,
            FAILED_LEVEL_NOT_SUFFICIENT = 2,
            FAILED_COOLDOWN = 3,
        }

        /// <summary>
        /// Json.NET ignores this field, so only the handler sets it. On a new or deserialized
        /// object it starts at 0, which is SUCCESS.
        /// </summary>
        [JsonIgnoreAttribute]
        public eStatus Status;

        private int m_userGroupId; // field

        [JsonProperty("user_group_id")]
        public int UserGroupId // property
        {
            get { return m_userGroupId; }
            set { m_userGroupId = value; }
        }

        /// <summary>
        /// Filled from waitTime only on the code-1 path; the other branches build the object
        /// without reading the body.
        /// </summary>
        [JsonProperty("waitTime")]
        public int waitTimeInSecs;
    }

    public class ResponseHandlerForJoinGroup : ServiceCallBase.ResponseHandler
    {
        public ResponseHandlerForJoinGroup()
        {
        }

        public override void OnResponseReceived(string response, WWWResponseBase responseBase)
        {
            Status = eStatus.COMPLETED_SUCCESS;
            // When shouldResponseBeOnlySuccess is true, only code 1 enters. When it is false,
            // every code reaches the mapping below.
            if ((responseBase.responseCode == 1 && shouldResponseBeOnlySuccess) || shouldResponseBeOnlySuccess == false)
            {
                GroupJoinResponse groupJoinResponse = new GroupJoinResponse();

                if (responseBase.responseCode == 1)
                {
                    groupJoinResponse.Status = GroupJoinResponse.eStatus.SUCCESS;

                    // Deserialize response
                    groupJoinResponse = Newtonsoft.Json.JsonConvert.DeserializeObject(response, m_responseObjectType) as GroupJoinResponse;
                }
                else if (responseBase.responseCode == 266)
                {
                    groupJoinResponse.Status = GroupJoinResponse.eStatus.FAILED_GROUP_DOES_NOT_EXIST;
                }
                else if (responseBase.responseCode == WebServicesEnum.eMethodReturnCodes.WAIT_BEFORE_PERFORMING_AN_ACTION)
                {
                    // A cooldown code yields FAILED_COOLDOWN with waitTimeInSecs left at 0,
                    // because the body is not read on this branch.
                    groupJoinResponse.Status = GroupJoinResponse.eStatus.FAILED_COOLDOWN;
                }
                else if (responseBase.responseCode == 245)
                {
                    groupJoinResponse.Status = GroupJoinResponse.eStatus.FAILED_LEVEL_NOT_SUFFICIENT;
                }
                else
                {
                    // An unmapped code is reported as an invalid response.
                    QDebug.Assert(false, " this needs to be handled ");
                    OnResponseInvalid(response, responseBase.responseInfo);
                    // The return keeps an unmapped code from also reaching OnResponseSuccess.
                    return;
                }

                OnResponseSuccess(groupJoinResponse);
            }
            else
            {
                OnResponseInvalid(response, responseBase.responseInfo);
            }
        }
    }
}
