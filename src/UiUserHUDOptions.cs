/*
 * A heads-up display for a farming game. It shows the player's level, XP bar, coin and sapphire
 * counts, a scarecrow protection timer, an attack alert and a pulsing red alert, and it slides
 * groups of widgets between two anchor points to hide or reveal the HUD. Init must run first: it
 * stores the user data, the notification-count delegate and the click callbacks that the per-frame
 * Update and the button handlers read. Each counter keeps a displayed value and a target value. A
 * change in the user data arms a wait, after which Update counts the displayed value toward the
 * target. Start subscribes to touch input and to UI events, and OnDestroy unsubscribes from the
 * events. Button handlers set a flag that LateUpdate clears, so touches arriving in the same frame
 * are marked as used.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.Advertisements;
using Delegates;
using Model;
using Q;
using Q.Game;


public class UiUserHUDOptions : UIBase, ITouchReciever, Q.Game.QIEventRecv
{
    /// <summary>
    /// Groups that Fade moves. Order matters: ToggleWebButtonSetVisibility always acts on the last
    /// element, and InitializeTransitions looks up the POINTS_SCORE group by name.
    /// </summary>
    [SerializeField]
    public UIGroup[] m_uiGroups;

    UIGroup m_XPGroup;
    UIGroup m_coinsAndGemsGroup;


    [SerializeField]
    private GameObject notificationBadgeGrp;

    [SerializeField]
    private Text notificationBadgeNumber;
    /// <summary>
    /// Starts at -1 so that the first count Update reads always differs from it and the badge is
    /// set on the first frame.
    /// </summary>
    int previousNotificationcount = -1;

    /// <summary>
    /// Set by Init or ReInit. Update calls it every frame, so it must be set before the first
    /// Update runs.
    /// </summary>
    private ReturnIntDelegate GetNotificationCountDelegate;
    bool m_isInited = false;

    public bool IsInited { get { return m_isInited; } }

    #region HUD Information Variables

    public Image userDp;
    public GameObject scarecrowTimer;
    public GameObject attackAlert;
    public CanvasGroup redAlert;
    public GameObject AttackTxtImg;

    public CustomSlider scareCrowTimeSlider;
    public Text scareCrowTimerTxt;
    public Text m_coinCountTxt;
    public Text m_saphiresCountTxt;

    public Text m_levelNumberTxt;
    public Text m_xpTxt;

    public Slider pointsSlider;

    public GameObject XpBar;
    public GameObject coinNdiamond;

    private Vector3 xpBarPos;
    private Vector3 timerPos;

    #endregion

    #region UI options

    public InputField m_userID;
    /// <summary>
    /// The m_prev* fields hold the values currently drawn on screen, and -1 means nothing has been
    /// drawn yet. m_prevLevel == -1 is also what keeps the level-up popup from showing on the first
    /// display.
    /// </summary>
    int m_prevCoinCount = -1;
    int m_prevSaphireCount = -1;
    int m_prevXP = -1;
    int m_prevLevel = -1;
    bool m_isScarecrowTimerShown = false;
    /// <summary>
    /// Seconds left before the scarecrow timer slides back down. ShowScareCrowTimer resets it to 5.
    /// </summary>
    float m_scareCrowTimerShownFor = 5;
    float m_AttackAlertShownFor = 15;

    /// <summary>
    /// UTC expiry compared against server time each frame to compute the remaining seconds shown in
    /// the timer.
    /// </summary>
    System.DateTime m_scareCrowProtectionExpiresAt;
    bool m_isAttackAlertShown = false;
    bool m_isRedAlertShown = false;
    /// <summary>
    /// Direction of the red alert pulse: true while alpha is falling toward 0.45, false while it is
    /// rising toward 0.9.
    /// </summary>
    bool isAtMax = true;

    [SerializeField]
    private GameObject m_shopIcon;
    public GameObject minigameIcon;
    public GameObject realFarmingIcon;

    public GameObject maximizBtn;
    public GameObject minimizBtn;

    public GameObject shopIcon { get { return m_shopIcon; } }

    #endregion

    #region Callbacks

    Action m_OnShopButtonClickedCallback;
    Action m_OnHelpButtonClickedCallback;
    Action<bool> m_OnInAppButtonClickedCallback;
    Action m_OnOrderboardButtonClickedCallback;
    Action m_OnMyMarketButtonClickedCallback;
    Action m_OnDealsButtonClickedCallback;
    Action<string> m_onGuestUserLoadBtnClicked;
    Action m_OnSettingsButtonClickedCallback;
    Action m_OnNotificationsButtonClicked;
    Action m_OnRealFarmingButtonClicked;
    Action m_OnMiniGameButtonClicked;
    Action<bool> m_onZoomButtonClickedCallback;
    Action m_OnLeaderBoardButtonClickedCallback;
    Action m_OnAchievementsButtonClickedCallback;
    Action m_OnrewardedvideoButtonClickedCallback;
    Action m_OnsplashvideoButtonClickedCallback;

    #endregion

    Model.FVUserData m_userdata;


    float m_lerpTimerForCoins = 0;
    float m_lerpTimerForSapphires = 0;
    float m_lerpTimerForXP = 0;

    /// <summary>
    /// Targets the displayed counters animate toward. m_maxXP is the current level's MaxXP,
    /// captured when an XP change is applied.
    /// </summary>
    int m_realCoinCount = -1, m_realSaphireCount = -1, m_realXP = -1, m_maxXP = -1;

    UiHUDFriends m_friendsUI;

    /// <summary>
    /// Pending flags: true while a change has been noticed and its wait has not yet run out.
    /// </summary>
    bool m_isXPUpdated = false;
    bool m_isSCUpdated = false;
    bool m_isHCUpdated = false;
    bool m_isLevelUpdated = false;
    
    /// <summary>
    /// Seconds remaining before a pending change is applied. They are decremented by Time.deltaTime
    /// in the UpdateX methods.
    /// </summary>
    float m_xpUpdationWaitTime = 0;
    float m_scUpdationWaitTime = 0;
    float m_hcUpdationWaitTime = 0;

    float m_levelUpdationWaitTime = 0;
    
    Model.FVLevelPropertyData m_currentLevelData;

    /// <summary>
    /// Set by Fade. True means every group was sent to its destination point, and most button
    /// handlers then ignore clicks.
    /// </summary>
    private bool HUDFadedOut = false;
    void Start()
    {

        FVApplication.instance.touchEventSender.Register(this, touchCategory: TouchReceiverCategory.UI);

        pointsSlider.value = 0;

        // Captured once here. MoveGameobject measures both of its positions from timerPos.y.
        xpBarPos = XpBar.transform.localPosition;
        timerPos =  scarecrowTimer.transform.localPosition;

        FVApplication.instance.EventManager.attach(QEventType.UIUpdate, OnEvent);
        FVApplication.instance.EventManager.attach(QEventType.UIAnimation, OnEvent);
    }

    void OnDestroy()
    {
       FVApplication.instance.EventManager.detach(QEventType.UIUpdate, OnEvent);
        FVApplication.instance.EventManager.detach(QEventType.UIAnimation, OnEvent);
    }

    public void Init(Model.FVUserData userdata,
                     UiHUDFriends uiFriendsUI,
                     Action onShopButtonClickedCallback,
                     Action onHelpButtonClickedCallback,
                     Action<bool> onInAppButtonClickedCallback,
                     Action OnMyMarketButtonClicked,
                     Action OnOrderboardButtonClicked,
                     Action OnDealsButtonClicked,
                     Action<string> onGuestUserLoadButtonClicked,
                     Action OnSettingsButtonClicked,
                     Action onNotificationsButtonClicked,
                     Action onRealFarmingButtonClicked,
                     Action onMiniGameButtonClicked,
                     ReturnIntDelegate GetNotificationCountDelegate,
                     Action<bool> onZoomButtonClickedCallback,
                     Action onLeaderBoardButtonClicked,
                     Action onAchievementsButtonClicked,
                     Action onrewardedvideoButtonClicked,
                     Action onsplashvideoButtonClicked)

    {
        // Init may run only once per instance. ReInit exists to swap data and callbacks
        // afterwards.
        QDebug.Assert(!m_isInited);

        m_friendsUI = uiFriendsUI;

        m_OnShopButtonClickedCallback = onShopButtonClickedCallback;
        m_OnHelpButtonClickedCallback = onHelpButtonClickedCallback;
        m_OnInAppButtonClickedCallback = onInAppButtonClickedCallback;
        m_OnOrderboardButtonClickedCallback = OnOrderboardButtonClicked;
        m_onGuestUserLoadBtnClicked = onGuestUserLoadButtonClicked;
        m_OnMyMarketButtonClickedCallback = OnMyMarketButtonClicked;
        m_OnDealsButtonClickedCallback = OnDealsButtonClicked;
        m_OnSettingsButtonClickedCallback = OnSettingsButtonClicked;
        m_OnNotificationsButtonClicked = onNotificationsButtonClicked;
        m_OnRealFarmingButtonClicked = onRealFarmingButtonClicked;
        m_OnMiniGameButtonClicked = onMiniGameButtonClicked;
        m_userdata = userdata;
        this.GetNotificationCountDelegate = GetNotificationCountDelegate;
        m_onZoomButtonClickedCallback = onZoomButtonClickedCallback;
        m_OnAchievementsButtonClickedCallback = onAchievementsButtonClicked;
        m_OnLeaderBoardButtonClickedCallback = onLeaderBoardButtonClicked;
        m_OnrewardedvideoButtonClickedCallback = onrewardedvideoButtonClicked;
        m_OnsplashvideoButtonClickedCallback = onsplashvideoButtonClicked;

        // Must run before UpdateTransitions or PullXpGroup touches m_XPGroup.
        InitializeTransitions();
        ToggleWebButtonSetVisibility(false);
        // Forced level update first: it loads m_currentLevelData, which UpdateXP needs for the XP
        // range, and it forces XP itself. The later forced calls then snap every counter straight
        // to the user's values.
        UpdateLevel(true);
        UpdateXP(true);
        UpdateSC(true);
        UpdateHC(true);
        if (userdata.Avatar != null)
            userDp.sprite = Sprite.Create(userdata.Avatar, new Rect(0.0f, 0.0f, userdata.Avatar.width, userdata.Avatar.height), new Vector2(0.5f, 0.5f));

        m_isInited = true;

        FVApplication.instance.m_session.Uimanager.HighlightIcons(true);
    }

    /// <summary>
    /// Replaces the user data and every callback, but keeps the displayed counters, IsInited, the
    /// avatar and the group lookup. Counters then catch up through the normal delayed path in
    /// Update.
    /// </summary>
    public void ReInit(
            Model.FVUserData userdata,
            UiHUDFriends uiFriendsUI,
            Action onShopButtonClickedCallback,
            Action onHelpButtonClickedCallback,
            Action<bool> onInAppButtonClickedCallback,
            Action OnMyMarketButtonClicked,
            Action OnOrderboardButtonClicked,
            Action OnDealsButtonClicked,
            Action<string> onGuestUserLoadButtonClicked,
            Action OnSettingsButtonClicked,
            Action onNotificationsButtonClicked,
            Action onRealFarmingButtonClicked,
            Action onMiniGameButtonClicked,
            ReturnIntDelegate GetNotificationCountDelegate,
            Action<bool> onZoomButtonClickedCallback,
            Action onLeaderBoardButtonClicked,
            Action onAchievementsButtonClicked,
            Action onrewardedvideoButtonClicked,
            Action onsplashvideoButtonClicked)
    {
        m_friendsUI = uiFriendsUI;

        m_OnShopButtonClickedCallback = onShopButtonClickedCallback;
        m_OnHelpButtonClickedCallback = onHelpButtonClickedCallback;
        m_OnInAppButtonClickedCallback = onInAppButtonClickedCallback;
        m_OnOrderboardButtonClickedCallback = OnOrderboardButtonClicked;
        m_onGuestUserLoadBtnClicked = onGuestUserLoadButtonClicked;
        m_OnMyMarketButtonClickedCallback = OnMyMarketButtonClicked;
        m_OnDealsButtonClickedCallback = OnDealsButtonClicked;
        m_OnSettingsButtonClickedCallback = OnSettingsButtonClicked;
        m_OnNotificationsButtonClicked = onNotificationsButtonClicked;
        m_OnRealFarmingButtonClicked = onRealFarmingButtonClicked;
        m_OnMiniGameButtonClicked = onMiniGameButtonClicked;
        this.GetNotificationCountDelegate = GetNotificationCountDelegate;
        m_onZoomButtonClickedCallback = onZoomButtonClickedCallback;
        m_OnAchievementsButtonClickedCallback = onAchievementsButtonClicked;
        m_OnLeaderBoardButtonClickedCallback = onLeaderBoardButtonClicked;
        m_OnrewardedvideoButtonClickedCallback = onrewardedvideoButtonClicked;
        m_OnsplashvideoButtonClickedCallback = onsplashvideoButtonClicked;

        m_userdata = userdata;

        ToggleWebButtonSetVisibility(false);
    }

    private void ToggleWebButtonSetVisibility(bool show)
    {
        // Requires at least one group. The last group in the array is treated as the web button
        // set.
        m_uiGroups[m_uiGroups.Length - 1].groupObject.gameObject.SetActive(show);
    }

    public override void Show(bool show)
    {
        base.Show(show);
    }

    #region Update

    /// <summary>
    /// The parameter is the wait in seconds before the pending change is applied. Because the wait
    /// is decremented before it is checked, 0 applies on the next Update. Calling this while a
    /// change is already pending shortens or lengthens the remaining wait.
    /// </summary>
    private void StartUpdatingXP(int deltaTime = 0)
    {
        m_isXPUpdated = true;
        m_xpUpdationWaitTime = deltaTime;
    }

    private void StartUpdatingLevel(int deltaTime = 0)
    {
        m_isLevelUpdated = true;
        m_levelUpdationWaitTime = deltaTime;
    }

    private void StartUpdatingSC(int deltaTime = 0)
    {
        m_isSCUpdated = true;
        m_scUpdationWaitTime = deltaTime;
    }

    private void StartUpdatingHC(int deltaTime = 0)
    {
        m_isHCUpdated = true;
        m_hcUpdationWaitTime = deltaTime;
    }

    /// <summary>
    /// Order matters: level runs before XP so that XP is measured against the current level's
    /// range.
    /// </summary>
    public void Update()
    {
        UpdateLevel(false);
        UpdateXP(false);
        UpdateSC(false);
        UpdateHC(false);
        if (m_isScarecrowTimerShown)
        {
            m_scareCrowTimerShownFor -= Time.deltaTime;
            // Recomputed every frame from server time, so the text counts down even though the
            // expiry is fixed.
            double secondsRemaining = ((m_scareCrowProtectionExpiresAt - QServerTime.GetUTC).TotalSeconds);
            int seconds = (int)secondsRemaining;
            // A full bar means 1800 seconds. For example, 900 seconds remaining gives a fill of
            // 0.5.
            scareCrowTimeSlider.fillBar.fillAmount = (float)seconds / 1800;
            scareCrowTimerTxt.text = FVUtilities.GetFullTimeString(seconds);
            if (m_scareCrowTimerShownFor <= 0)
            {
                m_isScarecrowTimerShown = false;
                MoveGameobject(scarecrowTimer, false);
            }
        }

        if (m_isAttackAlertShown)
        {
            m_AttackAlertShownFor -= Time.deltaTime;

            if (m_AttackAlertShownFor <= 0)
            {
                m_isAttackAlertShown = false;
                MoveGameobject(attackAlert, false);
            }
        }

        // Alpha moves at one unit per second between 0.45 and 0.9, so each half of the pulse lasts
        // about 0.45 seconds.
        if (m_isRedAlertShown)
        {
            if (isAtMax)
            {
                redAlert.alpha -= Time.deltaTime;
            }
            else
            {
                redAlert.alpha += Time.deltaTime;
            }

            if (redAlert.alpha <= 0.45f)
            {
                isAtMax = false;
            }
            else if (redAlert.alpha >= 0.9f)
                isAtMax = true;
        }

        UpdateTransitions();

        // Asks the delegate every frame, but the badge is only touched when the count changes.
        if(previousNotificationcount != GetNotificationCountDelegate ())
        {
            previousNotificationcount = GetNotificationCountDelegate ();
            SetNotificationCountOnBadge (previousNotificationcount);
        }
    }

    /// <summary>
    /// Both target heights are measured from the scarecrow timer's starting local Y, whichever
    /// object is moved. Up raises it by its own rect height, and down returns it to that base, over
    /// 0.2 seconds.
    /// </summary>
    void MoveGameobject(GameObject obj, bool up)
    {
        RectTransform objTransform = obj.GetComponent <RectTransform>();
        float amountToMove = objTransform.rect.height;

        if (up)
            LeanTween.moveLocalY(obj, timerPos.y + amountToMove, 0.2f);
        else
            LeanTween.moveLocalY(obj, timerPos.y, 0.2f);
    }

    /// <summary>
    /// A level change waits 10 seconds before it is shown, unless a LEVEL_UPDATE event shortens the
    /// wait to 1 second or force applies it at once.
    /// </summary>
    private void UpdateLevel(bool force)
    {
        if (m_prevLevel != m_userdata.Level && !m_isLevelUpdated)
        {
            m_isLevelUpdated = true;
            m_levelUpdationWaitTime = 10.0f;
        }

        if (m_isLevelUpdated || force)
        {
            m_levelUpdationWaitTime -= Time.deltaTime;

            if (m_levelUpdationWaitTime < 0 || force)
            {
                m_isLevelUpdated = false;

                if (m_prevLevel != m_userdata.Level || force)
                {
                    m_levelNumberTxt.text = m_userdata.Level.ToString();

                    // Indexed directly by level number, so the server data must contain an entry
                    // for every level the user can reach.
                    m_currentLevelData = FVApplication.instance.m_references.m_serverData.LevelPropertyData[m_userdata.Level];
                    // Forces XP so the bar is redrawn against the new level's MinXP and MaxXP
                    // right away.
                    UpdateXP(true);
                    if (m_prevLevel != -1)
                    {


                        // The popup and the new-level event fire only when a previous level had
                        // been displayed, not on the first forced display from Init.
                        FVApplication.instance.m_references.m_uiCanvas.GetComponent<FVUiManager>().ShowLevelUpPopup (m_userdata.Level);

                        FVDelegatesAndEvents.OnNewLevelReached(m_userdata.Level);
                    }
                    m_prevLevel = m_userdata.Level;
                }
            }
        }
    }

    /// <summary>
    /// Noticed XP changes wait 5 seconds, then the displayed value animates toward m_realXP. The
    /// animation part runs every frame regardless of the wait, as long as the displayed value lags
    /// the target.
    /// </summary>
    private void UpdateXP(bool force)
    {
        if (m_prevXP != m_userdata.XP && !m_isXPUpdated)
        {
            m_isXPUpdated = true;
            m_xpUpdationWaitTime = 5.0f;
        }
        if (m_isXPUpdated || force)
        {
            m_xpUpdationWaitTime -= Time.deltaTime;
            if (m_xpUpdationWaitTime < 0 || force)
            {
                m_isXPUpdated = false;

                if (m_prevXP != m_userdata.XP || force)
                {
                    // A zero or negative XP range would divide by zero in the slider math. The
                    // method then returns before the target or the display is updated.
                    if (m_currentLevelData.MaxXP - m_currentLevelData.MinXP <= 0)
                    {

                        return;
                    }

                    m_maxXP = m_currentLevelData.MaxXP;

                    m_realXP = m_userdata.XP;
                    m_lerpTimerForXP = 0;
                }
            }
        }

        if (m_realXP != m_prevXP || force)
        {
            if (force)
            {
                // Forcing sets the timer to 1 before the delta is added, so Lerp's clamped t
                // reaches 1 and the value snaps to the target in one call.
                m_lerpTimerForXP = 1;
            }
            m_lerpTimerForXP += Time.deltaTime;
            // Lerps from the current displayed value each frame, so progress compounds, and the
            // int cast truncates. Example: from 0 toward 100 with frames of 0.1 seconds, t=0.1
            // gives 10, then t=0.2 gives (int)(10+90*0.2)=28, and so on until t≥1 snaps to 100.
            m_prevXP = (int)Mathf.Lerp(m_prevXP, m_realXP, m_lerpTimerForXP);
            if (m_lerpTimerForXP >= 1)
            {
                m_prevXP = m_realXP;
            }
            // Fraction of the level range. For example, with MinXP 100, MaxXP 199 and displayed XP
            // 150, the value is 50/99, about 0.505.
            pointsSlider.value = ((float)m_prevXP - m_currentLevelData.MinXP) / ((float)m_currentLevelData.MaxXP - m_currentLevelData.MinXP);

            // The text denominator is MaxXP+1-MinXP, 100 in the example above. Once displayed XP
            // passes MaxXP+1, the text is clamped to "100/100" instead of showing overflow.
            if (m_prevXP - m_currentLevelData.MinXP > (m_currentLevelData.MaxXP+1) - m_currentLevelData.MinXP)
            {
                m_xpTxt.text = ((m_currentLevelData.MaxXP + 1) - m_currentLevelData.MinXP).ToString() + "/" + ((m_currentLevelData.MaxXP + 1) - m_currentLevelData.MinXP).ToString();
            }
            else
            {
                m_xpTxt.text = ((m_prevXP - m_currentLevelData.MinXP)).ToString() + "/" + ((m_currentLevelData.MaxXP + 1) - m_currentLevelData.MinXP).ToString();
            }

            if (m_prevXP > m_maxXP)
            {
                // The displayed XP has passed the level's MaxXP. This raises LEVEL_UPDATE, which
                // this class also handles in OnEvent by pulling the XP group and arming a 1-second
                // level refresh. It repeats on each animating frame until the value settles.
                FVApplication.instance.EventManager.raiseSync(new QIEvent(QEventType.UIAnimation, UIAnimationSubtype.LEVEL_UPDATE));
            }
        }
    }

    private void UpdateSC(bool force)
    {
        // The trigger compares the target with the user's coins, so a change arms the 5-second
        // wait only once. When the wait expires, the target is taken and the lerp restarts from 0.
        if (m_realCoinCount != m_userdata.Currency_SC && !m_isSCUpdated)
        {
            m_isSCUpdated = true;
            m_scUpdationWaitTime = 5.0f;
        }
        if (m_isSCUpdated || force)
        {
            m_scUpdationWaitTime -= Time.deltaTime;
            if (m_scUpdationWaitTime < 0 || force)
            {
                m_isSCUpdated = false;
                m_realCoinCount = m_userdata.Currency_SC;
                m_lerpTimerForCoins = 0;
            }
        }

        if (m_realCoinCount != m_prevCoinCount || force)
        {

            if (force)
            {
                m_lerpTimerForCoins = 1;
            }
            m_lerpTimerForCoins += Time.deltaTime;
            m_prevCoinCount = (int)Mathf.Lerp(m_prevCoinCount, m_realCoinCount, m_lerpTimerForCoins);

            m_coinCountTxt.text = m_prevCoinCount.ToString();
        }
    }

    private void UpdateHC(bool force)
    {
        // Here the trigger compares the displayed count with the user's value, so it can re-arm
        // while the displayed sapphire count is still animating.
        if (m_prevSaphireCount != m_userdata.Currency_HC && !m_isHCUpdated)
        {
            m_isHCUpdated = true;
            m_hcUpdationWaitTime = 5.0f;
        }
        if (m_isHCUpdated || force)
        {
            m_hcUpdationWaitTime -= Time.deltaTime;
            if (m_hcUpdationWaitTime < 0 || force)
            {
                m_isHCUpdated = false;
                m_realSaphireCount = m_userdata.Currency_HC;
                m_lerpTimerForSapphires = 0;
            }
        }

        if (m_realSaphireCount != m_prevSaphireCount || force)
        {
            if (force)
            {
                m_lerpTimerForSapphires = 1;
            }
            m_lerpTimerForSapphires += Time.deltaTime;
            // Same compounding, truncating lerp as XP, with the same snap on force. There is no
            // final snap, so the count relies on Lerp reaching the target at t=1.
            m_prevSaphireCount = (int)Mathf.Lerp(m_prevSaphireCount, m_realSaphireCount, m_lerpTimerForSapphires);

            m_saphiresCountTxt.text = m_prevSaphireCount.ToString();
        }
    }
    #endregion

    bool m_anybuttonClicked = false;

    /// <summary>
    /// Clears the click flag once per frame, so the touch handlers only consume touches in the
    /// frame a HUD button was pressed.
    /// </summary>
    public void LateUpdate()
    {
        m_anybuttonClicked = false;
    }

    public void SetNotificationCountOnBadge(int count = 0)
    {
        // The badge is hidden for zero or negative counts, but its text is always refreshed.
        notificationBadgeGrp.SetActive(count > 0);
        notificationBadgeNumber.text = count.ToString();
    }

    #region Groups Transitions

    /// <summary>
    /// Serialized on each UIGroup to identify it. GetUIGroup matches on this value.
    /// </summary>
    public enum UiGroupName
    {
        LEFT_TOP = 0,
        LEFT_BOTTOM = 1,
        RIGHT_TOP   = 2,
        RIGHT_BOTTOM = 3,
        POINTS_SCORE = 4,
        SCARE_CROW = 5,
        RIGHT_MIDDLE = 6,
    }

    [System.Serializable]
    public class UIGroup
    {
        [SerializeField]
        UiGroupName name;

        [SerializeField]
        public Transform groupObject;
        [SerializeField]
        Transform sourcePoint;

        [SerializeField]
        Transform destinationPoint;

        bool isAtDestinationPoint = false;

        enum eTransition
        {
            NO_TRANSITION,
            TRANSITION_SOURCE_TO_DEST,
            TRANSITION_DEST_TO_SOURCE,
        }

        eTransition transitionInfo = eTransition.NO_TRANSITION;

       public UiGroupName Name { get { return name; } }

        /// <summary>
        /// Ignored when already heading to the destination, or when resting there. A request made
        /// while the group is returning to its source starts a new tween toward the destination
        /// from wherever it is.
        /// </summary>
        public void GoToDestination(float time)
        {
            if (transitionInfo == eTransition.TRANSITION_SOURCE_TO_DEST)
            {
                //Already On its way.
                return;
            }

            if (isAtDestinationPoint == true &&  transitionInfo == eTransition.NO_TRANSITION)
            {
                return;
            }

            
            transitionInfo = eTransition.TRANSITION_SOURCE_TO_DEST;

            LeanTween.move(groupObject.gameObject, destinationPoint.position, time).setOnComplete(OnComplete);
        }


        /// <summary>
        /// Mirror of GoToDestination: ignored when already heading to the source, or when resting
        /// there.
        /// </summary>
        public void GoToSource(float time)
        {
            if (transitionInfo == eTransition.TRANSITION_DEST_TO_SOURCE)
            {
                //Already On its way.

                return;
            }

            if (isAtDestinationPoint == false && transitionInfo == eTransition.NO_TRANSITION)
            {
                return;
            }

            transitionInfo = eTransition.TRANSITION_DEST_TO_SOURCE;

            LeanTween.move(groupObject.gameObject, sourcePoint.position, time).setOnComplete(OnComplete);
           
        }

        /// <summary>
        /// Tween completion callback. It records the resting position from the direction that was
        /// in progress, then marks the group idle.
        /// </summary>
        void OnComplete()
        {
            QDebug.Assert(!(transitionInfo == eTransition.NO_TRANSITION));


            if (transitionInfo == eTransition.TRANSITION_DEST_TO_SOURCE)
            {
                isAtDestinationPoint = false;
            }

            if (transitionInfo == eTransition.TRANSITION_SOURCE_TO_DEST)
            {
                isAtDestinationPoint = true;
            }

            transitionInfo = eTransition.NO_TRANSITION;
        }
    }


    /// <summary>
    /// Linear search that returns the first group with the given name, or null if none matches.
    /// </summary>
    UIGroup GetUIGroup(UiGroupName name)
    {
        for(int i = 0; i < m_uiGroups.Length ; i++)
        {
            if (m_uiGroups[i].Name == name)
                return m_uiGroups[i];
        }

        return null;
    }

    /// <summary>
    /// Runs its lookup only while m_XPGroup is unset, so repeated calls keep the first match.
    /// </summary>
    void InitializeTransitions ()
    {
        if (m_XPGroup == null)
        {
            m_XPGroup = GetUIGroup(UiUserHUDOptions.UiGroupName.POINTS_SCORE);
            QDebug.Assert(!(m_XPGroup == null));
        }
    }

    /// <summary>
    /// Sends every group to its destination (true) or back to its source (false) over 0.2 seconds.
    /// The HUD counts as hidden whenever the last call passed true.
    /// </summary>
    public void Fade (bool toDestination)
    {
        for(int i = 0 ; i < m_uiGroups.Length ; i++)
        {
            if (toDestination)
            {
                m_uiGroups[i].GoToDestination(0.2f);
            }else
            {
                m_uiGroups[i].GoToSource(0.2f);
            }
        }
        HUDFadedOut = toDestination;
    }

    public bool IsHUDHidden { get { return HUDFadedOut; } }

    float dragXPBarTemporarilyTime = -1;
    float dragCoinsGroupTemporarilyTime = -1;

    /// <summary>
    /// Timer-backed flag: setting true starts a 3-second window, setting false stores -1, and
    /// reading returns whether the timer is still at or above 0.
    /// </summary>
    bool dragXPBarTemporarily
    {
        get
        {
            return dragXPBarTemporarilyTime >= 0;
        }

        set
        {
            if (value == true)
            {
                dragXPBarTemporarilyTime = 3.0f;
            }else
            {
                dragXPBarTemporarilyTime = -1;
            }

            
        }
    }


    bool dragCoinsGroupTemporarily
    {
        get
        {

            return dragCoinsGroupTemporarilyTime >= 0;
        }

        set
        {
            if (value == true)
            {
                dragCoinsGroupTemporarilyTime = 3.0f;
            }
            else
            {
                dragCoinsGroupTemporarilyTime = -1;
            }


        }
    }


    /// <summary>
    /// Ends a temporary XP bar reveal. If the HUD is not hidden, the group is kept at its source
    /// and the flag clears at once. If the HUD is hidden, the group goes back to its destination
    /// after the 3-second window runs out.
    /// </summary>
    void UpdateTransitions()
    {
        if (dragXPBarTemporarily)
        {
            dragXPBarTemporarilyTime -= Time.deltaTime;

            if(!HUDFadedOut)
            {
                m_XPGroup.GoToSource(0.2f);

                dragXPBarTemporarily = false;

            }
            else if(dragXPBarTemporarilyTime < 0)
            {
                m_XPGroup.GoToDestination(0.2f);
                dragXPBarTemporarily = false;
            }
        }
    }

    /// <summary>
    /// Slides the XP group to its source over 0.5 seconds and starts the 3-second window that
    /// UpdateTransitions uses to send it back while the HUD is hidden.
    /// </summary>
    void PullXpGroup()
    {
        dragXPBarTemporarily = true;

        m_XPGroup.GoToSource(0.5f);
        
    }

    void PullCoinsGroup()
    {
    }

    #endregion

    #region IQEventRecv REGION
    /// <summary>
    /// UIUpdate events only pull HUD groups. UIAnimation events also arm a counter refresh through
    /// the StartUpdating helpers, which replace the usual 5 or 10 second wait with 0 seconds, or 1
    /// second for level. Any subtype not listed here trips an assert.
    /// </summary>
    public void OnEvent(QIEvent evnt)
    {
        QDebug.Assert(!(evnt == null));

        if (evnt.GetTypeInInt() == QEventType.UIUpdate)
        {
            if (evnt.subType == (int)UIUpdateSubtype.HUD_XP_DOWN)
            {
                PullXpGroup();
            }

            else if (evnt.subType == (int)UIUpdateSubtype.HUD_XP_UP)
            {
                PullXpGroup();
            }

            else if (evnt.subType == (int)UIUpdateSubtype.HUD_SC_DOWN)
            {
                PullCoinsGroup();
            }

            else if (evnt.subType == (int)UIUpdateSubtype.HUD_SC_UP)
            {
                PullCoinsGroup();
            }
            else
            {
                QDebug.Assert(false);
            }
        }

        else if (evnt.GetTypeInInt() == QEventType.UIAnimation)
        {
            switch ((UIAnimationSubtype)evnt.subType)
            {
                case (UIAnimationSubtype.HARD_CURRENCY_UPDATE):
                    {
                        PullCoinsGroup();
                        StartUpdatingSC(0);
                    }
                    break;

                case (UIAnimationSubtype.SOFT_CURRENCY_UPDATE):
                    {
                        PullCoinsGroup();
                        StartUpdatingHC(0);
                    }
                    break;

                case (UIAnimationSubtype.XP_UPDATE):
                    {
                        PullXpGroup();
                        StartUpdatingXP (0);
                     }
                    break ;

                case (UIAnimationSubtype.LEVEL_UPDATE):
                    {
                        PullXpGroup();
                        StartUpdatingLevel(1);
                    }
                    break;

                default:
                    QDebug.Assert(false);
                    break;
            }
        }
    }

    #endregion

    #region Callbacks

    public void OnShopButtonClicked()
    {
        // While the HUD is hidden, its buttons do nothing, play no sound and leave the click flag
        // unset.
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnShopButtonClickedCallback != null)
        {
            m_OnShopButtonClickedCallback();
        }
        m_anybuttonClicked = true;
    }

    public void OnLeaderBoardButtonClicked()
    {
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnLeaderBoardButtonClickedCallback != null)
        {
            m_OnLeaderBoardButtonClickedCallback();
        }
        m_anybuttonClicked = true;
    }
    public void OnrewardedButtonClicked()
    {
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnrewardedvideoButtonClickedCallback != null)
        {
            m_OnrewardedvideoButtonClickedCallback();
        }
        m_anybuttonClicked = true;
    }
    public void OnsplashButtonClicked()
    {
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnsplashvideoButtonClickedCallback != null)
        {
            m_OnsplashvideoButtonClickedCallback();
        }
        m_anybuttonClicked = true;
    }

    public void OnAchievementsButtonClicked()
    {
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnAchievementsButtonClickedCallback != null)
        {
            m_OnAchievementsButtonClickedCallback();
        }
        m_anybuttonClicked = true;
    }

    public void OnHelpButtonClicked()
    {
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnHelpButtonClickedCallback != null)
        {
            m_OnHelpButtonClickedCallback();
        }
        m_anybuttonClicked = true;
    }

    public void OnNotificationsButtonClicked()
    {
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnNotificationsButtonClicked != null)
        {
            m_OnNotificationsButtonClicked();
        }
        m_anybuttonClicked = true;
    }

    public void OnInAppButtonClicked(bool isSapphires = false)
    {
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnInAppButtonClickedCallback != null)
        {
            m_OnInAppButtonClickedCallback(isSapphires);
        }
        m_anybuttonClicked = true;
    }

    public void OnRealFarmingButtonClicked()
    {
        // Unlike most handlers, this one and the mini-game handler do not check IsHUDHidden.
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnRealFarmingButtonClicked != null)
        {
            m_OnRealFarmingButtonClicked();
        }
        m_anybuttonClicked = true;
    }

    public void OnMiniGameButtonClicked()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnMiniGameButtonClicked != null)
        {
            m_OnMiniGameButtonClicked();
        }
        m_anybuttonClicked = true;
    }

    /// <summary>
    /// Does not check IsHUDHidden and does not set m_anybuttonClicked, so touches in the same frame
    /// are not consumed.
    /// </summary>
    public void OnZoomButtonClicked(bool zoomin)
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_onZoomButtonClickedCallback != null)
        {
            m_onZoomButtonClickedCallback(zoomin);
        }
    }

    public void SetFullscreen(bool isFullscreen)
    {
        // Uses Unity's Screen.fullScreen property.
        Screen.fullScreen = isFullscreen;
    }

    public void OnLoadMapButtonClicked()
    {
        if (IsHUDHidden)
            return;

        // The guest load callback is invoked only when the input field exists and holds text. No
        // tap sound is played.
        if (m_userID != null && !String.IsNullOrEmpty(m_userID.text))
            m_onGuestUserLoadBtnClicked(m_userID.text);

        m_anybuttonClicked = true;
    }

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        // When a HUD button was clicked this frame, the touch is marked as used.
        if (m_anybuttonClicked)
            touchData.SetAsUsed();
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (m_anybuttonClicked)
            touchData.SetAsUsed();
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (m_anybuttonClicked)
            touchData.SetAsUsed();
    }

    public void OnMyMarketButtonClicked()
    {
    }

    public void OnDealsButtonClicked()
    {
    }

    public void OnSettingsButtonClicked()
    {
        if (IsHUDHidden)
            return;

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (m_OnSettingsButtonClickedCallback != null)
            m_OnSettingsButtonClickedCallback();
        m_anybuttonClicked = true;
    }

    #endregion

    #region ScarecrowTimer

    /// <summary>
    /// Slides the timer up and restarts its 5-second display window, so calling it again while it
    /// is shown extends the display.
    /// </summary>
    public void ShowScareCrowTimer(System.DateTime expiresAtUTC)
    {
        MoveGameobject(scarecrowTimer, true);
        m_scareCrowTimerShownFor = 5;
        m_isScarecrowTimerShown = true;
        m_scareCrowProtectionExpiresAt = expiresAtUTC;
    }
    #endregion

    /// <summary>
    /// Turns the pulsing red alert and the attack text on or off together. On start, the text
    /// bounces in over 1 second after a 0.3-second delay, holds for a further 1.5 seconds, bounces
    /// out over 1 second and is then hidden, about 3.8 seconds in all.
    /// </summary>
    public void OnCaterpillarAttackStarted(bool started)
    {
        m_isRedAlertShown = started;
        redAlert.gameObject.SetActive(started);

        AttackTxtImg.SetActive(started);
        if(started)
        {           
            LeanTween.scale(AttackTxtImg, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutBounce).setDelay(0.3f).setOnComplete(() =>
            {
                LeanTween.scale(AttackTxtImg, Vector3.zero, 1.0f).setEase(LeanTweenType.easeInBounce).setDelay(1.5f).setOnComplete(()=>{
                    AttackTxtImg.SetActive(false);
                });
            });
        }
    }
}
