/*
 * Holds the club and weekend-event data that the server sends as JSON, which Newtonsoft.Json fills
 * in through the JsonProperty-tagged setters. GameWeekendGroup is one club: its own fields come
 * with the group list, while its GameWeekendDetails and GroupDetailResponse are attached later
 * through SetWeekendInfo and SetGroupDetails. GameWeekendDetails pairs the weekend's
 * GameWeekendConfiguration (status and start/end dates) with an array of GameWeekendTask entries,
 * and the group picks its current task from that array. Each task tracks how much of one product
 * is needed and how much has been given, and that progress is overwritten in place through
 * SetProgressDirty.
 */
using System;
using Model;
using Newtonsoft.Json;

public class GameWeekendGroup
{
    //DATA
    private int           m_groupId;         // Database id of the group.
    private string        m_groupTitle;      // Name of the group.       
    private string        m_userRole;        // Role of the user. ADMIN/MEMBER
    private int           m_membersCount;    // Number of members in group currently.
    private int           m_status;
    private int           m_taskCompletedCount;
    private GameWeekendTask   currentTask;
    private GameWeekendDetails   weekendInfo;
    private GroupDetailResponse groupDetails;


    //GETSET
    [JsonProperty("status")]
    public int SetStatus{ set { m_status = value; } }
    /// <summary>
    /// Status arrives as a raw int through the write-only SetStatus setter above, which
    /// Newtonsoft.Json can fill because of its JsonProperty attribute; this getter casts the stored
    /// int to eGameWeekendStatus as is.
    /// </summary>
    public eGameWeekendStatus GetStatus { get { return (eGameWeekendStatus)m_status; } }

    /// <summary>
    /// Cached task, recomputed by GetCurrentTask whenever none is cached or the cached one has
    /// nothing left to contribute, so once a task reaches its target the next read moves to
    /// whichever task is active in the latest WeekendInfo. If GetCurrentTask returns null, every
    /// read tries again. JsonIgnore keeps this computed member out of JSON.
    /// </summary>
    [JsonIgnore]
    public GameWeekendTask CurrentTask
    {
        get
        {
            if (currentTask == null || currentTask.IsFullyContributed) //Fetch it if not available or if fully contributed                
                currentTask = GetCurrentTask();
            return currentTask;
        }
    }
    
    [JsonProperty("members_count")]
    public int        MembersCount  { get => m_membersCount; set => m_membersCount = value; }

    [JsonProperty("group_id")]
    public int        GroupId       { get => m_groupId; set => m_groupId = value; }

    [JsonProperty("group_title")]
    public string     GroupTitle    { get => m_groupTitle; set => m_groupTitle = value; }

    [JsonProperty("user_role")]
    public string     Role          { get => m_userRole; set => m_userRole = value; }

    public GameWeekendDetails WeekendInfo { get => weekendInfo; } //this data is polled from the server to be as fresh as possible, and not sent in function call

    /// <summary>
    /// Stays null until SetGroupDetails is called with a response.
    /// </summary>
    public GroupDetailResponse GroupDetails { get => groupDetails; }

    [JsonProperty("task_completed_count")]
    public int SetTaskCompletedCount { set { m_taskCompletedCount = value; } }
    public int GetTaskCompletedCount { get { return m_taskCompletedCount; } }
    
    //FUNCTIONS
    public void SetWeekendInfo(GameWeekendDetails info) //this data is polled from the server to be as fresh as possible, and not sent in function call
    {
        weekendInfo = info;
    }

    public void SetGroupDetails(GroupDetailResponse groupDetails)
    {
        this.groupDetails = groupDetails;
    }

