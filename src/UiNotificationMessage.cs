/*
 * Shows one notification as a message row and routes its Yes, No and take-me-there buttons to
 * server calls or navigation, reporting back through a callback. Init picks the text and the
 * visible buttons from the notification type, then unlocks the buttons, and each handler switches
 * on that same type to act. Yes and No lock the buttons once their switch has run. Accepting a
 * club invite runs an asynchronous chain instead: a cooldown check, then a cost check, then the
 * join request, and it reports back only when the join succeeds.
 */
#pragma warning disable 108
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiNotificationMessage : MonoBehaviour
{
    public Image Dp;
    public Text messageTxt;
    public GameObject newTag;
    public Button yesBtn;
    public Button noBtn;
    public Button TakeMeThereBtn;
    public Text yesBtnTxt;
    public Text noBtnTxt;
    public Text takeMeThereBtnTxt;

    NotificationGetService.NotificationDetail m_notification;
    /// <summary>
    /// Called with this item, a flag that is true only from the take-me-there button, and a second
    /// flag that every call in this class sets to true.
    /// </summary>
    Action<UiNotificationMessage, bool, bool> OnButtonClickCallback;
    int minChar = 39;
    public NotificationGetService.NotificationDetail Notification
    {
        get
        {
            return m_notification;
        }
    }

    /// <summary>
    /// The callback is stored before anything else, and Init can be called again on the same row:
    /// the final LockButtons(false) undoes a lock left by an earlier Yes or No press.
    /// </summary>
    public void Init(NotificationGetService.NotificationDetail notification,bool isNew, Action<UiNotificationMessage, bool, bool> onButtonClickCallback)
    {
        OnButtonClickCallback = onButtonClickCallback;

        // All buttons start hidden. Types that enable none show text only: group remove, a market
        // sale whose product data is missing, and any unhandled type.
        EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: false);
        m_notification = notification;

        switch (m_notification.Type)
        {
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_LEFT:
                
                messageTxt.text = notification.data.userName + " has left the club";
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);

                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_REMOVE:
                
                messageTxt.text = "User "+notification.data.userName+"  have been removed from the club "+notification.data.groupName;
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_TASK_COMPLETE:

                // Each link from the session down to the current group's task list is
                // null-checked. If any link is missing, the message drops the shipped-product
                // part.
                if (FVApplication.instance.m_session != null && FVApplication.instance.m_session.GameWeekendManager != null && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup != null && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.WeekendInfo != null && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.WeekendInfo.Tasks!=null)
                {
                    // Product id 1 is used when no task matches the notification's taskId. When
                    // several tasks match, the loop keeps the last one. For example, tasks with
                    // ids 5 and 7 and taskId 7 give task 7's ProductId.
                    int productIdFromTable = 1;
                    for (int i = 0; i < FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.WeekendInfo.Tasks.Length; i++)
                    {
                        Debug.Log("id :" + FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.WeekendInfo.Tasks[i].GroupTaskId);
                        if (FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.WeekendInfo.Tasks[i].GroupTaskId == m_notification.data.taskId )
                        {
                            productIdFromTable = FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.WeekendInfo.Tasks[i].ProductId;
                        }
                    }

                    // The product id is cast to Model.eProductType, and the enum name has its
                    // underscores replaced by spaces for display.
                    messageTxt.text = ("Task " + notification.data.taskCompleted + " has been completed. " + notification.data.count + " " + ((Model.eProductType)productIdFromTable).ToString().Replace('_', ' ') + " are shipped.");
                }
                else
                {
                    messageTxt.text = ("Task " + notification.data.taskCompleted + " has been completed. ");

                }

                // taskCompleted below 10 points the player to the next task (3 adds " Check out
                // task 4."). Exactly 10 adds the all-tasks-done line. Anything above 10 appends
                // ERROR and asserts as bad server data.
                if (notification.data.taskCompleted<10)
                {
                   messageTxt.text += (" Check out task " + (notification.data.taskCompleted + 1) + ".");
                }
                else if (notification.data.taskCompleted == 10)
                {
                    messageTxt.text += " You have completed all the tasks. Hurray!";
                }
                else
                {
                    messageTxt.text += "ERROR";
                    QDebug.Assert(false, "Error in server data ");
                }
                
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);

                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_WEEKEND_END:
                messageTxt.text="Carvival event has ended... hope you enjoyed!";
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_WEEKEND_START:
                messageTxt.text="Carvival event has initiated. Help your club!";
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);
                break;
            // The same Yes and No buttons serve two types, so their labels are set on every Init:
            // Join / Not now here, and Accept / Reject for join requests.
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_INVITE:
                messageTxt.text=m_notification.data.userName+" has invited you to join their club "+m_notification.data.groupName +".";
                EnableButtons(enableYes: true, enableNo: true, enableTakeMeThere: false);
                yesBtnTxt.text = "Join";
                noBtnTxt.text = "Not now";
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_ACCEPT:
                messageTxt.text = "You have been accepted into a Carnival Club: \"" + m_notification.data.groupName + "\". Go check it out";
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);

                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_REJECT:
                messageTxt.text="You have been rejected from Carnival Club: \"" + m_notification.data.groupName+ "\"";
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_REQUEST:
                messageTxt.text = notification.data.userName + " would like to join your Carnival Club: \"" + notification.data.groupName + "\"";
                EnableButtons(enableYes: true, enableNo: true, enableTakeMeThere: false);
                yesBtnTxt.text = "Accept";
                noBtnTxt.text = "Reject";
                break;

            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_MARKET_ITEM_SOLD:
                // When the product lookup returns null, messageTxt is left unchanged and every
                // button stays hidden. The row keeps whatever text it already had.
                Model.FVProductData data = FVApplication.instance.m_session.GetProduct(notification.data.GetProductType());
                if (data == null)// missing product data entry in DB, and user still has indicator for it... 
                    break;

                messageTxt.text = notification.data.userName + " has purchased " + data.Name + " from your market. Check it out!";
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_GROUP_JOIN_REQUEST_EXPIRED:
                messageTxt.text = "Your notification sent to Carnival Club: \"" + m_notification.data.groupName + "\" expired";
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);
                break;
			case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_ACCEPT:
				messageTxt.text = notification.data.userName + " has accepted your invitation to join the club : " +m_notification.data.groupName;
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);
				break;
			case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_REJECT:
                messageTxt.text = notification.data.userName +" has rejected your invitation to join the club : "+ m_notification.data.groupName;
                EnableButtons(enableYes: false, enableNo: false, enableTakeMeThere: true);
				break;
			// Any unlisted type asserts and falls through with all buttons hidden.
			default:
				QDebug.Assert(false, string.Empty);
                break;
		}
        newTag.SetActive(isNew);

        LockButtons(false);
    }

    /// <summary>
    /// Hides or shows each button by toggling its GameObject. LockButtons, by contrast, keeps the
    /// buttons visible but non-interactable.
    /// </summary>
    void EnableButtons(bool enableYes, bool enableNo, bool enableTakeMeThere)
    {
        yesBtn.gameObject.SetActive(enableYes);
        noBtn.gameObject.SetActive(enableNo);
        TakeMeThereBtn.gameObject.SetActive(enableTakeMeThere);
    }

    void LockButtons(bool islocked)
    {
        yesBtn.interactable = !islocked;
        noBtn.interactable = !islocked;
        TakeMeThereBtn.interactable = !islocked;
    }

    /// <summary>
    /// isBlocked marks the club-invite path. That path reports back from inside its own
    /// asynchronous chain, not through the generic refresh at the end of this method.
    /// </summary>
    public void OnYesButtonPressed()
    {
        bool isBlocked = false;
        switch (m_notification.Type)
        {
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_LEFT:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_REMOVE:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_TASK_COMPLETE:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_WEEKEND_END:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_WEEKEND_START:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_INVITE:
                isBlocked = true;
                // The join cost is looked up for the current number of groups plus one. With 2
                // entries in AllGroups, the cost for 3 is requested. A result of -1 shows an error
                // popup and returns before any request is sent and before the buttons are locked.
                int cost = FVApplication.instance.m_references.m_serverData.serverConstantsData.GetCostForJoiningClub(FVApplication.instance.m_session.GameWeekendManager.AllGroups.Length+1);
                if (cost == -1)// internal error
                {
                    FVApplication.instance.m_session.ShowNormalOKPopup("Something went wrong", null);
                    return;
                }

                // Sends the acceptance for this invite. Only a SUCCESS status refreshes user data,
                // reloads all groups and invokes the callback. Every failure status only shows a
                // five-second heads-up text and never reports back.
                Action joinClubDel = new Action(() =>
                {
                    FVApplication.instance.m_serviceCallManager.GroupsUserResponseForJoinRequestFromClan(m_notification.data.userGroupID, true, (obj) =>
                    {
                        // A null response, or one of another type, counts as an internal error and
                        // ends the chain.
                        if (obj == null || !(obj is GroupInviteRespondService.ResponseExt))
                        {
                            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Internal error-1",5);
                            return;
                        }
                        GroupInviteRespondService.ResponseExt response = obj as GroupInviteRespondService.ResponseExt;
                        if (response.Status == GroupInviteRespondService.ResponseExt.eStatus.SUCCESS)
                        {
                            // The label shows progress while user data refreshes, then changes to
                            // Accepted inside the refresh callback.
                            yesBtnTxt.text = "Accepting ..";
                            FVApplication.instance.m_session.m_myPlayerDataAdapter.RefreshUserData(() =>
                            {
                                yesBtnTxt.text = "Accepted";
                                
                                FVApplication.instance.m_session.GameWeekendManager.LoadAllTheGroups();
                                if (OnButtonClickCallback != null)
                                    OnButtonClickCallback(this, false, true);
                            });
                            
                        }
                        else if (response.Status == GroupInviteRespondService.ResponseExt.eStatus.FAILED_COOLDOWN)
                        {
                            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("You have just exited from previous Club. Please try after sometime!",5);
                        }
                        else if (response.Status == GroupInviteRespondService.ResponseExt.eStatus.FAILED_GROUP_DOES_NOT_EXIST)
                        {
                            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("This Club was removed!",5);
                        }
                        else if (response.Status == GroupInviteRespondService.ResponseExt.eStatus.FAILED_LEVEL_NOT_SUFFICIENT)
                        {
                            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("You do not have sufficient level to join this Club",5);
                        }
                        else
                        {
                            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Internal error-2",5);
                        }
                    });
                });

                // since in backend all the checks are not being done, client side needed to check for cost... so that we should not waste an Ajax call :-)
                Action CheckCostsAndInitiateJoinDel = new Action(() =>
                {
                    // A positive cost needs enough sapphires plus a Yes in a confirmation popup.
                    // With too few sapphires, an info popup appears whose OK unlocks the buttons;
                    // pressing No also unlocks them. A cost of zero or below (other than the -1
                    // already handled) joins directly.
                    if (cost > 0)
                    {
                        if (!FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(Model.eCurrency.SAPPHIRES, cost))
                        {
                            FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "This will cost you " + cost + " Sapphires. You can get more Sapphires from store.", (object ob) => { LockButtons(false); });
                        }
                        else
                        {
                            FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "This will cost you " + cost + " Sapphires. Do you want to continue", (object o) => { joinClubDel.Invoke();}, (object o) => { LockButtons(false); });
                        }
                    }
                    else
                    {
                        joinClubDel.Invoke();
                    }
                });

                // first thing: get cool down timer details
                FVApplication.instance.m_serviceCallManager.GroupsGiveCoolDownTimers((obj) =>
                {
                    // If any waiting timer is still running, the cooldown popup is shown and a
                    // GroupsInitClubJoin service-call event is raised in place of joining.
                    // Otherwise the cost check runs.
                    if ((obj as GetCoolDownTimeService.RemainingTimeResponse).IsAnyWaitingTimerActive())
                    {
                        FVApplication.instance.m_session.GameWeekendManager.ShowCoolDownTimerPopUp(obj as GetCoolDownTimeService.RemainingTimeResponse);
                        FVApplication.instance.EventManager.raiseSync(new Q.Game.QIEvent((int)Q.EventTypes.GameServiceCall, (int)Q.ValueTypes.GroupsInitClubJoin));
                    }
                    else
                    {
                        CheckCostsAndInitiateJoinDel();
                    }
                });
                
                    break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_ACCEPT:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_REJECT:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_REQUEST:
                // The acceptance is sent with no callback, so the label changes at once without
                // waiting for the server. Reporting back comes from the generic refresh below.
                FVApplication.instance.m_serviceCallManager.GroupsResponseForJoinRequestFromUser(m_notification.data.userGroupID, true, null);
                yesBtnTxt.text = "Accepted";
                break;

            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_MARKET_ITEM_SOLD:
                QDebug.Assert(false, string.Empty);
                break;
        }
        
        // Every Yes path except the club invite refreshes user data and then reports (false,
        // true). The buttons are locked immediately, before that refresh returns, so further
        // presses do nothing.
        if(!isBlocked)
            FVApplication.instance.m_session.m_myPlayerDataAdapter.RefreshUserData(() =>
            {
                if (OnButtonClickCallback != null)
                    OnButtonClickCallback(this, false, true);
            });
        LockButtons(true);
    }

    /// <summary>
    /// Declines send the server call with no callback. The item reports (false, true) and locks at
    /// once, with no user-data refresh.
    /// </summary>
    public void OnNoButtonPressed()
    {
        switch (m_notification.Type)
        {
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_LEFT:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_REMOVE:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_TASK_COMPLETE:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_WEEKEND_END:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_WEEKEND_START:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_INVITE:
                FVApplication.instance.m_serviceCallManager.GroupsUserResponseForJoinRequestFromClan(m_notification.data.userGroupID, false, null);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_ACCEPT:
                QDebug.Assert(false,string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_REJECT:
                QDebug.Assert(false, string.Empty);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_REQUEST:
                FVApplication.instance.m_serviceCallManager.GroupsResponseForJoinRequestFromUser(m_notification.data.userGroupID, false, null);
                noBtnTxt.text = "Rejected";
                break;

            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_MARKET_ITEM_SOLD:
                QDebug.Assert(false, string.Empty);
                break;
        }

        if (OnButtonClickCallback != null)
            OnButtonClickCallback(this, false, true);
        LockButtons(true);
    }

    /// <summary>
    /// Navigates by notification type, mostly to the club weekend screen. Task-complete,
    /// weekend-end and join-accept pass the group id only when it is positive, and -1 otherwise.
    /// Weekend-start passes the id as is. A market sale opens the market. This is the only handler
    /// that reports true as the callback's first flag, and it does not lock the buttons.
    /// </summary>
    public void OnTakeMeThereButtonPress()
    {
        switch (m_notification.Type)
        {
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_LEFT:
                FVApplication.instance.m_session.Uimanager.OnClickGameWeekend();//this automatically directs into group because no group data available locally
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_REMOVE:
                FVApplication.instance.m_session.Uimanager.OnClickGameWeekend();//this automatically directs into group because no group data available locally
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_TASK_COMPLETE:
                FVApplication.instance.m_session.Uimanager.OnClickGameWeekend(m_notification.data.groupID>0?  m_notification.data.groupID: -1);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_WEEKEND_END:
                FVApplication.instance.m_session.Uimanager.OnClickGameWeekend(m_notification.data.groupID > 0 ? m_notification.data.groupID : -1);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_WEEKEND_START:
                FVApplication.instance.m_session.Uimanager.OnClickGameWeekend(m_notification.data.groupID);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_INVITE:
                QDebug.Assert(false, string.Empty);
                
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_ACCEPT:
                FVApplication.instance.m_session.Uimanager.OnClickGameWeekend(m_notification.data.groupID>0? m_notification.data.groupID:-1);
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_REJECT:
                FVApplication.instance.m_session.Uimanager.OnClickGameWeekend();
                break;
            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_JOIN_REQUEST:

                         QDebug.Assert(false, string.Empty);

                break;

            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_MARKET_ITEM_SOLD:
                FVApplication.instance.m_session.Uimanager.OnLoadMarketButtonClicked();
                break;

            case NotificationGetService.NotificationDetail.eType.NOTIFICATION_GROUP_JOIN_REQUEST_EXPIRED:
				// These three labels share one body through stacked empty cases, all opening the
				// weekend screen with no group id.
				case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_ACCEPT:
				case NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_ADMIN_INVITE_REQUEST_REJECT:
				FVApplication.instance.m_session.Uimanager.OnClickGameWeekend();
                break;
        }

        if (OnButtonClickCallback != null)
            OnButtonClickCallback(this, true, true);
    }

    /// <summary>
    /// Closing only plays the tap sound and reports (false, true). No server call is made and the
    /// buttons are not locked.
    /// </summary>
    public void OnClose()
    {
		FVApplication.instance.m_audioManager.Play (AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (OnButtonClickCallback != null)
            OnButtonClickCallback(this, false, true);
    }
}
