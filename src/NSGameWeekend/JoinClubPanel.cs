/*
 * Lists clubs from the group-search service and lets the player send a join request to one.
 * GetClubData clears the field and searches with a null name, and OnSearchClick searches with the
 * typed name. Both feed OnClubSearchComplete, which rebuilds the list or shows the no-clubs
 * message. A join click checks the player's level locally and then raises
 * GW_TRY_TO_SEND_REQUEST_TO_JOIN_CLAN. The answer comes back through OnEvent, which marks the
 * clicked row as requested on success.
 */
using UnityEngine.UI;
using Q.Game;
using UnityEngine;

namespace NSGameWeekend
{
    public class JoinClubPanel : MonoBehaviour, QIEventRecv
    {
        [SerializeField]
        public InputField clubName = null;
        [SerializeField]
        public GameObject otherClubs = null;
        [SerializeField]
        public Transform clubListParent = null;

        [SerializeField]
        public GameObject noClubsFoundInSearchGO = null;

        private UiWeekendPanel weekendPanel = null;

        /// <summary>
        /// Holds only the most recently clicked row; OnEvent marks this row when the request-sent
        /// event arrives.
        /// </summary>
        private UiClubEntryInSearch entryInSearch = null;
        
        public void Init(UiWeekendPanel _weekendPanel)
        {
            this.gameObject.transform.localScale = Vector3.zero;
            this.weekendPanel = _weekendPanel;

        }
        
        public void GetClubData()
        {
            clubName.text = string.Empty;
            weekendPanel.EnableLoadingGear(true);

            // Passes null as the name instead of the field's text.
            FVApplication.instance.m_serviceCallManager.GroupsSearchGroup(null, OnClubSearchComplete);
        }

        public void OnSearchClick()
        {
            weekendPanel.EnableLoadingGear(true);

            FVApplication.instance.m_serviceCallManager.GroupsSearchGroup(clubName.text, OnClubSearchComplete);
        }

        GroupSearchService.GroupSearchResponse[] groupList = null;
        private void OnClubSearchComplete(object response)
        {
            groupList = response as GroupSearchService.GroupSearchResponse[];
            // A null or non-array response is treated the same as an empty result.
            if (groupList != null && groupList.Length > 0)
            {
                PopulateClubView();
                noClubsFoundInSearchGO.SetActive(false);
            }
            else
            {
                FVUtilities.DeleteAllChildren(clubListParent);
                noClubsFoundInSearchGO.SetActive(true);
            }
            
            weekendPanel.EnableLoadingGear(false);
        }

        private void PopulateClubView()
        {
            int level = FVApplication.instance.m_session.m_myPlayerDataAdapter.m_playerData.m_userData.Level;

            FVUtilities.DeleteAllChildren(clubListParent);

            foreach (var group in groupList)
            {
                GameObject item = Instantiate(this.otherClubs);
                item.transform.SetParent(clubListParent, false);
                // OnJoiningClub receives the row and its club ID when the row's join control is
                // used.
                item.GetComponent<UiClubEntryInSearch>().Init(true, group, OnJoiningClub);
            }
        }

        private void OnJoiningClub(UiClubEntryInSearch entryInSearch, int clubID)
        {
            this.entryInSearch = entryInSearch;

            // A null row, or a row without group data, does nothing and leaves the loading gear as
            // it was.
            if (entryInSearch != null && entryInSearch.groupData != null)
            {
                // Example: a club needing level 10 rejects a level 9 player with a popup and
                // raises no event, while a level 10 player passes.
                if (entryInSearch.groupData.MinimumLevelRequired > FVApplication.instance.m_session.m_myPlayerDataAdapter.m_playerData.m_userData.Level)
                {
                    FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "You need to be level " + entryInSearch.groupData.MinimumLevelRequired + " or higher to join this clan.", null);
                    return;
                }

                weekendPanel.EnableLoadingGear(true);

                FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_TRY_TO_SEND_REQUEST_TO_JOIN_CLAN, clubID));
            }
        }

        public void OnBackClick()
        {

            // Back returns to My_Clubs for a player already in a club and to Create_Club
            // otherwise.
            if(weekendPanel.manager.IsUserJoinedClub() == true)
            {
                weekendPanel.SetPanelActive(UiWeekendPanel.Panels.My_Clubs);
            }
            else
            {
                weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Create_Club);
            }
        }

        public void OnEvent(QIEvent evnt)
        {
            QDebug.Assert(evnt != null);
            switch (evnt.GetTypeInInt())
            {
                case FVEventTypes.GAME_WEEKEND:
                    switch (evnt.subType)
                    {
                        case FVEventSubTypes.GW_ON_CLAN_JOIN_REQUEST_SENT:
                            weekendPanel.EnableLoadingGear(false);
                            if (entryInSearch != null)
                            {
                                entryInSearch.MarkRequestAsSent();
                            }

                            break;
                        // A failed join only hides the gear; the row is not marked.
                        case FVEventSubTypes.GW_ON_CLAN_JOIN_FAILED:
                            weekendPanel.EnableLoadingGear(false);
                            break;

                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