    /// <summary>
    /// These three properties read weekendInfo.Data directly, so WeekendInfo and its Data must be
    /// set before any of them is read.
    /// </summary>
    public bool IsWeekendActive
    {
        get
        {
            return WeekendInfo.Data.IsActive;
        }
    }
    public bool IsWeekendCompleted
    {
        get
        {
            return weekendInfo.Data.IsCompleted;
        }
    }
    public bool IsWeekendNeverStarted
    {
        get
        {
            return weekendInfo.Data.IsNeverStarted;
        }
    }
    /// <summary>
    /// Returns the first task whose status is ACTIVE; if none is active, the last task in the
    /// array; and null when the weekend info or its task list is missing or the list is empty. For
    /// example, [COMPLETED, COMPLETED, PENDING] has no active entry, so index 2 is returned, while
    /// [COMPLETED, ACTIVE, PENDING] returns index 1.
    /// </summary>
    public GameWeekendTask GetCurrentTask()
    {
        if (weekendInfo == null || weekendInfo.Tasks == null)
            return null;
        for (int i = 0; i < weekendInfo.Tasks.Length; i++)
        {
            if (weekendInfo.Tasks[i].IsInProgress)
                return weekendInfo.Tasks[i];
        }
        //Task completed or not started yet. display whichever is last in list.
        if (WeekendInfo.Tasks.Length > 0)
        {
            return WeekendInfo.Tasks[WeekendInfo.Tasks.Length - 1];
        }
        return null;
    }
}

/// <summary>
/// Weekend payload for one group: the configuration under "weekend" and the tasks under
/// "task_list"; a group receives it through SetWeekendInfo.
/// </summary>
public class GameWeekendDetails
{
    private GameWeekendConfiguration data;        // Information & details about group.
    private GameWeekendTask[]        tasks;       // Array of all weekend tasks.           Nullable

    //GetSet
    [JsonProperty("weekend")]
    public GameWeekendConfiguration Data
    {
        get { return data; }
        set
        {
            data = value;
        }
    }

    [JsonProperty("task_list")]
    public GameWeekendTask[] Tasks
    {
        get { return tasks; }
        set
        {
            tasks = value;
            // Only logs when more than 10 tasks arrive; the array is kept and used in full either
            // way.
            if (tasks != null && tasks.Length > 10) // max 3 is expected, but if backend add some. then client play with extra. it works.
                QDebug.LogError("Group has more than 10 tasks.");
        }
    }
}

/// <summary>
/// Weekend-wide status plus start and end dates; the dates arrive as strings and are parsed into
/// DateTime as soon as they are set.
/// </summary>
public class GameWeekendConfiguration
{
    private int m_status;
    private string m_startDateStr;
    private string m_endDateStr;

    //GetSet

    [JsonProperty("status")]
    public int  SetStatus { set{ m_status = value; } }
    public eGameWeekendStatus GetStatus { get { return (eGameWeekendStatus) m_status; } }

    public bool IsActive
    {
        get
        {
            return GetStatus == eGameWeekendStatus.ACTIVE;
        }
    }
    public bool IsCompleted
    {
        get
        {
            return GetStatus == eGameWeekendStatus.COMPLETED;
        }
    }
    public bool IsNeverStarted
    {
        get
        {
            return GetStatus == eGameWeekendStatus.NEVER_STARTED;
        }
    }


    /// <summary>
    /// StartDate and EndDate are filled only by the string setters below and are themselves left
    /// out of JSON.
    /// </summary>
    [JsonIgnore]
    public DateTime StartDate { get; private set; }
    [JsonIgnore]
    public DateTime EndDate { get; private set; }
    [JsonProperty("start_date")]
    public string   StartDateStr {
        set {
            m_startDateStr = value;
            // Convert.ToDateTime parses with the current culture; a string it cannot parse leaves
            // StartDate as DateTime.MinValue, and a null string also yields MinValue.
            try {
                StartDate = System.Convert.ToDateTime(m_startDateStr);
            }catch(Exception)
            {
                StartDate = DateTime.MinValue;
            }
        }
    }
    [JsonProperty("end_date")]
    public string   EndDateStr {
        set
        {
            m_endDateStr = value;
            // Same parsing as the start date; an unparsable end date becomes DateTime.MinValue.
            try {
                EndDate = System.Convert.ToDateTime(m_endDateStr);
            }
            catch (Exception)
            {
                EndDate = DateTime.MinValue;
            }                
        }
    }

}

