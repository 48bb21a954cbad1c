/*
 * Shows contribution progress for a club's weekend event, in one of two views chosen by whether
 * the current group's weekend is completed. Refresh clears both member lists, then takes one of
 * two paths. For a completed weekend it requests every user's contribution over the whole weekend.
 * Otherwise it fills the current task's progress texts and requests per-user contributions for
 * that task. Each request answers through its own callback, which builds one TaskReceivedItems row
 * per user and hides the shared loading gear. Init must run before Refresh, since every step reads
 * state through the stored UiWeekendPanel, and all three buttons lead back to the dashboard.
 */
using UnityEngine.UI;
using UnityEngine;
using Q.Game;
using Model;
using static GetTaskContributionService;

namespace NSGameWeekend
{
    public class ClubTaskPanel : MonoBehaviour, QIEventRecv
    {
        [SerializeField]
        public Text taskTxt = null;
        [SerializeField]
        public Text taskLevelTxt = null;
        [SerializeField]
        public Text totalRewardTxt = null;
        [SerializeField]
        public Text receivedTxt = null;
        [SerializeField]
        public Text receivedCountTxt = null;
        [SerializeField]
        public Text sharedRewardTxt = null;
        [SerializeField]
        public CustomSlider itemSlider = null;
        [SerializeField]
        public Transform ongoingMemberViewParent = null;
        [SerializeField]
        public Transform endeMemberViewParent = null;
        [SerializeField]
        public GameObject RewardTextObj = null;
        [SerializeField]
        public GameObject clubTaskOngoing = null;
        [SerializeField]
        public GameObject clubTaskEnded = null;
        [SerializeField]
        public GameObject taskRecivedItem = null;


        [SerializeField]
        public Text TitleTxt = null;
        [SerializeField]
        public Text completedTaskTxt = null;
        [SerializeField]
        public Text rewardTxt = null;
        [SerializeField]
        public Text CompletedTaskCountTxt = null;
        [SerializeField]
        public GameObject nextTaskButton = null;
        [SerializeField]
        public GameObject okButton = null;

        [SerializeField]
        public GameObject noContributionTxt = null;

        private UiWeekendPanel weekendPanel = null;

        /// <summary>
        /// Set by Refresh for the ongoing view; GenerateMembers reads its Icon, so the per-task
        /// callback relies on Refresh having stored it first.
        /// </summary>
        private FVProductData productData = null;

        /// <summary>
        /// Replaced only by a non-empty per-task response; an empty response leaves whatever array
        /// an earlier response stored.
        /// </summary>
        private GWUserContributionDetailsForATask[] userContibutionsForActiveTask = null;
        private GWUserContributionDetailsForAllTasks[] contributionDetailsOfAllUsersForFullWeekend = null;

        private bool isTaskEnded = false;

        public void Init(UiWeekendPanel _weekendPanel)
        {
            // Starts at zero scale, so the panel is invisible until something rescales it.
            this.gameObject.transform.localScale = Vector3.zero;
            this.weekendPanel = _weekendPanel;

            noContributionTxt.SetActive(false);
        }

        public void Refresh()
        {
            isTaskEnded = false;

            clubTaskOngoing.SetActive(true);
            clubTaskEnded.SetActive(false);

            // Both lists are emptied first so rows from the previous refresh, in either view, do
            // not linger while the new request is in flight.
            FVUtilities.DeleteAllChildren(endeMemberViewParent);
            FVUtilities.DeleteAllChildren(ongoingMemberViewParent);

            if (weekendPanel.manager.CurrentGroup.IsWeekendCompleted)
            {
                weekendPanel.loadingGear.SetActive(true);
                clubTaskOngoing.SetActive(false);
                clubTaskEnded.SetActive(true);
                TitleTxt.text = "Carnival Event ended";
                // The result arrives in OnGettingTotalContribution, which hides the loading gear
                // again.
                FVApplication.instance.m_serviceCallManager.GameWeekendGetFullUserContributionListForEntireGameWeekend(weekendPanel.manager.CurrentGroup.GroupId, 0, OnGettingTotalContribution);
            }
            else
            {
                productData = weekendPanel.manager.CurrentGroup.CurrentTask.ProductData;

                weekendPanel.loadingGear.SetActive(true);
                // A reward of zero or less hides the reward text entirely rather than showing a
                // number.
                if(weekendPanel.manager.CurrentGroup.CurrentTask.RewardPerTask > 0)
                {
                    this.totalRewardTxt.text = weekendPanel.manager.CurrentGroup.CurrentTask.RewardPerTask.ToString();
                    RewardTextObj.SetActive(true);
                }
                else
                {
                    RewardTextObj.SetActive(false);
                }

                this.receivedTxt.text = productData.Name + " Received:";
                this.receivedCountTxt.text = weekendPanel.manager.CurrentGroup.CurrentTask.TotalContributionDone.ToString() + "/" + weekendPanel.manager.CurrentGroup.CurrentTask.TotalContributionNeeded.ToString();
                // Example: 30 done of 120 needed gives the text "30/120" and a fill of 0.25; the
                // float casts keep integer division from truncating the fill to 0.
                this.itemSlider.fillBar.fillAmount = (float)weekendPanel.manager.CurrentGroup.CurrentTask.TotalContributionDone / (float)weekendPanel.manager.CurrentGroup.CurrentTask.TotalContributionNeeded;

                FVApplication.instance.m_serviceCallManager.GameWeekendGetUserContributionListForATask(weekendPanel.manager.CurrentGroup.GroupId, weekendPanel.manager.CurrentGroup.CurrentTask.GroupTaskId, OnContributionListAquired);

                // Task numbers are written right away, while the contribution list is still
                // loading.
                ShowTaskNumber();
            }

        }

