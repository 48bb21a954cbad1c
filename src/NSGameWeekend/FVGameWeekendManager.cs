/*
 * Drives the client side of the club weekend event: it loads the user's clubs, keeps one of them
 * as the current group, fetches that group's details and weekend data, polls task progress from
 * Update and turns GAME_WEEKEND UI events into service calls. Init must run first; it wires the
 * panel, requests the club list and subscribes OnEvent, and Update does nothing until then. Server
 * calls report back through callbacks, which update currentGroup and allGroups and then raise
 * follow-up GAME_WEEKEND events for the UI. While a load request is pending, m_isLoading makes
 * Update skip its polling.
 */
using System;
using Q.Game;
using UnityEngine;
using Model;

namespace NSGameWeekend
{
    public class FVGameWeekendManager : QIEventRecv
    {
        //Varialbes
        private bool m_isInited = false;
        /// <summary>
        /// Set when a group-list, details or weekend request starts and cleared in its callback; it
        /// is one flag, so with overlapping requests it is cleared when the first of them returns.
        /// </summary>
        private bool m_isLoading = false;
        public bool IsInitted => m_isInited;

        private GameWeekendGroup currentGroup;
        private GameWeekendGroup[] allGroups;
        /// <summary>
        /// Seconds accumulated since the last progress poll was sent.
        /// </summary>
        private float timeSinceProgressLoad;

        private UiWeekendPanel ui;
        /// <summary>
        /// Guards FetchGameWeekendStatus against overlapping requests; cleared when the response
        /// arrives.
        /// </summary>
        private bool isFetchingWeekendStatus = false;
        private FVUserData userData;
        public FVUserData UserData => userData;
        /// <summary>
        /// Countdown in seconds between reloads once the weekend's end time has passed. Starting at
        /// 0 it goes negative after one frame, so the first reload happens almost at once and later
        /// ones come every 3 seconds.
        /// </summary>
        private float cooldownDuration;
        public UiWeekendPanel UI => ui;
        public GameWeekendGroup CurrentGroup => currentGroup;
        /// <summary>
        /// Replaces a null list with an empty array so callers can read Length; IsUserJoinedClub
        /// still reports false for that array.
        /// </summary>
        public GameWeekendGroup[] AllGroups { get { if (allGroups == null) allGroups = new GameWeekendGroup[0]; return allGroups; } }
        private readonly float PROGRESS_LOAD_REQUEST_SECONDS_WHEN_UI_IS_CLOSED = 60; // load progress every 1 min
        private readonly float PROGRESS_LOAD_REQUEST_SECONDS_WHEN_UI_IS_OPEN = 5; // load progress every 5 sec

