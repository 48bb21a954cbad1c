using System;
using UnityEngine;

namespace NSGameWeekend
{
    /// <summary>
    /// The carnival (club) screen. It holds the club panels and shows one of them at a time; the
    /// hidden ones are inactive and at zero scale. The panels receive the club events of type 14
    /// that the weekend manager raises. The chat panel is shown beside the panels of a selected
    /// club.
    /// </summary>
    public class UiWeekendPanel : MonoBehaviour
    {
        public enum Panels
        {
            Create_Club,
            Join_club,
            My_Clubs,
            Dashboard,
            Club_Task,
            Club_Info,
            Friend_Invite,
        }

        [SerializeField]
        public CreateClubPanel createClubPanel = null;
        [SerializeField]
        public JoinClubPanel joinClubPanel = null;
        [SerializeField]
        public MyClubsPanel myClubsPanel = null;
        [SerializeField]
        public ClubDashboardPanel dashboardPanel = null;
        [SerializeField]
        public ClubTaskPanel clubTaskPanel = null;
        [SerializeField]
        public ClubInfoPanel clubInfoPanel = null;
        [SerializeField]
        public FriendInvitePanel friendInvitePanel = null;
        [SerializeField]
        public ClubChatPanel chatPanel = null;

        [SerializeField]
        public GameObject loadingGear = null;

        /// <summary>
        /// Opens a player's farm from a club screen; the argument is the player's user id.
        /// </summary>
        public Action<string> loadOtherUserFarmPageCallback;

        private Action m_onCloseCallback;
        private FVGameWeekendManager m_manager;
        private Panels m_currentPanel = Panels.My_Clubs;
        private bool m_isInited = false;

        public bool IsInited
        {
            get { return m_isInited; }
        }

        public FVGameWeekendManager manager
        {
            get { return m_manager; }
        }

        public Panels CurrentPanel
        {
            get { return m_currentPanel; }
        }

        public void Init(FVPlayerDataAdapter playerData, Action<string> onLoadOtherUserFarm, Action onClose)
        {
            QDebug.Assert(!IsInited, string.Empty);

            loadOtherUserFarmPageCallback = onLoadOtherUserFarm;
            m_onCloseCallback = onClose;

            createClubPanel.Init(this);
            joinClubPanel.Init(this);
            myClubsPanel.Init(this);
            dashboardPanel.Init(this);
            clubTaskPanel.Init(this);
            clubInfoPanel.Init(this);
            friendInvitePanel.Init(this);
            chatPanel.Init(this);

            FVApplication.instance.EventManager.attach(FVEventTypes.GAME_WEEKEND, createClubPanel.OnEvent);
            FVApplication.instance.EventManager.attach(FVEventTypes.GAME_WEEKEND, joinClubPanel.OnEvent);
            FVApplication.instance.EventManager.attach(FVEventTypes.GAME_WEEKEND, myClubsPanel.OnEvent);
            FVApplication.instance.EventManager.attach(FVEventTypes.GAME_WEEKEND, dashboardPanel.OnEvent);
            FVApplication.instance.EventManager.attach(FVEventTypes.GAME_WEEKEND, clubTaskPanel.OnEvent);
            FVApplication.instance.EventManager.attach(FVEventTypes.GAME_WEEKEND, clubInfoPanel.OnEvent);
            FVApplication.instance.EventManager.attach(FVEventTypes.GAME_WEEKEND, friendInvitePanel.OnEvent);

            HideAllPanels();
            EnableLoadingGear(false);

            m_isInited = true;
        }

        /// <summary>
        /// Keeps the player data and callbacks of Init; only the panels are reset.
        /// </summary>
        public void ReInit()
        {
            HideAllPanels();
            EnableLoadingGear(false);
        }

        /// <summary>
        /// Called by the weekend manager once it exists, which is after Init.
        /// </summary>
        public void PostInit(FVGameWeekendManager weekendManager)
        {
            m_manager = weekendManager;
        }