        /// <summary>
        /// Finds the current task's position in the weekend's task list and shows it one-based: a
        /// match at index 2 of 5 tasks gives "Task 3" and "Task (3/5)". With no match both texts
        /// keep their previous values.
        /// </summary>
        private void ShowTaskNumber()
        {
            for (int i = 0; i < weekendPanel.manager.CurrentGroup.WeekendInfo.Tasks.Length; i++)
            {
                int groupTaskID = weekendPanel.manager.CurrentGroup.WeekendInfo.Tasks[i].GroupTaskId;
                if (groupTaskID == weekendPanel.manager.CurrentGroup.CurrentTask.GroupTaskId)
                {

                    taskTxt.text = "Task " + (i + 1);
                    taskLevelTxt.text = "Task (" + (i + 1) + "/" + weekendPanel.manager.CurrentGroup.WeekendInfo.Tasks.Length + ")"; 
                }
            }
        }

        private void OnContributionListAquired(object Response)
        {
            // Only a non-empty array leads to row creation; an empty one just hides the loading
            // gear, leaving the list as Refresh cleared it.
            if ((Response as GWUserContributionDetailsForATask[]).Length > 0)
            {
                userContibutionsForActiveTask = Response as GWUserContributionDetailsForATask[];

                GenerateMembers(ongoingMemberViewParent);
            }
            else
            {
                weekendPanel.loadingGear.SetActive(false);
            }
        }

        private void OnGettingTotalContribution(object Response)
        {
            // Clearing again here keeps a repeated response from adding a second set of rows.
            FVUtilities.DeleteAllChildren(endeMemberViewParent);
            // Any other response type creates no rows, so the no-contribution message is shown
            // below.
            if (Response is GWUserCollectionForAllTasksCollection)
            {
                contributionDetailsOfAllUsersForFullWeekend = (Response as GWUserCollectionForAllTasksCollection).Users;
                for (int i = 0; i < contributionDetailsOfAllUsersForFullWeekend.Length; i++)
                {
                    GameObject item = Instantiate(taskRecivedItem);
                    item.transform.SetParent(endeMemberViewParent, false);
                    // Passing a bool selects the all-tasks overload of TaskReceivedItems.Init,
                    // which lists each contributed product instead of one icon.
                    item.GetComponent<TaskReceivedItems>().Init(i, contributionDetailsOfAllUsersForFullWeekend[i], false);
                }
            }


            weekendPanel.loadingGear.SetActive(false);
            // The message depends on the child count, so it reflects rows under the parent rather
            // than the response length.
            if (endeMemberViewParent.childCount > 0)
            {
                noContributionTxt.SetActive(false);
            }
            else
            {
                noContributionTxt.SetActive(true);
            }
        }

        /// <summary>
        /// Rebuilds parent with one row per entry of the stored per-task array, ranked from 1 by
        /// index and all showing the current product's icon. It then hides the loading gear and
        /// shows the no-contribution message only when no rows exist.
        /// </summary>
        private void GenerateMembers(Transform parent, bool isShowingIcon = true)
        {
            FVUtilities.DeleteAllChildren(parent);

            if (userContibutionsForActiveTask != null)
            {
                for (int i = 0; i < userContibutionsForActiveTask.Length; i++)
                {
                    GameObject item = Instantiate(taskRecivedItem);
                    item.transform.SetParent(parent, false);
                    item.GetComponent<TaskReceivedItems>().Init(i, userContibutionsForActiveTask[i], productData.Icon);
                }
            }

            weekendPanel.loadingGear.SetActive(false);
            if(parent.childCount > 0)
            {
                noContributionTxt.SetActive(false);
            }
            else
            {
                noContributionTxt.SetActive(true);
            }
        }






        public void OnBackClick()
        {
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Dashboard);
        }

        public void OnOkClick()
        {
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Dashboard);
        }
        public void OnNextTaskClick()
        {
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Dashboard);
        }

        /// <summary>
        /// Only checks that the event is not null; this panel handles no event types.
        /// </summary>
        public void OnEvent(QIEvent evnt)
        {
            QDebug.Assert(evnt != null);
        }
    }
}