/// <summary>
/// One contribution task of a group: which product is wanted, how many are needed, how many the
/// group has given so far, and its PENDING/ACTIVE/COMPLETED status.
/// </summary>
public class GameWeekendTask
{
    private int groupTaskId;           // Database id of the task.
    private int groupId;               // ID of the group.
    private int productId;             // ID of the product to be contributed.  
    private int totalContributionNeeded;    // Quantity of product needed to be contributed.
    private int rewardPerTask;         // Sapphire rewarded per 10 percent of contribution.
    private int rewardPerProduct;      // Sapphire rewarded per product of contribution.
    private int status;                // Status of the task PENDING/ACTIVE/COMPLETED;
    private int totalContributionDone;

    private FVProductData productData;
    #region GETSET

    [JsonProperty("group_task_id")]
    public int GroupTaskId
    {
        get
        {
            return groupTaskId;
        }

        set
        {
            groupTaskId = value;
        }
    }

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

    [JsonProperty("product_id")]
    public int ProductId
    {
        get
        {
            return productId;
        }

        set
        {
            productId = value;
        }
    }

    /// <summary>
    /// Looked up lazily from the session by casting ProductId to eProductType, then cached; if the
    /// lookup gives null the assert fires and the next read tries again.
    /// </summary>
    public FVProductData ProductData
    {
        get
        {
            if (productData == null)
            {
                productData = FVApplication.instance.m_session.GetProduct((eProductType)ProductId);
                QDebug.Assert(productData != null, string.Empty);
            }

            return productData;
        }   
    }

    [JsonProperty("count")]
    public int TotalContributionNeeded
    {
        get
        {
            return totalContributionNeeded;
        }

        set
        {
            totalContributionNeeded = value;
        }
    }

    [JsonProperty("reward_per_task")]
    public int RewardPerTask
    {
        get
        {
            return rewardPerTask;
        }

        set
        {
            rewardPerTask = value;
        }
    }

    [JsonProperty("reward_per_product")]
    public int RewardPerProduct
    {
        get
        {
            return rewardPerProduct;
        }

        set
        {
            rewardPerProduct = value;
        }
    }

    [JsonProperty("total_contribution")]
    public int TotalContributionDone
    {
        get
        {
            return totalContributionDone;
        }

        set
        {
            totalContributionDone = value;
        }
    }

    [JsonProperty("status")]
    public int SetStatus { set { status = value; } }
    public eTaskStatus GetStatus { get { return (eTaskStatus) status; } }

    public bool IsCompleted
    {
        get {
            return GetStatus == eTaskStatus.COMPLETED;
        }
    }
    public bool IsInProgress
    {
        get
        {
            return GetStatus == eTaskStatus.ACTIVE;
        }
    }
    public bool IsNotStartedYet
    {
        get
        {
            return GetStatus == eTaskStatus.PENDING;
        }
    }
    /// <summary>
    /// True only when done equals needed exactly; if done exceeds needed, ContributionNeeded turns
    /// negative and this stays false.
    /// </summary>
    public bool IsFullyContributed
    {
        get
        {
            return ContributionNeeded == 0;
        }
    }

    /// <summary>
    /// Remaining amount; for example 100 needed and 40 done gives 60.
    /// </summary>
    public int ContributionNeeded
    {
        get
        {
            return TotalContributionNeeded - TotalContributionDone;
        }
    }

    #endregion

    #region USER DEFINED METHODS

    /// <summary>
    /// Overwrites the contributed total with a server-reported value, writing the same field as the
    /// TotalContributionDone setter.
    /// </summary>
    public void SetProgressDirty(int progress)
    {
        this.totalContributionDone = progress;
    }

    #endregion
}
