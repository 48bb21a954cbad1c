/*
 * Fetches a group's task results from the previous event. Init registers the callback and binds a
 * ResponseHandler to GetTotalContributionResponse. It then builds a POST request with the
 * credentials and group_id, wrapped in a WWWPostRequestHandler. The response holds the number of
 * tasks completed plus an array of GWPreviousTaskMemberList entries, each with a member's id,
 * name, contributed count and level. Every property is backed by a private field and bound to its
 * JSON key by attribute.
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class GameWeekendGetTaskListForPreviousEventService : ServiceCallBase
{
    private MonoBehaviour m_mono;

    public GameWeekendGetTaskListForPreviousEventService( MonoBehaviour mono )
    {
        m_mono = mono;
    }

    public void Init(string userID, string accessKey, int groupId, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();

        m_responseHandler.Init(typeof(GetTotalContributionResponse), OnRequestCompleted);

        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=groupTask.getPreviousTaskList", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("userId", userID);
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("group_id", groupId);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }

    public class GetTotalContributionResponse
    {
        private int m_total_task_completed;

        [JsonProperty("total_task_completed")]
        public int TotalTasksCompleted
        {
            get { return m_total_task_completed; }
            set { m_total_task_completed = value; }
        }
        /// <summary>
        /// This field has no JsonProperty attribute, so Json.NET binds it by its own name and the
        /// JSON key must be member_list. If the key is missing, the field stays null.
        /// </summary>
        public GWPreviousTaskMemberList[] member_list;
    }

    public class GWPreviousTaskMemberList
    {
        private int m_userId;

        [JsonProperty("user_id")]
        public int UserId
        {
            get { return m_userId; }
            set { m_userId = value; }
        }

        private string m_name;

        [JsonProperty("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private int m_totalContributedCount;

        /// <summary>
        /// Filled from total_contributed_count. This is a per-member figure, separate from the
        /// response-level total_task_completed.
        /// </summary>
        [JsonProperty("total_contributed_count")]
        public int TotalContributionCount
        {
            get { return m_totalContributedCount; }
            set { m_totalContributedCount = value; }
        }

        private int m_level;

        [JsonProperty("level")]
        public int Level
        {
            get{ return m_level; }
            set{ m_level = value; }
        }
    }
}