        //COMPUTED VARIABLES
        public DateTime EndTime {  
            // Before a group and its weekend data are loaded this asserts and returns
            // DateTime.MinValue; afterwards it gives the parsed end date, which is also MinValue
            // when the server string did not parse.
            get {
                if (currentGroup == null || currentGroup.WeekendInfo == null)
                {
                    QDebug.Assert(false, "Weekend error. This should not be called before initialization");
                    return DateTime.MinValue;
                }
                return currentGroup.WeekendInfo.Data.EndDate;
            }
        }
        public bool IsWeekendActive
        {
            get
            {
                if (currentGroup == null || currentGroup.WeekendInfo == null)
                {
                    QDebug.Assert(false, "Weekend error. This should not be called before initialization");
                    return false;
                }
                if (currentGroup.IsWeekendActive)
                    return true;
                return false;
            }
        }
        public bool IsWeekendCompleted
        {
            get
            {
                if (currentGroup == null || currentGroup.WeekendInfo == null)
                {
                    QDebug.Assert(false, "Weekend error. This should not be called before initialization");
                    return false;
                }
                if (currentGroup.IsWeekendCompleted)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Only the loaded club list counts here; currentGroup may still be null, since it is set
        /// to a group only by LoadGroupDetailsAndWeekendDetails_SetGroup_RefreshUI.
        /// </summary>
        public bool IsUserJoinedClub()
        {
            return allGroups != null && allGroups.Length > 0;
        }

        /// <summary>
        /// Reading CurrentTask may pick a new task from the weekend data when the cached one is
        /// finished.
        /// </summary>
        public bool DoesUserHaveATask()
        {
            if (IsUserJoinedClub() && currentGroup.CurrentTask != null)
            {
                return true;
            }
            return false;
        }

        public bool HasWeekendNotStartedBeforeEver()
        {
            if (currentGroup == null || currentGroup.WeekendInfo == null)
            {
                QDebug.Assert(false, "Weekend error. This should not be called before initialization");
                return false;
            }
            if (currentGroup.WeekendInfo.Data.GetStatus == eGameWeekendStatus.NEVER_STARTED)
                return true;
            
            return false;
        }

        /// <summary>
        /// The order matters: the panel gets PostInit first, the club-list request goes out with
        /// currentGroup cleared, and m_isInited is set last so Update starts polling only after the
        /// event listener is attached. The club list arrives later, and currentGroup stays null
        /// until a group is selected.
        /// </summary>
        public void Init(UiWeekendPanel ui, FVUserData userData)
        {
            QDebug.Assert(!IsInitted, string.Empty);

            this.ui = ui;
            ui.PostInit(this);

            currentGroup = null;
            this.userData = userData;
            LoadAllTheGroups(null);

            // Creates the "Current_Task" preference with 0 only when it is missing; an existing
            // value is kept.
            if (!PlayerPrefs.HasKey("Current_Task"))
            {
                PlayerPrefs.SetInt("Current_Task", 0);
            }

            FVApplication.instance.EventManager.attach(
                                                     FVEventTypes.GAME_WEEKEND,
                                                     OnEvent
                                                  );

            m_isInited = true;
        }

        public void DeInit()
        {
        }

        /// <summary>
        /// A non-empty list replaces allGroups but leaves currentGroup as it was, so a caller that
        /// needs a selected group must select one afterwards. The callback runs on every response,
        /// whether or not a list came back.
        /// </summary>
        public void LoadAllTheGroups(Action callback = null)
        {
            m_isLoading = true;
            FVApplication.instance.m_serviceCallManager.GroupsGetUserGroupList((object response)=> {
                // A failed load (no GameWeekendGroup[]) keeps the clubs loaded before.
                GameWeekendGroup[] groups = response as GameWeekendGroup[];
                Debug.Log("Resonpse while fetching clubs has length:"+ groups?.Length);

                //We need a list of all the clubs. And we need the latest club that should be displayed to the user
                if (groups?.Length > 0)
                {
                    allGroups = groups;
                }
                else if (groups != null) //User has no clubs joined.
                {
                    allGroups = null;
                    currentGroup = null;
                }

                m_isLoading = false;
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Reloads whichever group is current; currentGroup must already be set, because the chain
        /// reads its GroupId.
        /// </summary>
        public void LoadCurrentGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(Action onComplete)
        {
            LoadGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(currentGroup, onComplete);
        }

        /// <summary>
        /// Selects group as currentGroup, then chains group details, then weekend data, then
        /// onComplete. The membership check compares references, so a group object from before the
        /// latest LoadAllTheGroups fails it; it is still selected after the assert.
        /// </summary>
        public void LoadGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(GameWeekendGroup group ,Action onComplete)
        {
            // keep this group ref
            bool found = false;
            for (int i = 0; i < allGroups.Length; i++)
            {
                if (allGroups[i] == group)
                {
                    found = true;
                    break;
                }
            }
            if (!found) QDebug.Assert(false, "ERROR. group is not found in all groups list");
            currentGroup = group;

            //fetch group info. Then fetch weekend info. Then refresh UI.
            FetchCurrentGroupDetails(()=> {
                FetchGameWeekendStatus(false,()=> {
                    if (onComplete != null)
                        onComplete();
                });
            });
        }

        /// <summary>
        /// Stores the details only when the response is a GroupDetailResponse; otherwise the
        /// previous details stay. The callback runs either way, so the weekend fetch that follows
        /// always starts.
        /// </summary>
        private void FetchCurrentGroupDetails(Action callback)
        {
            m_isLoading = true;
            FVApplication.instance.m_serviceCallManager.GroupsGetGroupDetails(
                currentGroup.GroupId,
                (object response) => {
                    m_isLoading = false;                    
                    var res = (response as GroupDetailResponse);
                    
                    if(res != null)
                        currentGroup.SetGroupDetails(res);

                    if (callback != null)
                        callback();

                }
            );
        }

        /// <summary>
        /// A second call while one is in flight asserts, pauses the Unity editor with Debug.Break
        /// and returns without calling callback, so the caller's onComplete never runs in that
        /// case.
        /// </summary>
        private void FetchGameWeekendStatus(bool sendRefreshEvent, Action callback = null)
        {
            if (isFetchingWeekendStatus)
            {
                QDebug.Assert(false,"ERROR, weekend.FetchGameWeekendStatus is being called when its already processing.. ");
                Debug.Break();
                return;
            }
            isFetchingWeekendStatus = true;
            QDebug.Assert(IsUserJoinedClub(),string.Empty);
            //if we have a joined club, fetch the weekend details.

            m_isLoading = true;
            FVApplication.instance.m_serviceCallManager.GameWeekendGetWeekendData(currentGroup.GroupId, (object response)=>
            {
                isFetchingWeekendStatus = false;
                m_isLoading = false;
                // The club list may have been emptied while the request was pending, for example
                // by leaving the club; the response is then dropped and only the callback runs.
                if (!IsUserJoinedClub())
                {
                    QDebug.Assert(false, "Error.Weekend. Should not be here!");
                    if (callback != null)
                        callback();
                    return;
                }
                // A response that is not a GameWeekendDetails keeps the previous weekend info, as the
                // group details do.
                if (response is GameWeekendDetails)
                    CurrentGroup.SetWeekendInfo(response as GameWeekendDetails); //updated here

                Debug.LogWarning("Start Time---->" + currentGroup.WeekendInfo?.Data.StartDate + "\nEnd Time---->" + currentGroup.WeekendInfo?.Data.EndDate);
                // GW_ON_WEEKEND_DATA_REFRESHED is raised from RefreshUserData's completion
                // handler, while callback below is called straight after that refresh is started,
                // so the callback does not wait for the event.
                FVApplication.instance.m_session.m_myPlayerDataAdapter.RefreshUserData(() =>
                {
                    FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_WEEKEND_DATA_REFRESHED, null));
                });

                if (callback != null)
                    callback();
            });
        }
        



        /// <summary>
        /// Polls only when initialized, no load is pending, a club is joined, a current task exists
        /// and the weekend is ACTIVE; once the server reports the weekend as not active, both the
        /// progress poll and the end-time check below stop.
        /// </summary>
        public void Update()
        {
            if (!m_isInited || m_isLoading)
                return;

            //================= PROGRESS ===============
            if (IsUserJoinedClub() && currentGroup != null && currentGroup.CurrentTask != null && currentGroup.IsWeekendActive)
            {
                timeSinceProgressLoad += Time.deltaTime;
                // With the panel shown, the poll fires once the accumulated time reaches 5
                // seconds, about 300 frames at 60 fps; with it hidden, after 60 seconds.
                if (timeSinceProgressLoad >= (IsUIOpen() ? PROGRESS_LOAD_REQUEST_SECONDS_WHEN_UI_IS_OPEN : PROGRESS_LOAD_REQUEST_SECONDS_WHEN_UI_IS_CLOSED))
                {
                    FVApplication.instance.m_serviceCallManager.GameWeekendGetTotalContributionCountForATask(currentGroup.GroupId, currentGroup.CurrentTask.GroupTaskId, (object response) => {
                        if (response != null)
                        {
                            currentGroup.CurrentTask.SetProgressDirty( (response as GetTaskContributionService.GWBasicContributionDetailsForATask).TotalCount);
                            // When the polled total shows the task complete, the group and weekend
                            // data are reloaded so CurrentTask can move on to the next active
                            // task.
                            if (currentGroup != null && currentGroup.CurrentTask != null && currentGroup.CurrentTask.ContributionNeeded == 0)
                            {
                                LoadGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(currentGroup, null);
                            }
                        }
                    });
                    // Reset as soon as the request is sent, so the next poll is timed from the
                    // request, not from its reply.
                    timeSinceProgressLoad = 0;
                }

                // After the server clock passes the weekend's end date, the data is reloaded until
                // the server status stops being ACTIVE, at most once per 3 seconds:
                // cooldownDuration counts down by frame time and a reload fires when it drops
                // below 0. While that reload runs, m_isLoading makes Update return early, so the
                // countdown pauses too.
                if (currentGroup.WeekendInfo.Data.EndDate < QServerTime.GetUTC)
                {
                    if (cooldownDuration < 0)
                    {
                        LoadCurrentGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(null);
                        cooldownDuration = 3;
                    }
                    else
                        cooldownDuration -= Time.deltaTime;
                }
            }
        }

        
        /// <summary>
        /// activeSelf reflects only the panel object's own active flag, not whether its parents are
        /// active.
        /// </summary>
        private bool IsUIOpen()
        {
            if(ui == null)
                return false;
            return ui.gameObject.activeSelf;
        }


        /// <summary>
        /// Reloads the current group's details and weekend data when one is selected; otherwise it
        /// only logs.
        /// </summary>
        private void OnTimerEventCompleted()
        {
            Debug.LogWarning("Timer Completed");
            //First check groups status. Holds good for occassions when the user gets some info from FV webview or whatever.
            if (currentGroup != null)
                LoadGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(currentGroup, null);
        }

        /// <summary>
        /// Handles GAME_WEEKEND events raised by the UI; each case starts a server round trip and
        /// reports its outcome by raising another GAME_WEEKEND subtype synchronously.
        /// </summary>
        public void OnEvent(QIEvent evnt)
        {
            QDebug.Assert(evnt != null, string.Empty);
            if (evnt.GetTypeInInt() == FVEventTypes.GAME_WEEKEND)
            {
                switch (evnt.subType)
                {
                    case FVEventSubTypes.GW_TRY_TO_CLAIM_REWARD_FOR_PREVIOUS_TASK: // claim reward
                        // A failed claim does nothing further; on success the group and weekend
                        // data are reloaded first, so the data is already fresh when
                        // GW_ON_PREVIOUS_REWARD_CLAIMED is raised.
                        FVApplication.instance.m_session.m_myPlayerDataAdapter.ClaimRewardsFromGameWeekendTask(
                                    CurrentGroup.GroupDetails.UnClaimedRewardID,
                                    (bool status) =>
                                    {
                                        if (status)
                                        {
                                            LoadGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(
                                                currentGroup,
                                                () => {
                                                    FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_PREVIOUS_REWARD_CLAIMED, null));
                                                }
                                            );
                                        }
                                    }
                            );
                        break;
                    case FVEventSubTypes.GW_TRY_TO_CONTRIBUTE:  // contribute product. evnt.userData = quantity
                        // Only a positive int quantity is accepted. The server total is fetched
                        // before sending so the cap below uses current progress rather than the
                        // locally cached value from the last poll.
                        if (evnt.userData is int && ((int)evnt.userData) > 0)
                        {
                            int currentQtyToBeSent = ((int)evnt.userData);
                            FVApplication.instance.m_serviceCallManager.GameWeekendGetTotalContributionCountForATask(currentGroup.GroupId, currentGroup.CurrentTask.GroupTaskId, (object response) => {
                                if (response != null)
                                {
                                    int Progress = (response as GetTaskContributionService.GWBasicContributionDetailsForATask).TotalCount;
                                    // Caps the amount at the remaining need; with 100 needed,
                                    // 90 done and 20 offered, it sends 100 - 90 = 10.
                                    if ((currentQtyToBeSent + Progress) > currentGroup.CurrentTask.TotalContributionNeeded)
                                        currentQtyToBeSent = (currentGroup.CurrentTask.TotalContributionNeeded - Progress);
                                    //SEND THIS CONTRIBUTION
                                    FVApplication.instance.m_serviceCallManager.GameWeekendContributeProduct(
                                        currentGroup.GroupId,
                                        currentQtyToBeSent,
                                        (object resp) =>
                                        {
                                            if (resp != null)
                                            {
                                                // Inventory is reduced by the capped amount actually
                                                // sent, and progress is then taken from the server's
                                                // reply instead of being added up locally.
                                                FVApplication.instance.m_session.m_myPlayerDataAdapter.ConsumeInventoryItem(currentGroup.CurrentTask.ProductData.type, currentQtyToBeSent);
                                                Progress = (resp as GWContributeProductService.GWContributeProductResponse).TotalContribution;
                                                currentGroup.CurrentTask.SetProgressDirty(Progress);
                                                FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CONTRIBUTION_COMPLETE, null));
                                                // Completing the task triggers a reload so the next
                                                // active task becomes current.
                                                if (currentGroup.CurrentTask.ContributionNeeded == 0 && currentGroup != null)
                                                    LoadGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(currentGroup, null);
                                            }
                                        });
                                }
                            });
                        }
                        break;

                    case FVEventSubTypes.GW_TRY_TO_CREATE_CLAN: // create club
                        {
                            // The cost is looked up for the club count the user would reach, hence
                            // AllGroups.Length + 1; -1 is shown to the user as the club limit, and
                            // return leaves OnEvent at once.
                            int cost = FVApplication.instance.m_references.m_serverData.serverConstantsData.GetCostForJoiningClub(AllGroups.Length + 1);
                            if (cost == -1)
                            {
                                FVApplication.instance.m_session.ShowNormalOKPopup("You have reached the max limit for joining the club.", null);
                                return;
                            }

                            // Last step of the chain: create the club and, on SUCCESS, refresh
                            // user data, reload the club list, then hide the loading gear and
                            // raise GW_ON_CLAN_CREATED. Any other status is passed as the data of
                            // GW_ON_CLAN_CREATE_FAILED. evnt.userData must be a
                            // CreateClubPanel.ClubCreateData.
                            var createClubDel = new Action(() =>
                            {
                                var createData = evnt.userData as CreateClubPanel.ClubCreateData;
                                FVApplication.instance.m_serviceCallManager.GroupsCreateGroup(createData.clubName, createData.minLevel, (object res) =>
                                {
                                    if (res != null && res is GroupCreateService.GroupCreateResponse)
                                    {
                                        if ((res as GroupCreateService.GroupCreateResponse).Status == GroupCreateService.GroupCreateResponse.eStatus.SUCCESS)
                                        {
                                            FVApplication.instance.m_session.m_myPlayerDataAdapter.RefreshUserData(() =>
                                            {
                                                LoadAllTheGroups(() =>
                                                {
                                                    ui.EnableLoadingGear(false);
                                                    FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_CREATED, null));
                                                });
                                            });
                                        }
                                        else
                                        {
                                            FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_CREATE_FAILED, (res as GroupCreateService.GroupCreateResponse).Status));
                                        }
                                    }
                                    else
                                    {
                                        QDebug.Assert(false, string.Empty);
                                        ui.EnableLoadingGear(false);
                                    }
                                });
                            });

