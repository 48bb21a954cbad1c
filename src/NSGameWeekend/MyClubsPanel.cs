/*
 * Lists the clubs the manager loads and opens the one the player picks on the dashboard. Refresh
 * stores an optional club ID and rebuilds the list. Once LoadAllTheGroups calls back, one
 * UiMyClubEntry row is created per loaded group, and a group matching the stored ID is selected
 * automatically. Selecting a group loads its group and weekend details before the dashboard is
 * shown and GW_ON_WEEKEND_NEW_GROUP_LOADED is raised.
 */
using Q.Game;
using UnityEngine;
using UnityEngine.UI;

namespace NSGameWeekend
{
    public class MyClubsPanel : MonoBehaviour, QIEventRecv
    {
        [SerializeField]
        public InputField clubName = null;
        [SerializeField]
        public GameObject clubReference = null;
        [SerializeField]
        public Transform clubListParent = null;

        private UiWeekendPanel weekendPanel = null;

        /// <summary>
        /// -1 means no automatic selection; any larger value is matched against GroupId.
        /// </summary>
        private int trySelectingClubWithID = -1;

        public void Init(UiWeekendPanel _weekendPanel)
        {
            this.gameObject.transform.localScale = Vector3.zero;
            this.weekendPanel = _weekendPanel;
        }


        private void PopulateClubView()
        {
            int level = FVApplication.instance.m_session.m_myPlayerDataAdapter.m_playerData.m_userData.Level;

            FVUtilities.DeleteAllChildren(clubListParent);
            GameWeekendGroup defaultSelectedGroup = null;

            // Rows are built inside the callback, so the gear stays up until the groups have
            // loaded.
            weekendPanel.EnableLoadingGear(true);
            weekendPanel.manager.LoadAllTheGroups(()=> {
                foreach (var group in weekendPanel.manager.AllGroups)
                {
                    GameObject item = Instantiate(clubReference);
                    item.transform.SetParent(clubListParent, false);
                    item.GetComponent<UiMyClubEntry>().Init(group, OnGroupSelected);

                    // If several groups share the ID, the last one in AllGroups is selected.
                    if (trySelectingClubWithID > -1 && group.GroupId == trySelectingClubWithID)
                    {
                        defaultSelectedGroup = group;
                    }
                }
                weekendPanel.EnableLoadingGear(false);

                if (defaultSelectedGroup != null)
                {
                    OnGroupSelected(defaultSelectedGroup);
                }
            });
           
        }

        /// <summary>
        /// The default of -1 replaces any ID left by a previous call, so a plain Refresh selects
        /// nothing.
        /// </summary>
        public void Refresh(int trySelectingClubWithID = -1)
        {
            this.trySelectingClubWithID = trySelectingClubWithID;
            PopulateClubView();
        }

        private void OnGroupSelected(GameWeekendGroup group)
        {
            // The dashboard switch and then the event happen only after the details have loaded.
            weekendPanel.manager.LoadGroupDetailsAndWeekendDetails_SetGroup_RefreshUI(group, ()=> {
                weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Dashboard);

                FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_ON_WEEKEND_NEW_GROUP_LOADED));
            });
        }

        public void OnCreateClicked()
        {
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Create_Club);
        }

        public void OnJoinClicked()
        {
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Join_club);
        }

        public void OnEvent(QIEvent evnt)
        {
            QDebug.Assert(evnt != null);

            switch (evnt.GetTypeInInt())
            {
                case FVEventTypes.GAME_WEEKEND:
                    break;
                default:
                    break;
            }
        }

        
    }
}