        /// <summary>
        /// The club list is loaded first, since a club may have been joined or left elsewhere (a
        /// notification). A player in a club then starts on the club list, which selects the club
        /// with tryToOpenClubID (-1 for none). A player without a club starts on the create screen.
        /// </summary>
        public void OnUIActivated(int tryToOpenClubID)
        {
            HideAllPanels();
            EnableLoadingGear(true);
            m_manager.LoadAllTheGroups(() =>
            {
                EnableLoadingGear(false);
                if (m_manager.IsUserJoinedClub())
                {
                    SetPanelActive(Panels.My_Clubs, true, false, tryToOpenClubID);
                }
                else
                {
                    SetPanelActive(Panels.Create_Club);
                }
            });
        }

        /// <summary>
        /// Showing a panel hides the others and refreshes it; hiding a panel only hides it. The
        /// club list takes the id of the club to open as userData. With animate, the panel grows
        /// from zero scale.
        /// </summary>
        public void SetPanelActive(Panels panel, bool active = true, bool animate = false, object userData = null)
        {
            if (!active)
            {
                ShowPanel(GetPanelObject(panel), false, false);
                return;
            }

            HideAllPanels();
            m_currentPanel = panel;
            ShowPanel(GetPanelObject(panel), true, animate);

            bool isClubSelected = panel == Panels.Dashboard || panel == Panels.Club_Task || panel == Panels.Club_Info || panel == Panels.Friend_Invite;
            ShowPanel(chatPanel.gameObject, isClubSelected, false);

            switch (panel)
            {
                case Panels.Create_Club:
                    createClubPanel.Refresh();
                    break;
                case Panels.Join_club:
                    joinClubPanel.GetClubData();
                    break;
                case Panels.My_Clubs:
                    myClubsPanel.Refresh(userData != null && userData is int ? (int)userData : -1);
                    break;
                case Panels.Dashboard:
                    dashboardPanel.Refresh();
                    break;
                case Panels.Club_Task:
                    clubTaskPanel.Refresh();
                    break;
                case Panels.Club_Info:
                    clubInfoPanel.GetClubDetails();
                    break;
                case Panels.Friend_Invite:
                    break;
            }

            if (isClubSelected)
            {
                chatPanel.Refresh();
            }
        }

        public void EnableLoadingGear(bool enable)
        {
            loadingGear.SetActive(enable);
        }

        public void OnCloseClicked()
        {
            if (m_onCloseCallback != null)
            {
                m_onCloseCallback();
            }
        }

        private GameObject GetPanelObject(Panels panel)
        {
            switch (panel)
            {
                case Panels.Create_Club:
                    return createClubPanel.gameObject;
                case Panels.Join_club:
                    return joinClubPanel.gameObject;
                case Panels.My_Clubs:
                    return myClubsPanel.gameObject;
                case Panels.Dashboard:
                    return dashboardPanel.gameObject;
                case Panels.Club_Task:
                    return clubTaskPanel.gameObject;
                case Panels.Club_Info:
                    return clubInfoPanel.gameObject;
                default:
                    return friendInvitePanel.gameObject;
            }
        }

        private void HideAllPanels()
        {
            foreach (Panels panel in Enum.GetValues(typeof(Panels)))
            {
                ShowPanel(GetPanelObject(panel), false, false);
            }
            ShowPanel(chatPanel.gameObject, false, false);
        }

        private void ShowPanel(GameObject panel, bool show, bool animate)
        {
            if (show)
            {
                panel.SetActive(true);
                if (animate)
                {
                    panel.transform.localScale = Vector3.zero;
                    LeanTween.scale(panel, Vector3.one, 0.2f);
                }
                else
                {
                    panel.transform.localScale = Vector3.one;
                }
            }
            else
            {
                panel.transform.localScale = Vector3.zero;
                panel.SetActive(false);
            }
        }
    }
}
