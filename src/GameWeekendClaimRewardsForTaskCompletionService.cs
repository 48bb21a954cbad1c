/*
 * Claims the reward for one completed group task by posting its task ID, with the user ID and
 * access token, to the group-task claim method. Init stores the callback and prepares a handler
 * that expects a bool and is bound to the inherited OnRequestCompleted, then wraps the request.
 * Reset is inherited too.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class GameWeekendClaimRewardsForTaskCompletionService : ServiceCallBase
{
    MonoBehaviour m_mono = null;
		
		
	public GameWeekendClaimRewardsForTaskCompletionService(MonoBehaviour mono)
	{
		m_mono = mono;
	}

    public void Init(string userId, string accessToken, int taskID, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.grouptask_claimReward, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.USER_ID, userId);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessToken);
        m_request.AddField(Wparam.GROUP_TASK_ID, taskID);

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
