/*
 * Shows one club member row with name, level, role and avatar, plus a remove button. The row does
 * not remove anyone itself: clicking remove hands this row to the callback given in Init, and the
 * caller uses GroupID and UserId to act on it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClubMember : MonoBehaviour
{
	public Image memberDp;

	public Text memberName;

	public Text memberLevel;

	public GameObject removeButton;

	public Text roleText;

	private int userId;

	private int groupId;

	private int role;

	private System.Action onRemoveClick;

	private System.Action<ClubMember> callbackOnRemoved;

	public int GroupID
	{
		get
		{
			return this.groupId;
		}
	}

	public int UserId
	{
		get
		{
			return this.userId;
		}
	}

	public void Init(int _groupId, MemberList memberData, System.Action<ClubMember> onremoveClicked, bool isThisMe, bool isThisUserOwner, bool AmIOwner)
	{
		this.groupId = _groupId;
		this.userId = memberData.UserId;
		this.role = memberData.Role;
		this.memberName.text = memberData.UserName;
		// The avatar arrives asynchronously through GotDP, so the image keeps its prefab sprite
		// until the download completes.
		FVApplication.instance.m_serviceCallManager.DownloadImageFromURL(memberData.Avatar, new System.Action<Texture2D>(this.GotDP));
		if (isThisMe)
		{
			this.memberName.text += " (You)";
		}
		// Only owner or member is shown; the numeric role stored above plays no part in the label.
		this.roleText.text = (isThisUserOwner ? "Owner" : "Member");
		this.memberLevel.text = memberData.Level.ToString();
		this.callbackOnRemoved = onremoveClicked;
		// Hidden first, then shown only when the local user owns the club and this row is someone
		// else, so no one can remove themselves.
		this.removeButton.SetActive(false);
		if (AmIOwner && !isThisMe)
		{
			this.removeButton.SetActive(true);
		}
	}

	public void RemoveClicked()
	{
		if (this.callbackOnRemoved != null)
		{
			this.callbackOnRemoved(this);
		}
	}

	/// <summary>
	/// Destroys this row only when the response is a GroupRemoveUserService; any other response
	/// leaves it in place.
	/// </summary>
	private void OnRemoveMemberComplete(object Response)
	{
		if (Response is GroupRemoveUserService)
		{
			Debug.Log(this.memberName.text + "REMOVED FROM GROUP >>>>>>>>>>>>");
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void GotDP(Texture2D tex)
	{
		// The sprite covers the whole texture with a centred pivot.
		this.memberDp.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
	}
}