                            // A positive cost needs enough sapphires and a confirmation; without
                            // enough, an OK popup raises the failure event when dismissed, and
                            // declining raises its own failure event. A cost of 0 creates at once.
                            var CheckCostsAndInitiateCreateDel = new Action(() =>
                            {
                                if (cost > 0)
                                {
                                    if (!FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.SAPPHIRES, cost))
                                    {
                                        FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(
                                                    string.Empty,
                                                    "This will cost you " + cost + " Sapphires. You can get more Sapphires from store.",
                                                    (object ob) => {
                                                        FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_CREATE_FAILED_USER_DID_NOT_HAVE_ENOUGH_COINS, null));
                                                    },
                                                    null
                                        );
                                        return;
                                    }
                                    FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(
                                                string.Empty,
                                                "This will cost you " + cost + " Sapphires. Do you want to continue",
                                                (object o) => {
                                                    createClubDel();
                                                },
                                                (object o) => {
                                                    FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_CREATE_FAILED_USER_DECLINED_COSTS, null));
                                                },
                                                null
                                    );
                                }
                                else
                                    createClubDel();
                            });

                            // First step of the chain: an active cooldown or pending join request
                            // shows its remaining time and fails the create; only with no timer
                            // running does the cost check start.
                            FVApplication.instance.m_serviceCallManager.GroupsGiveCoolDownTimers(delegate (object obj) {
                                if ((obj as GetCoolDownTimeService.RemainingTimeResponse).IsAnyWaitingTimerActive())
                                {
                                    ShowCoolDownTimerPopUp(obj as GetCoolDownTimeService.RemainingTimeResponse);
                                    FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_CREATE_FAILED_COOL_DOWN_TIMER, null));
                                }
                                else
                                {
                                    CheckCostsAndInitiateCreateDel();
                                }
                            });
                            break;
                        }

                    case FVEventSubTypes.GW_TRY_TO_SEND_REQUEST_TO_JOIN_CLAN: // join club
                        {
                            // Same cost lookup as creating a club; here -1 only shows a generic
                            // error.
                            int cost = FVApplication.instance.m_references.m_serverData.serverConstantsData.GetCostForJoiningClub(AllGroups.Length+1);
                            if (cost == -1)
                            {
                                FVApplication.instance.m_session.ShowNormalOKPopup("Something went wrong", null);
                                return;
                            }

                            // userData holds the id of the group to join. User data is refreshed
                            // before any result is shown, and SUCCESS means a join request went to
                            // the club's admin, so the club list is not reloaded here.
                            var joinClubDel = new Action(() =>                       //if res == true  Request joining a new club
                            {
                                FVApplication.instance.m_serviceCallManager.GroupsJoinGroup((int)evnt.userData, (object res) =>
                                {
                                    FVApplication.instance.m_session.m_myPlayerDataAdapter.RefreshUserData(() => {
                                        ui.EnableLoadingGear(false);
                                        if (res != null && res is GroupJoinService.GroupJoinResponse)
                                        {
                                            if ((res as GroupJoinService.GroupJoinResponse).Status == GroupJoinService.GroupJoinResponse.eStatus.SUCCESS)
                                            {
                                                FVApplication.instance.m_session.ShowNormalOKPopup("Request has been sent to admin", null);
                                                FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_JOIN_REQUEST_SENT, null));
                                            }
                                            else if ((res as GroupJoinService.GroupJoinResponse).Status == GroupJoinService.GroupJoinResponse.eStatus.FAILED_COOLDOWN)
                                            {
                                                FVApplication.instance.m_session.ShowNormalOKPopup("Kindly wait for 30 mins to join any club", null);
                                            }
                                            else if ((res as GroupJoinService.GroupJoinResponse).Status == GroupJoinService.GroupJoinResponse.eStatus.FAILED_GROUP_DOES_NOT_EXIST)
                                            {
                                                FVApplication.instance.m_session.ShowNormalOKPopup("This clan was been removed", null);
                                            }
                                            else if ((res as GroupJoinService.GroupJoinResponse).Status == GroupJoinService.GroupJoinResponse.eStatus.FAILED_LEVEL_NOT_SUFFICIENT)
                                            {
                                                FVApplication.instance.m_session.ShowNormalOKPopup("Your Level not sufficient to join this clan!", null);
                                            }
                                            else
                                            {
                                                FVApplication.instance.m_session.ShowNormalOKPopup("Internal Error - 3", null);
                                            }
                                        }
                                    });
                                });
                            });

                            // Mirrors the create flow; a shortfall, a declined cost and an active
                            // timer all raise the same GW_ON_CLAN_JOIN_FAILED event.
                            var CheckCostsAndInitiateJoinDel = new Action(() =>
                            {
                                if (cost > 0)
                                {
                                    if (!FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.SAPPHIRES, cost))
                                    {
                                        FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(
                                                    string.Empty,
                                                    "This will cost you " + cost + " Sapphires. You can get more Sapphires from store.",
                                                    (object ob) => {
                                                        FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_JOIN_FAILED, null));
                                                    },
                                                    null
                                        );
                                        return;
                                    }
                                    FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(
                                                string.Empty,
                                                "This will cost you " + cost + " Sapphires. Do you want to continue",
                                                (object o) => {
                                                    joinClubDel();
                                                },
                                                (object o) => {
                                                    FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_JOIN_FAILED, null));
                                                },
                                                null
                                    );
                                }
                                else
                                    joinClubDel();
                            });

                            FVApplication.instance.m_serviceCallManager.GroupsGiveCoolDownTimers(delegate (object obj) {
                                if ((obj as GetCoolDownTimeService.RemainingTimeResponse).IsAnyWaitingTimerActive())
                                {
                                    ShowCoolDownTimerPopUp(obj as GetCoolDownTimeService.RemainingTimeResponse);
                                    FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_JOIN_FAILED, null));
                                }
                                else
                                {
                                    CheckCostsAndInitiateJoinDel();
                                }
                            });
                            //This is join from search. Button clicked
                            break;
                        }

                    // Leaves the current club; whatever the response, the selection is cleared and
                    // the club list reloaded before GW_ON_CLAN_LEFT is raised, so a user still in
                    // other clubs has no current group until one is selected.
                    case FVEventSubTypes.GW_TRY_TO_LEAVE_CLAN: // leave club
                        //User has clicked on the group to be exited. Call Service.
                        FVApplication.instance.m_serviceCallManager.GroupsLeaveGroup(CurrentGroup.GroupId, (object res) =>
                        {
                            currentGroup = null;  // If current group is left
                            LoadAllTheGroups(() => { FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_CLAN_LEFT, null)); });
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Explains why a create or join was blocked; the cooldown from a previous create or join
        /// is checked before a still-pending join request, so only one message shows.
        /// </summary>
        public void ShowCoolDownTimerPopUp(GetCoolDownTimeService.RemainingTimeResponse response)
        {
            if (response.IsInCoolDown())
            {
                FVApplication.instance.m_session.ShowNormalOKPopup("You have previously created or joined a club. Kindly try after " + FVUtilities.GetFullDigitalTimeString( response.RemainingCoolDownTime), null);
            }
            else if (response.IsPreviousRequestStillActive())
            {
                FVApplication.instance.m_session.ShowNormalOKPopup("Your previous club join request is still pending. Kindly try after " + FVUtilities.GetFullDigitalTimeString( response.RemainingJoinRequestTime), null);
            }
            else
            {
                QDebug.Assert(false,"Error! No timer is waiting. we shouldnt be here");
            }
        }
    }
}
