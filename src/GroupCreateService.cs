/*
 * Creates a group with a title and minimum level. Instead of treating certain server response
 * codes as errors, it turns them into a status on GroupCreateResponse. Init installs
 * ResponseHandlerForCreateGroup and calls SetMultipleResponseCodesExpected on it. The handler's
 * OnResponseReceived then maps code 1, the wait code and the name-taken code to eStatus values,
 * and reports any other code as invalid.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class GroupCreateService : ServiceCallBase
{
    MonoBehaviour m_mono;

    public GroupCreateService(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public void Init(string userId, string accessToken, string groupTitle, int minimumLevel, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandlerForCreateGroup();
        m_responseHandler.Init(typeof(GroupCreateResponse), OnRequestCompleted);
        m_responseHandler.SetMultipleResponseCodesExpected();
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=group.create", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userId);
        m_request.AddField("accessToken", accessToken);

        m_request.AddField("group_title", groupTitle);
        m_request.AddField("minimum_level", minimumLevel);

        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }


    #region server calls
    public class GroupCreateResponse
    {
        int groupId;

        /// <summary>
        /// Skipped by the JSON reader and set by the handler; SUCCESS is the enum's zero value and
        /// so the default.
        /// </summary>
        [JsonIgnore]
        public eStatus Status;

        /// <summary>
        /// Filled only when code 1 deserializes the body; on the wait code the object is created
        /// empty, so this stays 0.
        /// </summary>
        [JsonProperty("waitTime")]
        public int waitTimeInSecs;

        [JsonProperty("group_id")]
        public int GroupId
        {
            get
            {
                return groupId;
            }

            set
            {
                groupId = value;
            }
        }

        public enum eStatus
        {
            SUCCESS ,
            FAILED_BECAUSE_OF_NAME_BEING_USED_ALREADY,
			FAILED_BECAUSE_USER_NEEDS_TO_WAIT
        }
    }
    #endregion

    /// <summary>
    /// Overrides the base parsing so that some codes other than 1 still produce a result object.
    /// </summary>
    public class ResponseHandlerForCreateGroup : ResponseHandler
    {
        public override void OnResponseReceived(string response, UniWWWKit.WWWResponseBase responseBase)
        {
            // Set before branching, so it is in place before either OnResponseInvalid or
            // OnResponseSuccess runs.
            Status = eStatus.COMPLETED_SUCCESS;

            // Every code enters when shouldResponseBeOnlySuccess is false; when it is true, only
            // code 1 enters and any other code goes to OnResponseInvalid.
            if((responseBase.responseCode == 1 && shouldResponseBeOnlySuccess) ||
                !shouldResponseBeOnlySuccess)
            {
                var obj = new GroupCreateService.GroupCreateResponse();

                if(responseBase.responseCode == 1)
                {
                    obj.Status = GroupCreateService.GroupCreateResponse.eStatus.SUCCESS;
                    // The deserialized object replaces obj. Its Status still reads SUCCESS,
                    // because the JSON reader skips Status and SUCCESS is the zero value.
                    obj = JsonConvert.DeserializeObject(response, m_responseObjectType) as GroupCreateService.GroupCreateResponse;
                }
                else if(responseBase.responseCode == WebServicesEnum.eMethodReturnCodes.WAIT_BEFORE_PERFORMING_AN_ACTION)
                {
                    // The body is not parsed on this path, so waitTimeInSecs and GroupId stay 0.
                    obj.Status = GroupCreateService.GroupCreateResponse.eStatus.FAILED_BECAUSE_USER_NEEDS_TO_WAIT;
                }
                else if(responseBase.responseCode == WebServicesEnum.eMethodReturnCodes.USER_OR_GROUP_EXISTS)
                {
                    obj.Status = GroupCreateService.GroupCreateResponse.eStatus.FAILED_BECAUSE_OF_NAME_BEING_USED_ALREADY;
                }
                else
                {
                    // Unlisted codes go to OnResponseInvalid and return early, so
                    // OnResponseSuccess is not called for them.
                    QDebug.Assert(false, " this needs to be handled ");
                    OnResponseInvalid(response, responseBase.responseInfo);
                    return;
                }

                OnResponseSuccess(obj);
            }
            else
            {
                OnResponseInvalid(response, responseBase.responseInfo);
            }
        }
    }
}
