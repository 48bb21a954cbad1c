/*
 * Fetches one group's detail. GroupDetailService.Init registers the callback, binds a
 * ResponseHandler to GroupDetailResponse, and posts the credentials plus group_id through a
 * WWWPostRequestHandler. GroupDetail and MemberList are plain data classes whose private fields
 * are exposed through properties. Json.NET fills those properties from the JSON keys named in
 * their attributes. GroupDetail describes a group (id, owner, title, member count, minimum level);
 * MemberList describes one member (membership id, user id, name, role, level, avatar URL).
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class GroupDetail
{
	#region Fields

    private int groupId;
    private int ownerId;
    private string title;
    private int memberCount;
    private int minimumlevel;

	#endregion // Fields

	#region Properties

    [JsonProperty ("group_id")] 
    public int GroupId
    {
        get { return groupId; }
        set { groupId = value; }
    }
    
    [JsonProperty ("group_owner_user_id")] 
    public int OwnerId
    {
        get { return ownerId; }
        set { ownerId = value; }
    }
    
    [JsonProperty ("group_title")] 
    public string Title
    {
        get { return title; }
        set { title = value; }
    }
    
    [JsonProperty ("members_count")] 
    public int MemberCount
    {
        get { return memberCount; }
        set { memberCount = value; }
    }
    
    /// <summary>
    /// Bound to minimum_level. The property name keeps its lower-case l, so code must refer to
    /// Minimumlevel.
    /// </summary>
    [JsonProperty ("minimum_level")] 
    public int Minimumlevel
    {
        get { return minimumlevel; }
        set { minimumlevel = value; }
    }
    
	#endregion // Properties
}

public class MemberList
{
	#region Fields

    private int userGroupId;
    private int userId;
    private string userName;
    private int userRole;
    private int m_level;
    private string avatar;

	#endregion // Fields

	#region Properties

    /// <summary>
    /// This id is separate from UserId. The invite-respond and admin-respond calls send a field
    /// under this same key.
    /// </summary>
    [JsonProperty ("user_group_id")] 
    public int UserGroupId
    {
        get { return userGroupId; }
        set { userGroupId = value; }
    }
    
    [JsonProperty ("user_id")] 
    public int UserId
    {
        get { return userId; }
        set { userId = value; }
    }
    
    [JsonProperty ("name")] 
    public string UserName
    {
        get { return userName; }
        set { userName = value; }
    }
    
    /// <summary>
    /// Role is kept as the raw int the server sends.
    /// </summary>
    [JsonProperty ("role")] 
    public int Role
    {
        get { return userRole; }
        set { userRole = value; }
    }
    
    [JsonProperty ("level")] 
    public int Level
    {
        get { return m_level; }
        set { m_level = value; }
    }

    [JsonProperty("avatar_url")]
    public string Avatar
    {
        get { return avatar; }
        set { avatar = value; }
    }

	#endregion // Properties
}

public class GroupDetailService : ServiceCallBase 
{
    private MonoBehaviour m_mono;

    public GroupDetailService( MonoBehaviour mono )
	{
		m_mono = mono;
	}

    public void Init( string userId, string accessToken, int groupId, Action<object> onResponseRecievedCallback)
    {
		Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(GroupDetailResponse), OnRequestCompleted);

		m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=group.getDetail", m_mono, m_responseHandler);
		m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
		m_request.AddField("userId", userId);
		m_request.AddField("accessToken", accessToken);
		// group_id selects the group whose detail is returned.
		m_request.AddField("group_id", groupId);

        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
}
