/*
 * Searches users by name and lists them so the club owner can invite them to the current group.
 * OnSearchClick sends the field's text to the user-search service. OnFriendsSearchResponse then
 * either builds one UiUserEntryInSearch row per result or shows the no-user group, and hides the
 * loading gear in both cases. Each row gets callbacks that open that user's farm page or invite
 * them. An invite is refused locally unless the logged-in user owns the group.
 */
using Q.Game;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace NSGameWeekend
{
    public class FriendInvitePanel : MonoBehaviour, QIEventRecv
    {
        [SerializeField]
        public InputField nameSearchTxt = null;
        [SerializeField]
        public Transform friendViewParent = null;

        [SerializeField]
        public GameObject friend = null;

        [SerializeField]
        public GameObject noUserFoundGrp = null;

        [SerializeField]
        public GameObject enterSomethingGrp = null;

        private UiWeekendPanel weekendPanel = null;

        private List<long> selectedFriendList = null;

        public void Init(UiWeekendPanel _weekendPanel)
        {
            this.gameObject.transform.localScale = Vector3.zero;
            this.weekendPanel = _weekendPanel;
            selectedFriendList = new List<long>();
            enterSomethingGrp.SetActive(true);
            noUserFoundGrp.SetActive(false);
        }

        public void OnSearchClick()
        {
            // Both hint groups are hidden while the request runs; the response decides whether the
            // no-user group comes back.
            enterSomethingGrp.SetActive(false);
            noUserFoundGrp.SetActive(false);

            weekendPanel.EnableLoadingGear(true);
            // The text is sent exactly as typed, including when it is empty.
            FVApplication.instance.m_serviceCallManager.GroupsUserSearch(nameSearchTxt.text, OnFriendsSearchResponse);
        }

        FriendSearchService.UserSearchResponse[] friendList = null;
        private void OnFriendsSearchResponse(object response)
        {
            // A null or non-array response is handled like an empty result.
            friendList = response as FriendSearchService.UserSearchResponse[];
            if (friendList != null && friendList.Length > 0)
            {
                PopulateFriendView();
                noUserFoundGrp.SetActive(false);
            }
            else
            {
                FVUtilities.DeleteAllChildren(friendViewParent);
                noUserFoundGrp.SetActive(true);
            }

            weekendPanel.EnableLoadingGear(false);
        }

        private void PopulateFriendView()
        {
            FVUtilities.DeleteAllChildren(friendViewParent);

            foreach (var friend in friendList)
            {
                // this.friend names the row prefab field because the loop variable friend hides
                // it.
                GameObject item = Instantiate(this.friend);
                item.transform.SetParent(friendViewParent, false);
                // The bool tells the row whether the user meets the group's minimum level: with a
                // minimum of 10, a level 8 user gets false and a level 10 user gets true.
                item.GetComponent<UiUserEntryInSearch>().Init(friend, weekendPanel.manager.CurrentGroup.GroupDetails.GroupDetail.Minimumlevel <= friend.level, OnLoadOtherUserPage, OnInviteClicked);
            }
        }

        private void OnLoadOtherUserPage(UiUserEntryInSearch user)
        {
            weekendPanel.loadOtherUserFarmPageCallback.Invoke(user.User.userID.ToString());
        }

        private void OnInviteClicked(UiUserEntryInSearch user)
        {
            // Ownership is checked before any service call; non-owners get a popup and no request
            // is sent.
            if(weekendPanel.manager.CurrentGroup.GroupDetails.GroupDetail.OwnerId == FVApplication.instance.m_serviceCallManager.m_loginDetails.userIDCastedToInt)
            {
                weekendPanel.EnableLoadingGear(true);
                FVApplication.instance.m_serviceCallManager.GroupsInvite(weekendPanel.manager.CurrentGroup.GroupId, user.User.userID, (object obj) => 
                {
                    weekendPanel.EnableLoadingGear(false);
                    // Only a boxed true counts as success; null, false or any other value shows
                    // the already-sent message.
                    if (obj != null && obj is bool && ((bool)obj) == true)
                    {
                        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Invition sent");
                    }
                    else
                    {
                        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Invitation was already sent before");
                    }
                });
            }
            else
            {
                FVApplication.instance.m_session.ShowNormalOKPopup("Only Owners can invite");
            }
        }
        public void OnBackClick()
        {
            nameSearchTxt.text = string.Empty;
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Club_Info);
        }

        /// <summary>
        /// Clearing on disable means the panel reopens with an empty field and no rows, however it
        /// was left.
        /// </summary>
        void OnDisable()
        {
            nameSearchTxt.text = string.Empty;
            FVUtilities.DeleteAllChildren(friendViewParent);
        }


        public void OnEvent(QIEvent evnt)
        {
            QDebug.Assert(evnt != null);

           
        }

    }
}
