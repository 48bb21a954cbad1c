/*
 * Shows the current club's name, member count, level rule and member rows. It lets the owner
 * rename the club and remove members, and lets anyone leave. GetClubDetails reads GroupDetails
 * from the manager, rebuilds the member rows and then fills the labels; it returns early with
 * nothing filled when details are null. Removing a member reloads the group through the manager
 * and then calls GetClubDetails again.
 */
using Q;
using Q.Game;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace NSGameWeekend
{
	public class ClubInfoPanel : MonoBehaviour, QIEventRecv
	{
		public InputField clubName;

		public Text memberCount;

		public Text minLevel;

		public Transform memberView;

		public GameObject clubMembers;

		public GameObject adminThings;

		public Button tickBtn;

		private UiWeekendPanel weekendPanel;

		private GroupDetailResponse groupDetails;

		/// <summary>
		/// Minimum levels at or below this show as open: 8 gives "Level 8", 5 gives "Open to all".
		/// </summary>
		private int minimumLvl = 5;

		public void Init(UiWeekendPanel _weekendPanel)
		{
			base.transform.localScale = Vector3.zero;
			this.weekendPanel = _weekendPanel;
		}

		public void GetClubDetails()
		{
			// Edit mode is switched off on every refresh, so the name field starts read-only.
			this.clubName.interactable = false;
			this.tickBtn.gameObject.SetActive(false);
			this.groupDetails = this.weekendPanel.manager.CurrentGroup.GroupDetails;
			if (this.groupDetails != null)
			{
				this.PopulateMembers();
			}
			else
			{
				return;
			}
			this.clubName.text = this.groupDetails.GroupDetail.Title;
			this.memberCount.text = "Participants (" + this.groupDetails.GroupDetail.MemberCount + ")";
			if (this.groupDetails.GroupDetail.Minimumlevel > this.minimumLvl)
			{
				this.minLevel.text = "Level " + this.groupDetails.GroupDetail.Minimumlevel;
			}
			else
			{
				this.minLevel.text = "Open to all";
			}
		}

		private void PopulateMembers()
		{
			// Old rows are cleared first so a rebuild doesn't duplicate members.
			FVUtilities.DeleteAllChildren(this.memberView);
			// The admin controls follow the same string comparison of OwnerId with the login
			// user_id that the rows use.
			bool isOwner = this.groupDetails.GroupDetail.OwnerId.ToString() == FVApplication.instance.m_serviceCallManager.m_loginDetails.user_id;
			if (isOwner)
			{
				this.adminThings.SetActive(true);
			}
			else
			{
				this.adminThings.SetActive(false);
			}
			foreach (MemberList current in this.groupDetails.member_list)
			{
				GameObject memberRow = UnityEngine.Object.Instantiate<GameObject>(this.clubMembers);
				memberRow.transform.SetParent(this.memberView, false);
				// The three flags are: this row is the logged-in user, this row's user owns the
				// club, and the logged-in user owns the club.
				memberRow.GetComponent<ClubMember>().Init(this.groupDetails.GroupDetail.GroupId, current, this.OnRemoveUserClicked, current.UserId.ToString() == FVApplication.instance.m_serviceCallManager.m_loginDetails.user_id, this.groupDetails.GroupDetail.OwnerId == current.UserId, this.groupDetails.GroupDetail.OwnerId.ToString() == FVApplication.instance.m_serviceCallManager.m_loginDetails.user_id);
			}
		}

		private void OnRemoveUserClicked(ClubMember member)
		{
			FVApplication.instance.m_serviceCallManager.GroupsRemoveUserFromGroup(member.GroupID, member.UserId.ToString(), delegate(object obj)
			{
				// The response is expected to be a boxed bool; a failed removal leaves the list as
				// it is.
				if ((bool)obj)
				{
					this.weekendPanel.manager.LoadCurrentGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(this.GetClubDetails);
				}
			});
		}

		public void OnBackClick()
		{
			this.weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Dashboard, true, false, null);
		}

		public void OnEditClubNameClick()
		{
			this.clubName.interactable = true;
			this.clubName.Select();
			this.tickBtn.gameObject.SetActive(true);
		}

		public void UpdateClubNameClick()
		{
			// A request is sent only for a non-empty, changed name; otherwise the field simply
			// stays editable.
			if (this.clubName.text != this.groupDetails.GroupDetail.Title && !string.IsNullOrEmpty(this.clubName.text))
			{
				FVApplication.instance.m_serviceCallManager.GroupsChangeGroupDetails(this.groupDetails.GroupDetail.GroupId, this.clubName.text, this.OnGroupNameUpdate);
			}
		}

		private void OnGroupNameUpdate(object Response)
		{
			if ((bool)Response)
			{
				Debug.Log("Group name changed>>>>>>>>>>>");
				this.clubName.interactable = false;
				this.tickBtn.gameObject.SetActive(false);
				// The manager's title is updated only on success, so the dashboard shows the new
				// name on its next rebuild.
				this.weekendPanel.manager.CurrentGroup.GroupTitle = this.clubName.text;
			}
		}

		public void OnInviteFriendsClick()
		{
			this.weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Friend_Invite, true, false, null);
		}

		public void OnLeaveClubClick()
		{
			this.weekendPanel.EnableLoadingGear(true);
			// Leaving is requested through an event rather than a direct service call; OnEvent
			// below completes the flow.
			FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_TRY_TO_LEAVE_CLAN, null));
		}

		public void OnEvent(QIEvent evnt)
		{
			QDebug.Assert(evnt != null, string.Empty);
			if (evnt.GetTypeInInt() == FVEventTypes.GAME_WEEKEND)
			{
				int subType = evnt.subType;
				// GW_ON_CLAN_LEFT follows the leave request; it hides the loading gear and returns
				// to the club list.
				if (subType == FVEventSubTypes.GW_ON_CLAN_LEFT)
				{
					this.weekendPanel.EnableLoadingGear(false);
					this.weekendPanel.SetPanelActive(UiWeekendPanel.Panels.My_Clubs, true, false, null);
				}
			}
		}
	}
}
