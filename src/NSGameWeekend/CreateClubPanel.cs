/*
 * Lets the player name a new club and pick a minimum join level, then hands the request to the
 * game's event system and waits for a result event. OnCreateClick raises GW_TRY_TO_CREATE_CLAN
 * synchronously and shows the loading gear. OnEvent later switches to the created view on success,
 * or restores the form on each failure subtype, with or without a popup. The dropdown index and
 * the level sent are linked through minimumLvl, so the labels built in Init and the value computed
 * in OnCreateClick must stay in step.
 */
using UnityEngine.UI;
using Q.Game;
using UnityEngine;

namespace NSGameWeekend
{
    public class CreateClubPanel : MonoBehaviour, QIEventRecv
    {
        [SerializeField]
        public InputField clubName = null;

        [SerializeField]
        public Dropdown minLevel = null;
        [SerializeField]
        public GameObject createClub = null;

        [SerializeField]
        public GameObject clubCreated = null;
        [SerializeField]
        public Text clubNameTxt = null;

        [SerializeField]
        public Button joinClubButton = null;


        private UiWeekendPanel weekendPanel = null;

        /// <summary>
        /// Offset between the dropdown index and the level that is sent; index 0 maps to this
        /// value.
        /// </summary>
        private int minimumLvl = 5;

        /// <summary>
        /// Payload of the create-club event; minLevel holds the offset level, not the dropdown
        /// index.
        /// </summary>
        public class ClubCreateData
        {
            public string clubName;
            public int minLevel;
        }
        
        public void Init(UiWeekendPanel _weekendPanel)
        {
            this.gameObject.transform.localScale = Vector3.zero;
            this.weekendPanel = _weekendPanel;
            createClub.SetActive(true);
            clubCreated.SetActive(false);

            // Builds 120 options: index 0 reads "Open to all" and index i reads "Level (i+5)", so
            // index 1 shows Level 6 and index 119 shows Level 124. Options are appended to the
            // list, not replacing it.
            for (int i = 0; i < 120; i++)
            {
                if (i > 0)
                {
                    minLevel.options.Add(new Dropdown.OptionData() { text = "Level " + (i + minimumLvl) });
                }
                else
                {
                    minLevel.options.Add(new Dropdown.OptionData() { text = "Open to all" });
                }

            }
            minLevel.value = 0;
            // Unity's Dropdown ignores setting value to its current value, so the caption is
            // written directly to show the first option.
            minLevel.captionText.text = minLevel.options[0].text;
        }

        public void Refresh()
        {
            createClub.SetActive(true);
            clubCreated.SetActive(false);
            clubName.text = string.Empty;

            joinClubButton.interactable = true;
        }
        public void OnCreateClick()
        {
            // Only a null or empty name is rejected; a name made of spaces passes this check.
            if (!string.IsNullOrEmpty(clubName.text))
            {
                ClubCreateData data = new ClubCreateData();
                data.clubName = clubName.text;
                // Example: index 0 ("Open to all") sends 5 and index 3 ("Level 8") sends 8,
                // matching the label shown.
                data.minLevel = minLevel.value + minimumLvl;

                // The outcome does not come from this call; it arrives later as a GAME_WEEKEND
                // event that OnEvent handles.
                FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.GAME_WEEKEND, FVEventSubTypes.GW_TRY_TO_CREATE_CLAN, data));
                weekendPanel.EnableLoadingGear(true);
            }
            else
            {
                FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Can not give club name empty.", null);
            }


            joinClubButton.interactable = true;
        }

        public void OnJoinClubClick()
        {
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.Join_club);
        }
        public void OnMyClubsClicked()
        {
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.My_Clubs);
        }

        public void OnOkClick()
        {
            // The name is cleared only after the created view has shown it; OnEvent copies the
            // field into clubNameTxt when the success event arrives.
            clubName.text = string.Empty;
            weekendPanel.SetPanelActive(UiWeekendPanel.Panels.My_Clubs);
            createClub.SetActive(true);
            clubCreated.SetActive(false);
            joinClubButton.interactable = true;
        }

        public void OnEvent(QIEvent evnt)
        {
            QDebug.Assert(evnt != null);

            switch (evnt.GetTypeInInt())
            {
                case FVEventTypes.GAME_WEEKEND:
                    switch (evnt.subType)
                    {
                        case FVEventSubTypes.GW_ON_CLAN_CREATED:
                            weekendPanel.EnableLoadingGear(false);
                            createClub.SetActive(false);
                            clubCreated.SetActive(true);
                            // Reads the input field at event time, so the name shown is whatever
                            // the field holds then.
                            clubNameTxt.text = clubName.text;

                            weekendPanel.EnableLoadingGear(false);
                            break;

                        case FVEventSubTypes.GW_ON_CLAN_CREATE_FAILED:

                            // userData is unboxed straight to the status enum, so the failure
                            // event must carry that exact enum type.
                            GroupCreateService.GroupCreateResponse.eStatus status = (GroupCreateService.GroupCreateResponse.eStatus)evnt.userData;
                            if (status == GroupCreateService.GroupCreateResponse.eStatus.FAILED_BECAUSE_OF_NAME_BEING_USED_ALREADY)
                            {
                                FVApplication.instance.m_session.ShowNormalOKPopup("This Name is already being taken. Try something else");
                            }
                            else if (status == GroupCreateService.GroupCreateResponse.eStatus.FAILED_BECAUSE_USER_NEEDS_TO_WAIT)
                            {
                                FVApplication.instance.m_session.ShowNormalOKPopup("Kindly wait for 30 mins to create any club");
                            }
                            else
                            {
                                FVApplication.instance.m_session.ShowNormalOKPopup("Unknown Error !!");
                            }

                            createClub.SetActive(true);
                            clubCreated.SetActive(false);
                            joinClubButton.interactable = true;
                            weekendPanel.EnableLoadingGear(false);
                            break;
                        // These three failure subtypes restore the form and hide the gear without
                        // any popup from this panel.
                        case FVEventSubTypes.GW_ON_CLAN_CREATE_FAILED_USER_DID_NOT_HAVE_ENOUGH_COINS:
                        case FVEventSubTypes.GW_ON_CLAN_CREATE_FAILED_USER_DECLINED_COSTS:
                        case FVEventSubTypes.GW_ON_CLAN_CREATE_FAILED_COOL_DOWN_TIMER:


                            createClub.SetActive(true);
                            clubCreated.SetActive(false);
                            joinClubButton.interactable = true;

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
