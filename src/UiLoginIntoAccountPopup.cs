/*
 * Runs the flow that upgrades a guest account through a Facebook or Google login, as a state
 * machine. Init hides every panel and queues the change from START to FETCHING_OTHER_USER_DATA.
 * Each Update applies at most one queued change: it hides the old state's panel, then runs the new
 * state's entry work. If the server reports another account, the player picks one; otherwise the
 * upgrade uses id 0. Every outcome ends in RESTARTING.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class UiLoginIntoAccountPopup : UiPopupBase, ITouchReciever
{
    public enum State
    {
        START,
        FETCHING_OTHER_USER_DATA,
        CHOOSING_USER_DATA,
        UPGRADING_USER_DATA,
        RESTARTING,
    }
    float currentTimer;

    State currentState;
    /// <summary>
    /// State to switch to on the next Update; service callbacks and buttons only set this field, so
    /// their changes take effect a frame later.
    /// </summary>
    State nextState;

    [SerializeField] GameObject fetchingOtherUserDataRoot;
    [SerializeField] GameObject choosingUserDataRoot;
    [SerializeField] GameObject upgradingGuestRoot;
    [SerializeField] GameObject restartingRoot;

    [SerializeField] Text user1Name;
    [SerializeField] Text user1Level;
    [SerializeField] Text user2Name;
    [SerializeField] Text user2Level;
    [SerializeField] Text user2AccountType;


    Model.FVUserData myUserData;
    CheckForAnyOtherAccountsForSameUserServiceCall.Response response;
    /// <summary>
    /// Account id sent to the upgrade call: 0 when no other account was found, otherwise the id the
    /// player picked.
    /// </summary>
    int idChosenToUpgrade;

    bool useFacebookToLogin;

    public void Init(Model.FVUserData myUserData, bool usefacebook)
    {
        this.myUserData = myUserData;
        this.useFacebookToLogin = usefacebook;

        // Only one of the Facebook token and the Google ID is sent in the calls below; the other
        // is sent as an empty string.
        if (useFacebookToLogin)
            user2AccountType.text = "Facebook Account";
        else
            user2AccountType.text = "Google Account";

        fetchingOtherUserDataRoot.SetActive(false);
        choosingUserDataRoot.SetActive(false);
        upgradingGuestRoot.SetActive(false);
        restartingRoot.SetActive(false);


        currentState = State.START;
        nextState = State.FETCHING_OTHER_USER_DATA;
    }

    private void Start()
    {
        FVApplication.instance.touchEventSender.Register(this, TouchEventSender.ePriority.PopUp);
    }

    void OnDestroy()
    {
        // Unregisters the touch receiver that Start registered.
        FVApplication.instance.touchEventSender.UnRegister(this);
    }

    public void Update()
    {
        if(currentState != nextState)
        {

            // Exit step: hide the panel of the state being left.
            switch (currentState)
            {
                case State.START:
                    break;
                case State.FETCHING_OTHER_USER_DATA:
                    fetchingOtherUserDataRoot.SetActive(false);
                    break;
                case State.CHOOSING_USER_DATA:
                    choosingUserDataRoot.SetActive(false);
                    break;
                case State.UPGRADING_USER_DATA:
                    upgradingGuestRoot.SetActive(false);
                    break;
                case State.RESTARTING:
                    restartingRoot.SetActive(false);
                    break;
                default:
                    QDebug.Assert(false);
                    break;
            }

            currentState = nextState;

            switch (currentState)
            {
                case State.START:
                    SetNextState(State.FETCHING_OTHER_USER_DATA);
                    break;

                case State.FETCHING_OTHER_USER_DATA:
                    fetchingOtherUserDataRoot.SetActive(true);
                    FVApplication.instance.m_serviceCallManager.FetchIfThereIsAnyOtherAccount(
                        useFacebookToLogin?FVApplication.instance.m_session.SocialController.FacebookUserToken:string.Empty,
                        useFacebookToLogin? string.Empty : FVApplication.instance.m_session.SocialController.GoogleID,
                        (obj)=> {
                            // A missing or wrongly typed response goes straight to RESTARTING.
                            response = obj as CheckForAnyOtherAccountsForSameUserServiceCall.Response;
                            QDebug.Assert(response != null);
                            if (response == null)
                            {
                                SetNextState(State.RESTARTING);
                            }
                            else if (response.DoWeHaveOneMoreAccout() && response.userID != myUserData.userIDCastedToInt)
                            {
                                SetNextState(State.CHOOSING_USER_DATA);
                            }
                            else
                            {
                                idChosenToUpgrade = 0;
                                SetNextState(State.UPGRADING_USER_DATA);
                            }
                        });
                    break;

                case State.CHOOSING_USER_DATA:
                    choosingUserDataRoot.SetActive(true);
                    // Reads the response stored by the fetch callback; this state is only entered
                    // after a fetch that found a different account.
                    user1Level.text = myUserData.Level.ToString();
                    user1Name.text = myUserData.Name;
                    user2Level.text = response.userLevel.ToString();
                    user2Name.text = response.userName.ToString();
                    break;

                case State.UPGRADING_USER_DATA:
                    upgradingGuestRoot.SetActive(true);

                    FVApplication.instance.m_serviceCallManager.GuestToRegisteredUserUpgrade(
                        useFacebookToLogin ? FVApplication.instance.m_session.SocialController.FacebookUserToken : string.Empty,
                        useFacebookToLogin ? string.Empty : FVApplication.instance.m_session.SocialController.GoogleID,
                        idChosenToUpgrade,
                        (obj)=> {

                            var thisresponse = obj as GuestToFacebookUpgradeServiceCall.Response;
                            QDebug.Assert(thisresponse != null);
                            if (thisresponse != null && thisresponse.DoWeHaveAccessToken())
                            {
                                // A chosen id above 0 is saved as the user id, so 42 becomes "42";
                                // with 0, the current user's own id string is saved.
                                PlayerPrefs.SetString("USER_ID", idChosenToUpgrade>0?idChosenToUpgrade.ToString():myUserData.userID);
                                PlayerPrefs.SetString("TOT",thisresponse.accessToken);
                                PlayerPrefs.Save();

                                SetNextState(State.RESTARTING);
                            }
                            else
                            {
                                // A failed upgrade also moves to RESTARTING, without saving
                                // anything to PlayerPrefs.
                                SetNextState(State.RESTARTING);
                                QDebug.Assert(false);
                            }
                        });
                    break;
                case State.RESTARTING:
                    restartingRoot.SetActive(true);
                    break;
                default:
                    QDebug.Assert(false);
                    break;
            }
        }

        switch (currentState)
        {
            case State.START:
                break;
            case State.FETCHING_OTHER_USER_DATA:
                break;
            case State.CHOOSING_USER_DATA:
                break;
            case State.UPGRADING_USER_DATA:
                break;
            case State.RESTARTING:
                break;
            default:
                QDebug.Assert(false);
                break;
        }
    }

    public void SetNextState(State state)
    {
        nextState = state;
    }

    public void ClickOKUser1() // own user
    {
        // Keeps the current account by upgrading with its own id.
        idChosenToUpgrade = myUserData.userIDCastedToInt;
        SetNextState(State.UPGRADING_USER_DATA);
    }

    public void ClickOKUser2() // other user
    {
        // Uses the id from the fetch response, so this button only works once the fetch has
        // returned a response.
        idChosenToUpgrade = response.userID;
        SetNextState(State.UPGRADING_USER_DATA);
    }

    public void OnRestartButtonClicked()
    {
        FVApplication.instance.RestartGame();
    }


    #region Interface ITouchReciever

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
        touchData.SetAsUsed();
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    #endregion
}
