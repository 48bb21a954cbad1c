/*
 * Drives the dashboard for the current club's weekend event. ShowUI hides every state group and
 * then shows one: a reward-claim view fetched from the server, a completed or never-started view
 * split by owner and member, or the active task with its progress. Update polls the manager each
 * frame. It rebuilds the whole view when the current task id changes and only the progress labels
 * when the contribution count changes, and it counts down to the weekend end. The player picks a
 * contribution amount with plus and minus and ships it by raising a GAME_WEEKEND event. OnEvent
 * finishes that flow when completion, reward-claimed or data-refresh events arrive. Init must run
 * first, because manager is read through weekendPanel.
 */
using Model;
using Q;
using Q.Game;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NSGameWeekend
{
	public class ClubDashboardPanel : MonoBehaviour, QIEventRecv
	{
		public GameObject activeGrp;

		public GameObject taskNeverStartedGrp_Admin;

		public GameObject completedGrp_Admin;

		public GameObject claimRewardGrp;

		public GameObject completedGrp_NonAdmin;

		public GameObject taskNeverStartedGrp_NonAdmin;

		public GameObject debugStopweekendButton;

		public GameObject debugQuickCompleteWeekendTaskButton;

		public Text taskTitle;

		public Text taskTime;

		public Text receivedTxt;

		public Text receivedCountTxt;

		public CustomSlider itemSlider;

		public Image itemIcon;

		public Text itemCount;

		public Text clubName;

		public Text memberCount;

		public InputField msgField;

		public Text nextTaskTime;

		public Image rewardItemIcon;

		public Text taskTxt;

		public Text contributionCountTxt;

		public Text rewardTxt;

		/// <summary>
		/// Width per title character used when sizing the club name rect.
		/// </summary>
		private int charScale = 20;

		/// <summary>
		/// Amount the player has chosen to ship. OnPlusClick caps it by inventory and by
		/// ContributionNeeded, and it returns to zero on ResetCounts and after a contribution
		/// completes.
		/// </summary>
		private int itemGiveAwayCount;

		private Action onTrackStatusClick;

		private Action onShipClick;

		private Action onSendClick;

		public Button shipButton;

		public GameObject tasksGO;

		public List<ClubDashboardPanel.Task> taskTags;

		private UiWeekendPanel weekendPanel;

		private FVProductData productData;

		private RectTransform ClubNameRect;

		/// <summary>
		/// Snapshot written by UpdateProgressCounts; Update compares it with the live task to
		/// decide whether to redraw.
		/// </summary>
		private int previousTaskID;

		/// <summary>
		/// Last contribution total shown, compared in Update to refresh only the progress labels.
		/// </summary>
		private int previousCountForItemsDonated;

		private int seconds;

		/// <summary>
		/// Goes through weekendPanel, so it is only usable after Init.
		/// </summary>
		private FVGameWeekendManager manager
		{
			get
			{
				return this.weekendPanel.manager;
			}
		}

		public void Init(UiWeekendPanel _weekendPanel)
		{
			this.ClubNameRect = this.clubName.GetComponent<RectTransform>();
			// Starts at zero scale so the panel is invisible until it is shown.
			base.transform.localScale = Vector3.zero;
			this.weekendPanel = _weekendPanel;
			if (this.debugStopweekendButton != null)
			{
				this.debugStopweekendButton.SetActive(false);
			}
			if (this.debugQuickCompleteWeekendTaskButton != null)
			{
				this.debugQuickCompleteWeekendTaskButton.SetActive(false);
			}
		}

		private void ShowUI()
		{
			int length = this.manager.CurrentGroup.GroupTitle.Length;
			this.ClubNameRect.rect.Set(this.ClubNameRect.rect.x, this.ClubNameRect.rect.y, (float)(length * this.charScale), this.ClubNameRect.rect.height);
			this.clubName.text = this.manager.CurrentGroup.GroupTitle;
			this.memberCount.text = this.manager.CurrentGroup.MembersCount.ToString();
			// Every group and the ten task tags are cleared first, so only the branch below
			// decides what is visible.
			this.completedGrp_Admin.SetActive(false);
			this.claimRewardGrp.SetActive(false);
			this.completedGrp_NonAdmin.SetActive(false);
			this.activeGrp.SetActive(false);
			this.taskNeverStartedGrp_Admin.SetActive(false);
			this.taskNeverStartedGrp_NonAdmin.SetActive(false);
			this.tasksGO.SetActive(false);
			// Assumes taskTags has at least ten entries; a shorter list throws here.
			for (int i = 0; i < 10; i++)
			{
				this.taskTags[i].taskCompletionToggle.isOn = false;
				this.taskTags[i].rewardGO.SetActive(false);
			}
			this.ResetCounts();
			// An unclaimed reward takes precedence over every weekend state.
			if (this.manager.CurrentGroup.GroupDetails != null && this.manager.CurrentGroup.GroupDetails.DoIHaveUnClaimedRewards())
			{
				int groupTaskId = this.weekendPanel.manager.CurrentGroup.GroupDetails.UnClaimedRewardID;
				// The claim view appears only after the server returns the task info; a null
				// response asserts and leaves every group hidden.
				FVApplication.instance.m_serviceCallManager.GameWeekendGetTaskInfo(groupTaskId, delegate(object Response)
				{
					if (Response == null)
					{
						QDebug.Assert(false, string.Empty);
					}
					else
					{
						GameWeekendTask t = Response as GameWeekendTask;
						this.productData = t.ProductData;
						this.rewardItemIcon.sprite = this.productData.Icon;
						this.contributionCountTxt.text = t.TotalContributionNeeded.ToString();
						this.rewardTxt.text = t.RewardPerTask.ToString();
						// The task label is the 1-based position of the matching GroupTaskId in
						// WeekendInfo.Tasks, so a match at index 2 gives "Task 3". With no match,
						// taskTxt keeps its previous text.
						for (int j = 0; j < this.weekendPanel.manager.CurrentGroup.WeekendInfo.Tasks.Length; j++)
						{
							if (t.GroupTaskId == this.weekendPanel.manager.CurrentGroup.WeekendInfo.Tasks[j].GroupTaskId)
							{
								this.taskTxt.text = "Task " + (j + 1);
								break;
							}
						}
						this.claimRewardGrp.SetActive(true);
					}
				});
			}
			else
			{
				if (!this.manager.CurrentGroup.IsWeekendActive)
				{
					if (this.manager.CurrentGroup.IsWeekendCompleted)
					{
						// Ownership compares OwnerId as a string with the logged-in user_id; null
						// GroupDetails counts as not the owner.
						bool isOwner = this.manager.CurrentGroup.GroupDetails != null && this.manager.CurrentGroup.GroupDetails.GroupDetail.OwnerId.ToString() == FVApplication.instance.m_serviceCallManager.m_loginDetails.user_id;
						if (isOwner)
						{
							this.completedGrp_Admin.SetActive(true);
						}
						else
						{
							this.completedGrp_NonAdmin.SetActive(true);
						}
					}
					else
					{
						bool isOwner = this.manager.CurrentGroup.GroupDetails != null && this.manager.CurrentGroup.GroupDetails.GroupDetail.OwnerId.ToString() == FVApplication.instance.m_serviceCallManager.m_loginDetails.user_id;
						if (isOwner)
						{
							this.taskNeverStartedGrp_Admin.SetActive(true);
						}
						else
						{
							this.taskNeverStartedGrp_NonAdmin.SetActive(true);
						}
					}
				}
				else
				{
					if (this.manager.CurrentGroup.IsWeekendActive)
					{
						// An active weekend with no current task shows none of the state groups.
						if (this.manager.CurrentGroup.CurrentTask != null)
						{
							this.activeGrp.SetActive(true);
							this.productData = this.manager.CurrentGroup.CurrentTask.ProductData;
							Debug.LogWarning("Weekend current task:" + (int)this.productData.type);
							this.itemIcon.sprite = this.productData.Icon;
							// Shows 0 here, because ResetCounts ran above.
							this.itemCount.text = this.itemGiveAwayCount.ToString();
							this.UpdateProgressCounts();
						}
					}
					else
					{
						QDebug.Assert(false, string.Empty);
					}
				}
			}
			// Tags are indexed by task position, so more tasks than taskTags entries would throw.
			// A reward badge appears only for a positive RewardPerTask.
			if (this.manager.CurrentGroup.IsWeekendActive && this.manager.CurrentGroup.WeekendInfo != null && this.manager.CurrentGroup.WeekendInfo.Tasks != null)
			{
				this.tasksGO.SetActive(true);
				for (int i = 0; i < this.manager.CurrentGroup.WeekendInfo.Tasks.Length; i++)
				{
					this.taskTags[i].taskCompletionToggle.isOn = this.manager.CurrentGroup.WeekendInfo.Tasks[i].IsCompleted;
					this.taskTags[i].rewardGO.SetActive(this.manager.CurrentGroup.WeekendInfo.Tasks[i].RewardPerTask > 0);
					this.taskTags[i].rewardAmountTxt.text = this.manager.CurrentGroup.WeekendInfo.Tasks[i].RewardPerTask.ToString();
				}
			}
			// Re-enabled on every rebuild, which also releases a button disabled by ShipClick.
			this.shipButton.interactable = true;
			Debug.LogWarning("Interactive made true");
		}

		public void Refresh()
		{
			this.ShowUI();
		}

		private void Update()
		{
			bool noCurrentGroup = FVApplication.instance.m_session.GameWeekendManager == null || FVApplication.instance.m_session.GameWeekendManager.CurrentGroup == null;
			if (!noCurrentGroup)
			{
				// Tracking is skipped while a reward is unclaimed, so Update does not replace the
				// claim view with the task view.
				bool hasTaskToTrack = this.manager.CurrentGroup != null && (this.weekendPanel.manager.CurrentGroup.GroupDetails == null || !this.weekendPanel.manager.CurrentGroup.GroupDetails.DoIHaveUnClaimedRewards()) && this.manager.CurrentGroup.CurrentTask != null;
				if (hasTaskToTrack)
				{
					// A new task id needs a full rebuild. The same task with a changed total only
					// needs the labels and bar.
					if (this.manager.CurrentGroup.CurrentTask.GroupTaskId != this.previousTaskID)
					{
						this.ShowUI();
					}
					else
					{
						if (this.manager.CurrentGroup.CurrentTask.TotalContributionDone != this.previousCountForItemsDonated)
						{
							this.UpdateProgressCounts();
						}
					}
				}
				if (this.manager.IsWeekendActive)
				{
					// Remaining time is the event end date minus server UTC. Anything at or below
					// 60 seconds, including negative values after the end, shows "few seconds".
					this.seconds = (int)(this.manager.CurrentGroup.WeekendInfo.Data.EndDate - QServerTime.GetUTC).TotalSeconds;
					if (this.seconds > 60)
					{
						this.taskTime.text = FVUtilities.GetFullDigitalTimeString(this.seconds);
					}
					else
					{
						this.taskTime.text = "few seconds";
					}
				}
			}
		}

		public void OnWeekendOver()
		{
		}

		public void ClaimReward()
		{
			// The loading gear stays up until GW_ON_PREVIOUS_REWARD_CLAIMED reaches OnEvent.
			this.weekendPanel.EnableLoadingGear(true);
			FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_TRY_TO_CLAIM_REWARD_FOR_PREVIOUS_TASK, null));
		}

		public void ResetCounts()
		{
			this.itemGiveAwayCount = 0;
			this.itemCount.text = this.itemGiveAwayCount.ToString();
		}

		public void OnPlusClick()
		{
			// Both limits must hold: with 5 in inventory and 3 needed, the count stops at 3; with
			// 2 in inventory and 3 needed, it stops at 2.
			bool canAddOne = FVApplication.instance.m_session.m_myPlayerDataAdapter.GetInventoryItemQuantity(this.productData.type) > this.itemGiveAwayCount && this.itemGiveAwayCount < this.weekendPanel.manager.CurrentGroup.CurrentTask.ContributionNeeded;
			if (canAddOne)
			{
				this.itemGiveAwayCount++;
				this.itemCount.text = this.itemGiveAwayCount.ToString();
			}
		}

		public void OnMinusClick()
		{
			if (this.itemGiveAwayCount > 0)
			{
				this.itemGiveAwayCount--;
				this.itemCount.text = this.itemGiveAwayCount.ToString();
			}
		}

		public void SendRequestToAdminToStartWeekend()
		{
			this.weekendPanel.chatPanel.SendChatMessage("Lets start Carnival club event. I am interested!");
			FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Message added to chat!", 5f, true);
		}

		public void TrackStatusClick()
		{
			this.weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Club_Task, true, false, null);
		}

		public void ShipClick()
		{
			// Inventory is checked again at ship time, since it can change after the amount was
			// chosen. A zero amount does nothing.
			if (FVApplication.instance.m_session.m_myPlayerDataAdapter.GetInventoryItemQuantity(this.productData.type) < this.itemGiveAwayCount)
			{
				FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("You do not have enough products to Ship !", 5f, false);
			}
			else
			{
				if (this.itemGiveAwayCount > 0)
				{
					// Disabled until GW_ON_CONTRIBUTION_COMPLETE or the next ShowUI turns it back
					// on, so a second ship can't be sent while one is pending.
					this.shipButton.interactable = false;
					Debug.LogWarning("Interactive made false");
					// The event payload is the chosen amount.
					FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_TRY_TO_CONTRIBUTE, this.itemGiveAwayCount));
				}
			}
		}

		public void OnBackButtonClicked()
		{
			this.weekendPanel.SetPanelActive(UiWeekendPanel.Panels.My_Clubs, true, false, null);
		}

		public void StartNewWeekendButtonPress()
		{
			// Once the server starts the weekend, group and weekend details are reloaded through
			// the manager.
			FVApplication.instance.m_serviceCallManager.GameWeekendStart(this.manager.CurrentGroup.GroupId, delegate(object obj)
			{
				this.manager.LoadCurrentGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(null);
			});
		}

		public void OnStopWeekendDebugButtonPress()
		{
			QDebug.Assert(false, "This is not a debug build. we shouldnt be here");
		}

		public void OnQuickCompleteTaskDebugButtonPress()
		{
			QDebug.Assert(false, "This is not a debug build. we shouldnt be here");
		}

		public void OnInfoClick()
		{
			this.weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Club_Info, true, false, null);
		}

		/// <summary>
		/// GW_ON_CLAN_LEFT is skipped here, and subtypes the switch does not list are ignored.
		/// </summary>
		public void OnEvent(QIEvent evnt)
		{
			QDebug.Assert(evnt != null, string.Empty);
			if (evnt.GetTypeInInt() == FVEventTypes.GAME_WEEKEND)
			{
				int subType = evnt.subType;
				if (subType != FVEventSubTypes.GW_ON_CLAN_LEFT)
				{
					switch (subType)
					{
					case FVEventSubTypes.GW_ON_PREVIOUS_REWARD_CLAIMED:
						this.Refresh();
						this.weekendPanel.EnableLoadingGear(false);
						break;
					case FVEventSubTypes.GW_ON_CONTRIBUTION_COMPLETE:
						this.weekendPanel.EnableLoadingGear(false);
						this.UpdateProgressCounts();
						this.shipButton.interactable = true;
						// The message uses the amount before it is reset: 1 gives "Product
						// Shipped", 4 gives "4 Products Shipped".
						if (this.itemGiveAwayCount > 0)
						{
							if (this.itemGiveAwayCount == 1)
							{
								FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Product Shipped", 5f, false);
							}
							else
							{
								FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText(this.itemGiveAwayCount + " Products Shipped", 5f, false);
							}
						}
						this.itemGiveAwayCount = 0;
						this.itemCount.text = this.itemGiveAwayCount.ToString();
						break;
					case FVEventSubTypes.GW_ON_WEEKEND_DATA_REFRESHED:
						this.Refresh();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Builds the title, the received label and the fill bar from the current task, then stores
		/// the snapshot Update compares against.
		/// </summary>
		private void UpdateProgressCounts()
		{
			this.taskTitle.text = "Collect " + this.manager.CurrentGroup.CurrentTask.TotalContributionNeeded + " " + this.productData.Name;
			this.receivedTxt.text = this.productData.Name + " Received:";
			this.receivedCountTxt.text = this.manager.CurrentGroup.CurrentTask.TotalContributionDone + "/" + this.manager.CurrentGroup.CurrentTask.TotalContributionNeeded;
			// Float division gives the fill fraction: 15 done of 60 needed is 0.25. A needed count
			// of zero gives infinity or NaN rather than an exception.
			this.itemSlider.fillBar.fillAmount = (float)this.manager.CurrentGroup.CurrentTask.TotalContributionDone / (float)this.manager.CurrentGroup.CurrentTask.TotalContributionNeeded;
			this.previousTaskID = this.manager.CurrentGroup.CurrentTask.GroupTaskId;
			this.previousCountForItemsDonated = this.manager.CurrentGroup.CurrentTask.TotalContributionDone;
		}

		/// <summary>
		/// Inspector-set references for one task tag; ShowUI fills them by task position.
		/// </summary>
		[Serializable]
		public class Task
		{
			public Toggle taskCompletionToggle;

			public GameObject rewardGO;

			public Text rewardAmountTxt;
		}
	}
}
