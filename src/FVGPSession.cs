/*
 * Runs the main farm gameplay session. It loads the player's data, static assets, map, camera, UI
 * and the farm being viewed step by step, then drives them every frame and reacts to login, barn,
 * notification, level-up and error events. LoadUpdate works as a state machine that does one step
 * per call and returns false until every piece exists. Update does nothing while the first load is
 * pending, and during a later profile switch it routes back into LoadUpdate. The caterpillar code
 * asks the server for the attack state, starts main or mini attacks after prompts, applies
 * mini-attack losses to the inventory locally, and reports or closes attacks through service
 * calls, with PlayerPrefs keys recording the first attack and any unfinished mini attack.
 */
using Delegates;
using Model;
using Q;
using Q.Game;
using View;
using NSGameWeekend;
using sAstar;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using ChartboostSDK;
using AdColony;

/// <summary>
/// Acts both as the active session and as a receiver of application events; most members assume
/// LoadUpdate has finished, because the map, camera, UI manager and user session are created only
/// there.
/// </summary>
public class FVGPSession : ISession, QIEventRecv
{
    //----STATIC DATA

    private bool m_loading = true;
    /// <summary>
    /// True while a profile switch started by LoadMapForUser is in progress; Update then calls
    /// LoadUpdate instead of UpdateInternal until the switch completes.
    /// </summary>
    private bool m_userProfileLoading;
    private FVGridSettings m_gridSettings;
    private FVCameraSettings m_cameraSettings ;
    private FVPlacableUnitDataList m_placableUnitList ;
    private FVProductDataList m_productDataList ;
    private FVStorageUnitData m_storageData ;
    private UiTutorialManager m_tutorialManager;
    private TutorialProperties m_tutorialProperties;

    /// <summary>
    /// Loaded in LoadUpdate and handed to FVCaterpillarManager.Init; it has no accessor and is
    /// unloaded in DeInit.
    /// </summary>
    private FVCaterpillarGameData m_caterpillarData;

    //----VIEWS
    private FVMap m_map;
    private FreeFlowCamera m_camera;
    private FVUiManager m_FVUiManager;

    //----REGION-BASED-DATA
    private bool m_userRelatedPostInitCompleted;
    /// <summary>
    /// Set once after the grid's map-region post-init. Nothing here clears it, so that step runs
    /// only during the first load and not on later profile switches.
    /// </summary>
    private bool m_mapRelatedPostInitCompleted;

    //----USER-RELATED DATA
    private FVUserSession m_userSession;

    private FVOrdersSettings m_ordersSettings;
    private SocialController m_socialController;

    private FVCaterpillarManager m_caterpillarManager;
    private FVGameWeekendManager m_gameWeekendManager;
    /// <summary>
    /// Created with the session so UpdateInternal can tick it every frame, even before any profile
    /// has loaded.
    /// </summary>
    private NotificationGetRoutine notificationRoutine = new NotificationGetRoutine();
    /// <summary>
    /// Body text of the popup that CheckForFirstAttack shows before the first caterpillar attack
    /// the player ever sees.
    /// </summary>
    string message = "The farm is under attack from the caterpillars ! Tap to kill them or place a scarecrow from the shop to protect the farm." ;
    PathFinder pathFinder;

    /// <summary>
    /// Seconds of normal per-frame updating that LoadUpdate runs after post-init before it hides
    /// the loading screen; LoadMapForUser resets it to 2 for each load.
    /// </summary>
    private float m_loadDelay;
    /// <summary>
    /// Reset by every LoadMapForUser call, so the adapter PostInit and camera enabling run again
    /// for each profile that is loaded.
    /// </summary>
    private bool m_postInitCompleted;
    /// <summary>
    /// Never reset in the shown code, so the silent Google re-login and email attach run at most
    /// once per session.
    /// </summary>
    private bool m_postLoadDone;

    /// <summary>
    /// Called by LoadMiniGame to hand control to a different session type.
    /// </summary>
    Action<FVApplication.eSessionTypes, object> switchSessionCallback;


    /// <summary>
    /// Registers ad SDKs and all event handlers. The whole load is left to LoadUpdate, and touch
    /// input stays paused until it finishes.
    /// </summary>
    public FVGPSession(Action<FVApplication.eSessionTypes, object> switchSessionCallback)
    {
        //unity ad
        var gameId = "YOUR_UNITY_ADS_GAME_ID";
        // Unity Ads is initialised with testMode set to true.
        Advertisement.Initialize(gameId, testMode: true);

       //AdColony
        var appID = "YOUR_ADCOLONY_APP_ID";
        var zoneID = "YOUR_ADCOLONY_ZONE_ID";
        AppOptions appOptions = new AppOptions();
        appOptions.AdOrientation = AdOrientationType.AdColonyOrientationLandscape;
        string[] allZoneIds = { zoneID };
        // AdColony is configured with a single zone; the same zone ID is requested later by the
        // level-up interstitial rotation.
        AdColony.Ads.Configure (appID, null, allZoneIds);

        this.switchSessionCallback = switchSessionCallback;
        // Touch input stays off until LoadUpdate reaches its final step, where it is resumed.
        FVApplication.instance.touchEventSender.PauseTouchEvents(true);

        // These subscriptions are undone in DeInit, except the error observer, which is replaced
        // by a setter rather than added.
        FVDelegatesAndEvents.OnProductCollected_Event += OnProductCollected;
        FVDelegatesAndEvents.SetErrorMessageObserver(OnErrorOccurred);
        FVDelegatesAndEvents.OnNewLevelReached_Event += OnLevelReached;
        FVApplication.instance.EventManager.attach(FVEventTypes.FB_AND_GOOGLE, OnEvent);
        FVApplication.instance.EventManager.attach(FVEventTypes.BARN, OnEvent);
        FVApplication.instance.EventManager.attach(FVEventTypes.NOTIFICATIONS, OnNewNotification); 
        FVApplication.instance.OnApplicationPaused += OnApplicationPause;

        
    }

   
    #region ACCESORS

    /// <summary>
    /// True from construction until the first complete pass of LoadUpdate; later profile switches
    /// do not set it again.
    /// </summary>
    public bool IsLoading { get { return m_loading; } }

    public FVGridSettings GridSettings
    {
        get { return m_gridSettings; }
    }

    public FVCameraSettings CameraSettings
    {
        get { return m_cameraSettings; }
    }

    public FVPlacableUnitDataList PlacableUnitList
    {
        get { return m_placableUnitList; }
    }

    public FVProductDataList ProductDataList
    {
        get { return m_productDataList; }
    }

    public FVStorageUnitData storageData
    {
        get { return m_storageData; }
    }

    public UiTutorialManager tutorialManager
    {
        get { return m_tutorialManager; }
    }

    public TutorialProperties tutorialProperties
    {
        get { return m_tutorialProperties; }
    }

    public FVMap Map
    {
        get { return m_map; }
    }

    public FreeFlowCamera camera
    {
        get { return m_camera; }
    }

    /// <summary>
    /// Returns the same field as camera.
    /// </summary>
    public FreeFlowCamera m_Camera
    {
        get { return m_camera; }
    }

    public FVUiManager Uimanager { get { return m_FVUiManager; } }

    /// <summary>
    /// Always the local player's adapter, built from the stored USER_ID. It is shared with the user
    /// session only when that session shows the player's own farm.
    /// </summary>
    public FVPlayerDataAdapter m_myPlayerDataAdapter { get; private set; }

    public FVUserSession userSession { get { return m_userSession; } }

    public FVOrdersSettings ordersSettings { get { return m_ordersSettings; } }

    public SocialController SocialController { get { return m_socialController; } }

    public FVGameWeekendManager GameWeekendManager { get { return m_gameWeekendManager; } }

    public PathFinder PathFinder { get { return pathFinder; } }

    public NotificationGetRoutine NotificationRoutine { get {  return notificationRoutine;}}

    #endregion ACCESORS

    #region CORE

    /// <summary>
    /// Reverses the constructor's subscriptions and unloads each data asset that LoadUpdate loaded.
    /// The null checks allow DeInit to be called after a partial load.
    /// </summary>
    public override void DeInit()
    {
        base.DeInit(); 

        FVDelegatesAndEvents.OnProductCollected_Event -= OnProductCollected;
        FVDelegatesAndEvents.OnNewLevelReached_Event -= OnLevelReached;
        FVApplication.instance.EventManager.detach(FVEventTypes.FB_AND_GOOGLE, OnEvent);
        FVApplication.instance.EventManager.detach(FVEventTypes.BARN, OnEvent);
        FVApplication.instance.EventManager.detach(FVEventTypes.NOTIFICATIONS, OnNewNotification);

        // These assets came from Resources.Load in LoadUpdate, so they are released with
        // Resources.UnloadAsset. An asset is only skipped if its load step never ran.
        if (m_gridSettings != null)
        {
            Resources.UnloadAsset(m_gridSettings);
        }
        if (m_cameraSettings != null)
        {
            Resources.UnloadAsset(m_cameraSettings);
        }
        if (m_productDataList != null)
        {
            Resources.UnloadAsset(m_productDataList);
        }
        if (m_storageData != null)
        {
            Resources.UnloadAsset(m_storageData);
        }
        if (m_caterpillarData != null)
        {
            Resources.UnloadAsset(m_caterpillarData);
        }
        if (m_placableUnitList != null)
        {
            Resources.UnloadAsset(m_placableUnitList);
        }
        // Any text-to-speech still playing is stopped when the session ends.
        FVApplication.instance.OnApplicationPaused -= OnApplicationPause;
        EasyTTSUtil.StopSpeech();
    }

    /// <summary>
    /// Stops speech when the application is paused; resuming does not restart it.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            EasyTTSUtil.StopSpeech();
        }
    }

    /// <summary>
    /// Stops music, effects and voice audio, then hides the UI, the map root and any caterpillars.
    /// Resume shows them again but does not restart audio.
    /// </summary>
    public override void Pause()
    {
        base.Pause();
        
		FVApplication.instance.m_audioManager.Stop (eAudioType.MUSIC);
		FVApplication.instance.m_audioManager.Stop (eAudioType.SFX);
		FVApplication.instance.m_audioManager.Stop (eAudioType.VO);
        if (Uimanager != null)
        {
            Uimanager.Enable(false);
        }
        m_map.EnableRoot(false);
        if (m_caterpillarManager != null)
        {
            m_caterpillarManager.EnableRoot(false);
        }
    }

    /// <summary>
    /// Re-enables what Pause hid. The UI manager and the caterpillar manager are checked because
    /// they are created late in LoadUpdate.
    /// </summary>
    public override void Resume()
    {
        base.Resume();
        if (Uimanager != null)
        {
            Uimanager.Enable(true);
        }
        m_map.EnableRoot(true);
        if (m_caterpillarManager != null)
        {
            m_caterpillarManager.EnableRoot(true);
        }
    }

    /// <summary>
    /// Per-frame entry. It must only run once LoadUpdate has completed the first load. After that
    /// it either advances the game or, during a profile switch, continues loading.
    /// </summary>
    public override void Update()
    {
        base.Update();
        // During the initial load only the assert fires and nothing is updated.
        if (m_loading)
        {
            QDebug.Assert(false, string.Empty);
            return;
        }
        // A profile switch reuses LoadUpdate; its return value is ignored here because the flags
        // it clears switch this branch back on the next frame.
        if (!m_userProfileLoading)
        {
            UpdateInternal();
        }
        else
        {
            LoadUpdate();
        }
    }

    /// <summary>
    /// Ticks the map and camera unconditionally. The optional parts are null-checked because
    /// LoadUpdate creates them in stages and also calls this method during its closing delay.
    /// </summary>
    private void UpdateInternal()
    {
        m_map.Update();
        m_camera.Update();
        if (m_userSession != null)
        {
            m_userSession.Update();
        }
        if (m_caterpillarManager != null)
        {
            m_caterpillarManager.Update();
        }
        if (m_gameWeekendManager != null)
        {
            m_gameWeekendManager.Update();

        }
        if (notificationRoutine != null)
        {
            notificationRoutine.Update();
        }
        if (m_socialController != null)
        {
            m_socialController.Update();
        }
    }

    /// <summary>
    /// Reloads the local player's farm. Passing true drops the player data adapter, so LoadUpdate
    /// fetches every piece of player data from the server again.
    /// </summary>
    public void LoadMyMap(bool completeLoad = false)
    {
        if (completeLoad)
        {
            m_myPlayerDataAdapter = null;
        }

        // The market UI is never opened automatically when returning to the player's own farm.
        LoadMapForUser(PlayerPrefs.GetString("USER_ID"),false);
    }

    /// <summary>
    /// Visiting is refused while either a main attack or a mini attack is running.
    /// </summary>
    public void LoadOthersMap(string userID, bool loadMarketUIImmediately)
    {

        if (IsCaterpillarAttackGoingOn(true))
        {
            ShowNormalOKPopup("Cannot visit friends' farms when a caterpillar attack is going on !!",null);
            return;
        }

        LoadMapForUser(userID, loadMarketUIImmediately);
    }

    /// <summary>
    /// Only records what to load and raises the loading flags. The old user session is torn down
    /// later inside LoadUpdate, once it is not busy.
    /// </summary>
    public void LoadMapForUser(string userID,bool loadMarketUIImmediately)
    {
        if (m_userSession != null)
        {
            QDebug.LogWarning("Deleting previous user data with ID :" + m_userSession.UserID + " which is me ?:" + m_userSession.IsThisMe);
        }
        m_profileToLoad = userID;
        m_loadMarketUIImmediatelyAfterProfile = loadMarketUIImmediately;
        m_userProfileLoading = true;
        // With these values the next load runs 2 seconds of live updates behind the loading screen
        // and repeats the post-init step.
        m_loadDelay = 2f;
        m_postInitCompleted = false;

        // Any running caterpillar attack is stopped before the farm changes, and particles are
        // cleared.
        if (m_caterpillarManager != null)
        {
            m_caterpillarManager.StopCatepillarAttackIfAny();
        }
        FVApplication.instance.particleManager.Reset();
        FVApplication.instance.EnableLoadingScreen(true);

    }

	/// <summary>
	/// Control passes to the mini-game session through the callback; this session does not wait for
	/// a result.
	/// </summary>
	public void LoadMiniGame(UiMiniGamePopup.MiniGameInfo info)
	{
		switchSessionCallback(FVApplication.eSessionTypes.MiniGames, info);
	}

    /// <summary>
    /// Target user ID for the next LoadUpdate pass; LoadUpdate compares it with the current
    /// session's UserID to decide whether to rebuild that session.
    /// </summary>
    private string m_profileToLoad;
    private bool m_loadMarketUIImmediatelyAfterProfile;
    /// <summary>
    /// Set when caterpillar code stops the background music, so CaterpillarAdCompleted knows to
    /// restart it.
    /// </summary>
    private bool isBGStopped = false;
    /// <summary>
    /// Held from the moment a mini-attack prompt is triggered until the player answers it, so the
    /// timer callback cannot queue a second prompt.
    /// </summary>
    private bool caterpillarLock = false;
    /// <summary>
    /// Remembers that a barn warning was already shown, so the "almost full" heads-up appears once
    /// per rise above 80 percent.
    /// </summary>
    private bool m_isBarnFullMessageShown = false;

    #endregion CORE

    #region Caterpillar defence completeion popup

    /// <summary>
    /// The response is handled by OnGetCaterpillarStatusServiceCallCompleted, which may start,
    /// resolve or clean up an attack.
    /// </summary>
    private void CheckCaterpillarAttackStatus()
    {
        FVApplication.instance.m_serviceCallManager.GetCaterpillarAttackStatus(OnGetCaterpillarStatusServiceCallCompleted);        
    }

    /// <summary>
    /// The answer is shown only if it contains a question; see
    /// OnDailyQuestionGetRequestionCompleted.
    /// </summary>
    private void CheckForDailyQuestion()
    {
        FVApplication.instance.m_serviceCallManager.GetDailyQuestion(OnDailyQuestionGetRequestionCompleted);
    }

    /// <summary>
    /// Returns false before the caterpillar manager exists. By default only main attacks count;
    /// passing true also counts mini attacks.
    /// </summary>
    public bool IsCaterpillarAttackGoingOn(bool includeMiniAttack = false)
    {
        if(m_caterpillarManager == null)
        {
            return false;
        }
        if(!includeMiniAttack)
        {
            return m_caterpillarManager.IsUnderAttack;
        }
        return m_caterpillarManager.IsUnderAttack || m_caterpillarManager.IsUnderMiniAttack;
    }

    #endregion

    #region POPUPS

    /// <summary>
    /// Forwards to the UI manager, which decides whether the player actually lacks the sapphires
    /// and returns the popup object.
    /// </summary>
    public GameObject ShowSapphiresRequriedPopup(int sapphiresCount)
    {
        return m_FVUiManager.ShowSapphiresPopupIfNeeded(sapphiresCount);
    }

    public GameObject ShowCoinsRequiredPopup(int coins)
    {
        return m_FVUiManager.ShowCoinsPopupIfNeeded(coins);
    }
    /// <summary>
    /// The optional response is wrapped, so a null callback is simply not called when OK is
    /// pressed.
    /// </summary>
    public void ShowNormalOKPopup(string message,Action response = null)
    {
        FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, message, (object ojb) => { if (response!=null){ response();} }, null);
    }

    #endregion POPUPS


    #region EVENTS
    /// <summary>
    /// Handles Facebook and Google login clicks from the UI. When items are added to the barn, it
    /// refreshes the barn building, but only on the player's own farm.
    /// </summary>
    public void OnEvent(QIEvent evnt)
    {
        QDebug.Assert(evnt != null, string.Empty);
        if (evnt.GetTypeInInt() == FVEventTypes.FB_AND_GOOGLE)
        {
            if (evnt.subType == FVEventSubTypes.FB_ON_LOGIN_CLICKED)
            {
                QDebug.Log("Session.OnEvent: FB_ON_LOGIN_CLICKED", QDebug.DebugType.Verbose);
                DoActionFBLogin();
            }
            else if (evnt.subType == FVEventSubTypes.GOOGLE_ON_LOGIN_CLICKED)
            {
                QDebug.Log("Session.OnEvent: GOOGLE_ON_LOGIN_CLICKED", QDebug.DebugType.Verbose);
                DoActionGoogleLogin();
            }
            else
            {
                QDebug.Assert(false, "ERROR. un handle case");
            }
        }
        else if(evnt.GetTypeInInt() == FVEventTypes.BARN && evnt.subType == FVEventSubTypes.BARN_ITEMS_ADDED)
        {
            // On a visited farm the barn belongs to someone else, so the update is skipped.
            if (IsThisMe())
            {
                m_userSession.PlacedUnitManager.GetBarn().OnBuildingUpdated();
            }
        }
    }
    /// <summary>
    /// The event's userData must be a NotificationDetail; other user data would fail the cast.
    /// </summary>
    public void OnNewNotification(QIEvent evnt)
    {
        if (evnt != null)
        {
            QDebug.Assert(evnt.userData != null, " Notification error");
            NotificationGetService.NotificationDetail notification = (NotificationGetService.NotificationDetail)evnt.userData;
            // A group-removal notice only applies if it names this player. The player is told
            // first, then data is refreshed, and the game-weekend UI closes only after that
            // refresh finishes.
            if (notification.Type == NotificationGetService.NotificationDetail.eType.NOTIFICATION_TYPE_GROUP_REMOVE && notification.data.userID.ToString() == m_myPlayerDataAdapter.UserID)
            {
                ShowNormalOKPopup("You have been kicked from the club", () => {
                    m_myPlayerDataAdapter.RefreshUserData(()=> {
                        Uimanager.CloseGameWeekend();
                    });
                });
            }
            // An expired join request only needs fresh user data; no message is shown.
            if (notification.Type == NotificationGetService.NotificationDetail.eType.NOTIFICATION_GROUP_JOIN_REQUEST_EXPIRED)
            {
                m_myPlayerDataAdapter.RefreshUserData(null);
            }
        }
    }
    #endregion EVENT

    #region LOAD

    /// <summary>
    /// Final step of every load. It resets the camera, checks tutorials and hides the loading
    /// screen. LoadingProgress ends at 1.
    /// </summary>
    private void OnLoadingCompleted()
    {
        m_camera.ResetPosition();
        m_tutorialManager.PostInit();
        m_tutorialManager.CheckForAnyTutorials();
        FVApplication.instance.EnableLoadingScreen(false);
        // Caterpillar and daily-question checks wait until the tutorial for the current level is
        // done, so they never interrupt it.
        if (m_tutorialManager.IsTutorialCompletedforCurrentLevel())
        {
            CheckCaterpillarAttackStatus();
            CheckForDailyQuestion();
        }
        LoadingProgress = 1f;
    }

    /// <summary>
    /// Refreshes level data, then shows one interstitial per level from a rotation stored under the
    /// PlayerPrefs key intad.
    /// </summary>
    private void OnLevelReached(int levelNumber)
    {
        m_myPlayerDataAdapter.RefreshOnLevelUp();
        // Values 0 to 3 each show one ad network's interstitial and advance the counter. Value 4
        // shows nothing and resets to 0. For example, a stored 2 shows AppLovin and stores 3, so
        // five level-ups show four ads.
        switch (PlayerPrefs.GetInt("intad"))
        {
            case 0:
                Advertisement.Show("rewardedVideo", (ShowOptions)null);
                PlayerPrefs.SetInt("intad", PlayerPrefs.GetInt("intad") + 1);
                Debug.Log("interstital unity ad");
                break;
            case 1:
                Chartboost.showInterstitial(CBLocation.Default);
                PlayerPrefs.SetInt("intad", PlayerPrefs.GetInt("intad") + 1);
                Debug.Log("interstital CB ad");
                break;
            case 2:
                AppLovin.ShowInterstitial();
                PlayerPrefs.SetInt("intad", PlayerPrefs.GetInt("intad") + 1);
                Debug.Log("interstital aplovin ad");
                break;
            case 3:
                AdOptions adOptions = new AdOptions();
                adOptions.ShowPrePopup = true;
                adOptions.ShowPostPopup = true;
                AdColony.Ads.RequestInterstitialAd("YOUR_ADCOLONY_ZONE_ID", adOptions);
                PlayerPrefs.SetInt("intad", PlayerPrefs.GetInt("intad") + 1);
                Debug.Log("interstital adcolony ad");
                break;
            // This step only rewinds the rotation; no ad is requested.
            case 4:
                PlayerPrefs.SetInt("intad", 0);
                Debug.Log("interstital unity vung;e");
                break;
        }
    }

    private void OnBackActionFromOtherUserPage()
    {
        LoadMyMap(false);
    }

    private void OnLoadOtherUserPageAction(string userID, bool loadMarketDirectly)
    {
        LoadOthersMap(userID, loadMarketDirectly);
    }

    /// <summary>
    /// Only asserts that collection happens on the player's own fully loaded farm; nothing else is
    /// done.
    /// </summary>
    private void OnProductCollected(eProductType type)
    {
        QDebug.Assert(m_userSession != null && !m_userSession.IsLoading && m_userSession.IsThisMe, string.Empty);
    }

    /// <summary>
    /// Advances loading by at most one step per call and returns false while work remains. Order
    /// matters: player data and avatar come first, then static assets, map, tutorial, path finder,
    /// orders, camera and UI. The user session follows, then caterpillar and weekend managers,
    /// post-init and a short live delay. When no load is pending it only resumes touch and returns
    /// true.
    /// </summary>
    public override bool LoadUpdate()
    {
        if (m_loading || m_userProfileLoading)
        {
            // A null adapter means a first load or a complete reload; every player-data request is
            // issued here at once, and the steps that follow wait until they finish.
            if (m_myPlayerDataAdapter == null)
            {
                var uid = PlayerPrefs.GetString("USER_ID");
                m_myPlayerDataAdapter = new FVPlayerDataAdapter(uid, FVApplication.instance.m_references.m_serverData, true);
                m_myPlayerDataAdapter.LoadMap();
                m_myPlayerDataAdapter.LoadInventory();
                m_myPlayerDataAdapter.LoadMyMarket();
                m_myPlayerDataAdapter.LoadUserData();
                m_myPlayerDataAdapter.LoadFullOrderboard();
                m_myPlayerDataAdapter.RefreshCropUpgradeList();

                m_myPlayerDataAdapter.LoadPlayerPrefs();

                LoadingProgress = 0.1f;
                return false;
            }
            else if (m_myPlayerDataAdapter.IsBusy)
            {
                m_myPlayerDataAdapter.Update();
                return false;
            }

            // The social controller starts with whichever login the stored user data holds,
            // Facebook first and then Google. It is kept across later profile switches.
            if (m_socialController == null)
            {
                LoadingProgress = 0.15f;
                m_socialController = new SocialController();

                if (m_myPlayerDataAdapter.m_userData.IsFacebookIDValid())
                {
                    QDebug.Log("FVGPSession::Social controller:initializingFB", QDebug.DebugType.Verbose);
                    m_socialController.InitializeWithFB();
                }
                else if (m_myPlayerDataAdapter.m_userData.IsGoogleIDValid())
                {
                    QDebug.Log("FVGPSession::Social controller:initializingGoogle", QDebug.DebugType.Verbose);
                    m_socialController.InitializeWithGoogle(null, true);
                }
                else
                {
                    QDebug.Log("FVGPSession::Social controller:initializing nothing", QDebug.DebugType.Verbose);
                }
                m_myPlayerDataAdapter.LoadAvatarOfUser();
                return false;
            }
            else if (m_myPlayerDataAdapter.m_playerData.m_userData.Avatar ==null)
            {
                return false;
            }

            // Each static asset is loaded in its own call and then skipped on later profile
            // switches because its field is no longer null. Product and placeable data are filled
            // from server data as they load.
            if (m_gridSettings == null)
            {
                m_gridSettings = Resources.Load<FVGridSettings>("Data/RegionData/FVGridSettings");
                LoadingProgress = 0.2f;
                return false;
            }
            else if (m_cameraSettings == null)
            {
                m_cameraSettings = Resources.Load<FVCameraSettings>("Data/FVCameraSettings");
                return false;
            }
            else if (m_productDataList == null)
            {
                m_productDataList = Resources.Load<FVProductDataList>("Data/ProductData/FVProductDataList");
                m_productDataList.Init(FVApplication.instance.m_references.m_serverData.ProductPropertyData);
                return false;
            }
            else if (m_storageData == null)
            {
                m_storageData = Resources.Load<FVStorageUnitData>("Data/FVStorageUnitData");
                m_storageData.Init();
                LoadingProgress = 0.3f;
                return false;
            }
            else if (m_caterpillarData == null)
            {
                m_caterpillarData = Resources.Load<FVCaterpillarGameData>("Data/Caterpillar/FVCaterpillarGameData");
                return false;
            }
            else if (m_placableUnitList == null)
            {
                m_placableUnitList = Resources.Load<FVPlacableUnitDataList>("Data/PlacableObjects/FVPlacableUnitDataList");
                m_placableUnitList.Init(FVApplication.instance.m_references.m_serverData.PlacableUnitPropertyData);
                LoadingProgress = 0.35f;
                return false;
            }
            else if (m_map == null)
            {
                // The map needs the grid and camera settings loaded above; after it is created,
                // its own LoadUpdate is polled a few steps later.
                m_map = new FVMap(m_gridSettings, m_cameraSettings);
                m_map.Init();
                LoadingProgress = 0.4f;

                return false;
            }
            else if (m_tutorialManager == null)
            {
                // The tutorial manager prefab is instantiated under the UI canvas, and this
                // session is passed to it.
                GameObject tutManager = Resources.Load("Prefabs/UI/Tutorial/UiTutorialManager") as GameObject;
                m_tutorialManager = Q.Utils.GameObjectUtils.UIInstantiate(tutManager, tutManager.name, FVApplication.instance.m_references.m_uiCanvas.gameObject, false, true, false).GetComponent<UiTutorialManager>();
                m_tutorialProperties = new TutorialProperties();
                m_tutorialManager.Init(this, m_tutorialProperties);

                LoadingProgress = 0.4f;

                return false;
            }
            else if (!m_map.LoadUpdate())
            {
                // The map reports its own loading progress; this step repeats until the map's
                // LoadUpdate returns true.
                return false;
            }
            else if (!m_mapRelatedPostInitCompleted)
            {
                // The grid's post-init needs the loaded map's center root and the server's region
                // data, so it must come after the map finishes loading.
                m_gridSettings.PostInit(m_map.mapCenterRoot, FVApplication.instance.m_references.m_serverData.mapRegionData);
                m_mapRelatedPostInitCompleted = true;
                return false;
            }
            else if (pathFinder == null)
            {
                // Unlike the other steps this does not return, so the orders settings below load
                // in the same call. Path weights come from the grid settings.
                GameObject pathfinderObj = new GameObject("PathFinder");
                pathFinder = pathfinderObj.AddComponent<PathFinder>();
                pathFinder.Init(m_gridSettings.GetNodeWeight);
                LoadingProgress = 0.5f;
            }
            // Orders settings are tied to the map's center root, so they load after the map.
            if (m_ordersSettings == null)
            {
                m_ordersSettings = Resources.Load<FVOrdersSettings>("Data/FVOrdersSettings");
                m_ordersSettings.Init(m_map.mapCenterRoot);
                return false;
            }
            else if (m_camera == null)
            {
                // The scene must contain these camera objects under PfCamera; GameObject.Find
                // returns null otherwise, and the GetComponent call would then fail.
                Camera orthoCamera = GameObject.Find("PfCamera/Position/OrthographicCamera").GetComponent<Camera>();
                Camera mapCamera = GameObject.Find("PfCamera/OrthographicCamera(Map)").GetComponent<Camera>();
                Transform fixedPoint = GameObject.Find("PfCamera/Position").GetComponent<Transform>();
                m_camera = new FreeFlowCamera(orthoCamera, mapCamera, m_map.GroundPlane, fixedPoint, m_cameraSettings);
                m_map.PostInit(orthoCamera);
                LoadingProgress = 0.55f;
                return false;
            }
            else if (m_FVUiManager == null)
            {
                // The UI manager is an existing component on the UI canvas and is fetched rather
                // than created.
                m_FVUiManager = FVApplication.instance.m_references.m_uiCanvas.GetComponent<FVUiManager>();
                return false;
            }
            
            else if (!string.IsNullOrEmpty(m_profileToLoad) && m_userSession!=null )
            {
                // An existing session is discarded when another user is requested, or when a
                // reload was forced for the same user. Otherwise the same session is kept and only
                // the later post-init steps run again.
                if ((m_userSession.UserID != m_profileToLoad || m_reloadSameProfile))
                {
                    // Teardown waits until the current session finishes pending work.
                    if(m_userSession.IsBusy)
                    {
                        return false;
                    }
                    m_userSession.DeInit();
                    m_userSession = null;
                    m_reloadSameProfile = false;
                    LoadingProgress = 0.55f;
                }
            }
            if (m_userSession == null)
            {
                // The session is marked as the player's own farm when the requested ID equals the
                // player's ID, and only then receives the shared adapter. When the session
                // finishes loading, the UI is set up in OnUserSessionLoadingCompleted.
                m_userSession = new FVUserSession(m_profileToLoad, m_myPlayerDataAdapter.UserID == m_profileToLoad,this, OnUserSessionLoadingStarted, OnUserSessionLoadingCompleted,m_myPlayerDataAdapter.UserID == m_profileToLoad ? m_myPlayerDataAdapter : null);
                m_userRelatedPostInitCompleted = false;
                LoadingProgress = 0.6f;
                return false;

            }
            else if (m_userSession.IsLoading)
            {
                m_userSession.LoadUpdate();
                return false;
            }
            else if (!m_userRelatedPostInitCompleted)
            {
                LoadingProgress = 0.7f;
                // Unlocks map regions from the visited user's level and purchased regions, once
                // per new user session.
                m_gridSettings.AdjustMapRegionsAccordingToUserData(m_userSession.PlayerData.GetCurrentLevel.AllAvailableRegionsUnits, m_userSession.PlayerData.m_playerData.mapRegionsBought);
                m_userRelatedPostInitCompleted = true;
                return false;
            }
            
            else if (m_caterpillarManager ==null)
            {
                // Created once, after the user session exists, because it needs the barn from the
                // first loaded farm and the HUD controller from the UI manager.
                m_caterpillarManager = new FVCaterpillarManager();
                m_caterpillarManager.Init(m_caterpillarData, m_FVUiManager.m_userHUDOptionsController, m_userSession.PlacedUnitManager.GetBarn(), OnCaterpillarMiniAttackWaitTimerCompletedAndGetStatus);
                return false;
            }
            else if (m_gameWeekendManager == null)
            {
                m_gameWeekendManager = new FVGameWeekendManager();
                m_gameWeekendManager.Init(Uimanager.m_GameWeekendUI, m_myPlayerDataAdapter.m_playerData.m_userData);
                return false;
            }
            else if (!m_postLoadDone)
            {
                // A Google account with no email on record triggers a silent re-login, and the
                // email is attached to the profile on success.
                if(m_myPlayerDataAdapter.m_userData.IsGoogleIDValid() && !m_myPlayerDataAdapter.m_userData.IsEmailIDValid)
                {
                    m_socialController.ReLoginIntoGoogleSilently((bool success) => {
                        Debug.LogWarning("Warning. ReLoginIntoGoogleSilently 1 "+ success);
                        if (success)
                        {
                            Debug.LogWarning("Warning. ReLoginIntoGoogleSilently 2 " + m_socialController.GoogleEmailID);
                            FVApplication.instance.m_serviceCallManager.AttachEmailAddressToProfile(m_socialController.GoogleEmailID, null);
                        }
                    });
                }
                m_postLoadDone = true;
                return false;
            }
            else if (!m_postInitCompleted)
            {
                // Runs once per load because LoadMapForUser resets the flag; it finishes the
                // adapter with product data and turns the camera on.
                LoadingProgress = 0.9f;
                m_postInitCompleted = true;
                m_myPlayerDataAdapter.PostInit(ProductDataList);
                m_camera.EnableCamera(true);
                QDebug.Log("Session Loading Post init complete ===============", QDebug.DebugType.Critical);
                return false;
            }
            else if (m_loadDelay > 0f)
            {
                // During the closing delay the game already updates live behind the loading
                // screen; Time.deltaTime counts the delay down. For example, about 120 frames at
                // 60 fps use up the 2 seconds.
                UpdateInternal();
                m_loadDelay -= Time.deltaTime;
                return false;
            }
            // Both loading flags are cleared together, so the next Update runs UpdateInternal.
            OnLoadingCompleted();
            m_loading = false;
            m_userProfileLoading = false;
            QDebug.Log("Session LoadUpdate complete", QDebug.DebugType.Loading);
        }
        // Reached on completion, and on every call made when nothing is loading.
        FVApplication.instance.touchEventSender.PauseTouchEvents(false);
        return true;
    }

    private void OnUserSessionLoadingStarted()
    {
    }

    /// <summary>
    /// Called by the user session once its data is ready. The UI is initialised on first use and
    /// re-initialised for later profiles, and each panel is allowed or blocked depending on whether
    /// the farm is the player's own.
    /// </summary>
    private void OnUserSessionLoadingCompleted()
    {
        m_FVUiManager.Reset();
        if (!m_FVUiManager.IsInited)
        {
            m_FVUiManager.Init(m_placableUnitList, m_userSession, m_gridSettings, m_userSession.PlayerData, OnBackActionFromOtherUserPage, m_userSession.IsTruckReady, OnLoadOtherUserPageAction, GetProduct, CenterTheCameraTothisUnit, m_storageData, m_tutorialProperties, m_userSession.UnitOnMapPlacer);
        }
        else
        {
            m_FVUiManager.ReInit(m_placableUnitList, m_userSession, m_gridSettings, m_userSession.PlayerData, OnBackActionFromOtherUserPage, m_userSession.IsTruckReady, OnLoadOtherUserPageAction, GetProduct, CenterTheCameraTothisUnit, m_storageData, m_tutorialProperties, m_userSession.UnitOnMapPlacer);
        }
        // Store, options, user HUD, order board and barn are available only on the player's own
        // farm; the guest HUD is shown only on other farms; the market is available on both.
        m_FVUiManager.CanStoreBeVisible(m_userSession.IsThisMe);
        m_FVUiManager.CanOptionsScreenBeVisible(m_userSession.IsThisMe, true);
        m_FVUiManager.CanUserHUDBeVisible(m_userSession.IsThisMe);
        m_FVUiManager.CanGuestHUDBeVisible(!m_userSession.IsThisMe);
        m_FVUiManager.CanMarketScreenBeVisible(true);
        m_FVUiManager.CanOrderBoardBeVisible(m_userSession.IsThisMe);
        m_FVUiManager.CanBarnUIBeVisible(m_userSession.IsThisMe);

        // All panels start closed after a profile change.
        m_FVUiManager.SetMarketVisiblity(false);
        m_FVUiManager.SetOrderboardVisiblity(false);
        m_FVUiManager.SetShopVisibility(false);
        m_FVUiManager.SetBarnVisibility(false);
        m_FVUiManager.SetFeedUIVisibility(false);
        m_FVUiManager.SetDealUiVisibility(false);
        m_FVUiManager.SetGameWeekendVisibility(false);
        m_FVUiManager.SetAcheivementVisibility(false);
        m_FVUiManager.SetLeaderBoardVisibility(false);

        // Set by LoadOthersMap callers that want to land directly in the visited user's market.
        if (m_loadMarketUIImmediatelyAfterProfile)
        {
            m_FVUiManager.OnLoadMarketButtonClicked();
        }
    }


    /// <summary>
    /// Stops the main background music and records it, so CaterpillarAdCompleted can restart it.
    /// </summary>
    private void ShowAdforCaterpillar(object obj)
    {
        isBGStopped = true;
        FVApplication.instance.m_audioManager.Stop(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND);
    }
    /// <summary>
    /// Marks the skip option as shown and restarts the main music only if caterpillar code had
    /// stopped it.
    /// </summary>
    private void CaterpillarAdCompleted()
    {
        m_caterpillarManager.MarkCaterpillarSkipOptionAsShown();
        if (isBGStopped)
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND, null, FVApplication.eSessionTypes.Main);
            isBGStopped = false;
        }
    }
    /// <summary>
    /// Initialises Facebook, then logs in. On success it saves the profile picture, asks the player
    /// which account to keep, and logs analytics; on failure it shows a 5-second heads-up.
    /// </summary>
    private void DoActionFBLogin()
    {
        QDebug.Assert(!m_socialController.IsLoggedIn, string.Empty);
        QDebug.Assert(!m_socialController.IsLoggingIn, string.Empty);

        if (!m_socialController.IsLoggedIn)
        {
            m_socialController.InitializeWithFB(delegate 
            {
                m_socialController.LoginIntoFB(delegate(bool success) 
                {
                    if (success)
                    {
                        m_socialController.SaveFBDP();
                        Uimanager.ShowChooseYourAccountPopup(m_myPlayerDataAdapter.m_userData, true);

                        FVApplication.instance.analyticsController.OnLogin("Facebook");
                        FireBaseAnalyticController.GetInstance().OnLogin("Facebook");
                    }
                    else 
                    {
                        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Facebook login was not successful", 5, false);
                    }
                });
            });
        }
        else
        {
            QDebug.Assert(false, "Error. we are already logged in . why are we here");
        }
    }

    /// <summary>
    /// The Google flow attaches the Google email to the profile before showing the account-choice
    /// popup; the popup's last argument is false here and true in the Facebook flow.
    /// </summary>
    private void DoActionGoogleLogin()
    {
        QDebug.Assert(!m_socialController.IsLoggedIn, string.Empty);
        QDebug.Assert(!m_socialController.IsLoggingIn, string.Empty);

        if (!m_socialController.IsLoggedIn)
        {
            m_socialController.InitializeWithGoogle(delegate
            {
                m_socialController.LoginIntoGoogle(delegate (bool success)
                {
                    if (success)
                    {
                        FVApplication.instance.m_serviceCallManager.AttachEmailAddressToProfile(m_socialController.GoogleEmailID, null);
                        Uimanager.ShowChooseYourAccountPopup(m_myPlayerDataAdapter.m_userData, false);

                        FVApplication.instance.analyticsController.OnLogin("Google");
                        FireBaseAnalyticController.GetInstance().OnLogin("Google");
                    }
                    else
                    {
                        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Google login was not successful", 5, false);
                    }
                });
            }, false);
        }
        else
        {
            QDebug.Assert(false, "Error. we are already logged in . why are we here");
        }
    }

    /// <summary>
    /// Main attacks are sent to the server, whose reply triggers a new status check. Mini attacks
    /// are settled locally: barn items are consumed and the result is shown from a response built
    /// here.
    /// </summary>
    private void OnCaterpillarAttackCompleted(int attackID, int damageCount, float damagePercentage, bool isThisMainCaterpillarAttack)
    {
        QDebug.Log("Total damage to the barn :" + (damagePercentage), QDebug.DebugType.Critical);
        Uimanager.DestroyCaterpillarHUD();
        if (isThisMainCaterpillarAttack)
        {
            FVApplication.instance.m_serviceCallManager.UpdateCaterpillarDamageStatus(attackID, damagePercentage, OnUpdateCaterpillarDamageServiceCallCompleted);
        }
        else
        {
            var items = m_myPlayerDataAdapter.GetAllInventoryItems();
            Dictionary<eProductType, int> damagedProducts = new Dictionary<eProductType, int>();
            FVInventoryItem item = null;
            bool matchingNotFoundOrAableQuantityCountIsEmpty = false;
            // Items lost = barn item count × cap percent / 100 × damage percent / 100, truncated.
            // For example, 40 items with a cap of 25 and 50 damage give (int)(40 × 0.25 × 0.5) =
            // 5.
            int casuality = (int)((m_myPlayerDataAdapter.m_playerData.GetInventoryItemCount() * (FVConstants.CATERPILLAR_MINI_MAX_PERCENTAGE_OF_BARN_ITEMS_CONSUMED_ON_LOST/100f))*(damagePercentage/100f));
            // Any nonzero damage costs at least one item, even when truncation gives 0.
            if(casuality == 0 && damagePercentage>0)
            {
                casuality = 1;
            }
            // Each pass takes one unit from every item whose quantity reads above 1, in list
            // order, until the loss is used up. The loop ends when the loss reaches 0 or a pass
            // consumes nothing.
            while (!matchingNotFoundOrAableQuantityCountIsEmpty)
            {
                matchingNotFoundOrAableQuantityCountIsEmpty = true;
                for (int i = 0; i < items.Count && casuality > 0; i++)
                {
                    item = items[i];
                    if (item.quantity > 1)
                    {
                        casuality--;
                        if (damagedProducts.ContainsKey(item.type))
                        {
                            damagedProducts[item.type]++;
                        }
                        else
                        {
                            damagedProducts[item.type] = 1;
                        }
                        matchingNotFoundOrAableQuantityCountIsEmpty = false;
                        m_myPlayerDataAdapter.ConsumeInventoryItem(item.type, 1);
                    }
                }
                if (matchingNotFoundOrAableQuantityCountIsEmpty)
                {
                    break;
                }
                if (casuality <= 0)
                {
                    break;
                }
            }
            // Clears the marker that a mini attack is in progress, so a later status check does
            // not end it again.
            PlayerPrefs.SetInt("CaterpillarMiniAttack", 0);
            PlayerPrefs.Save();
            // The losses are packed into the same response type the server uses, so one result UI
            // serves both attack kinds.
            CaterpillarGetStatusServiceCall.Response response = new CaterpillarGetStatusServiceCall.Response();
            response.Casualities = new List<CaterpillarGetStatusServiceCall.Casuality>();
            foreach (KeyValuePair<eProductType, int> pair in damagedProducts)
            {
                response.Casualities.Add(new CaterpillarGetStatusServiceCall.Casuality(pair.Value, (int)pair.Key));
            }
            Uimanager.ShowCaterpillarAttackResultUi(response, false, null);
        }
    }
    /// <summary>
    /// A running attack is started. An attack that has already begun is shown as a result and
    /// cleared. With no server attack, a mini attack left marked in PlayerPrefs is ended using the
    /// maximum caterpillar counts.
    /// </summary>
    private void OnGetCaterpillarStatusServiceCallCompleted(object obj)
    {
        if (obj != null)
        {
            CaterpillarGetStatusServiceCall.Response response = (CaterpillarGetStatusServiceCall.Response)obj;
            if (response.IsAttackIsProgress())
            {
                StartCaterpillarMainAttack(response);
            }
            else if (response.HasAttackCommenced())
            {
                // The popup's last flag is true only when no defence has happened before; closing
                // the popup closes the attack on the server.
                Uimanager.ShowCaterpillarAttackResultUi(response, !m_caterpillarManager.CaterpillarDefenceHappenedBefore, OnCaterpillarAttackCompletedClosePopup);
                m_caterpillarManager.Clear();
            }
            else 
            {
                if(PlayerPrefs.GetInt("CaterpillarMiniAttack", 0) > 0){
                    m_caterpillarManager.EndCaterpillarMiniAttackDirty(FVConstants.CATERPILLAR_MINI_SMALL_CATERPILLAR_MAX_COUNT, FVConstants.CATERPILLAR_MINI_MEDIUM_CATERPILLAR_MAX_COUNT, FVConstants.CATERPILLAR_MINI_BIG_CATERPILLAR_MAX_COUNT, OnCaterpillarAttackCompleted);
                }
            }
        }
    }

    /// <summary>
    /// Only runs on the player's own farm. A scarecrow defends the farm with 0 damage reported;
    /// otherwise the player chooses between watching a video, which also reports 0 and closes the
    /// attack, and fighting the attack.
    /// </summary>
    private void StartCaterpillarMainAttack(CaterpillarGetStatusServiceCall.Response response)
    {
        if (!m_userSession.IsThisMe)
        {
            QDebug.Log("Caterpillar attack is stopped as this is not me ", QDebug.DebugType.Verbose);
            return;
        }

        QDebug.Assert(m_caterpillarManager != null, string.Empty);
        // if the scarecrow is there then just start the close attack API
        FVUnitOnMap scarecrow = userSession.PlacedUnitManager.GetScareCrow();
        // With a scarecrow on the map, the attack is reported to the server as 0 damage, and it is
        // closed once the defended message is shown.
        if (scarecrow != null)
        {
            //  assume 0 damage to the farm 
            FVApplication.instance.m_serviceCallManager.UpdateCaterpillarDamageStatus(response.CaterpillarAttackID, 0, null);
            // The attack is closed on the server only when this defended popup is closed.
            Uimanager.ShowCaterpillarAttackDefendedByScareCrow(OnCaterpillarSuccessfulDefenedPopUpClosed, response.CaterpillarAttackID);
        }
        else
        {
            CheckForFirstAttack((ojb) => {
                bool showInterstitialBefore = !PlayerPrefs.HasKey("IsFirstCaterpillarAttack");
                // The skip option is offered on the first attack ever, or whenever the manager
                // says the skip popup should not be shown.
                bool showSkipOption = showInterstitialBefore || !m_caterpillarManager.ShouldIShowCaterpillarSkipPopup;
                Uimanager.ShowCaterpillarAttackIsAboutToStartUI(delegate (bool playVideo, int attackid)
                {
                    if (playVideo)
                    {
                        ShowAdforCaterpillar(null);
                        // The close call is made only after the zero-damage update returns.
                        FVApplication.instance.m_serviceCallManager.UpdateCaterpillarDamageStatus(response.CaterpillarAttackID, 0, (object o) => {
                            FVApplication.instance.m_serviceCallManager.CloseCaterpillarAttack(response.CaterpillarAttackID, null);
                        });
                    }
                    else
                    {
                        // Fighting fades out the HUD, records that the first attack happened and
                        // swaps to caterpillar music; the HUD is restored when the result popup
                        // closes.
                        m_FVUiManager.ForceFadeOutHUD(true);
                        PlayerPrefs.SetInt("IsFirstCaterpillarAttack", 1);
                        FVApplication.instance.m_audioManager.Stop(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND);
                        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.MUSIC_CATERPILLAR_BG, null, FVApplication.eSessionTypes.Main);
                        m_caterpillarManager.StartCaterpillarAttack(response.CaterpillarAttackID, response.MasterInfoL, Uimanager.CreateCaterpillarHUD(), OnCaterpillarAttackCompleted);
                    }
                }, response.CaterpillarAttackID, showSkipOption);
            });
        }
    }

  

    /// <summary>
    /// Timer callback from the caterpillar manager. It returns true only when it has started the
    /// mini-attack prompt, and false when an open prompt, low level, visible popup, locked or
    /// blocked grid, visited farm or scarecrow prevents it.
    /// </summary>
    bool OnCaterpillarMiniAttackWaitTimerCompletedAndGetStatus()
    {

        // A prompt is already waiting for the player's answer.
        if (caterpillarLock) {
            return false;
        }

        if (m_myPlayerDataAdapter.GetCurrentLevel.LevelNumber < 5)
        {
            return false;
        }
        if (Uimanager.IsPopupVisible())
        {
            return false;
        }
        // Mini attacks are refused during a main attack, while the shop or unit placement blocks
        // the grid, and on visited farms.
        if (AreAllBuildingsLocked() || AreAllBuildingsUnselectable() || AreOnlySomeBuildingsUnSelectable() || (!IsThisMe()))
        {
            return false;
        }
        FVUnitOnMap scarecrow = userSession.PlacedUnitManager.GetScareCrow();
        // The scarecrow popup is shown with attack ID 0 and no close callback, because mini
        // attacks have no server record.
        if (scarecrow != null)
        {
            Uimanager.ShowCaterpillarAttackDefendedByScareCrow(null, 0);
            return false;
        }

        // Held until the player answers the prompt below, so repeated timer ticks cannot open
        // another one.
        caterpillarLock = true;
        CheckForFirstAttack((ojb) =>
        {
            bool showInterstitialBefore = !PlayerPrefs.HasKey("IsFirstCaterpillarAttack");
            bool showSkipOption = (showInterstitialBefore || !m_caterpillarManager.ShouldIShowCaterpillarSkipPopup);
            Uimanager.ShowCaterpillarAttackIsAboutToStartUI(delegate (bool playVideo, int attackid) //skip in caterpillar pop up
            {
                // The lock is released on either answer.
                caterpillarLock = false;
                if (playVideo)
                {
                    // Watching the video skips the attack; the PlayerPrefs marker is cleared in
                    // case an earlier mini attack left it set.
                    ShowAdforCaterpillar(null);
                    PlayerPrefs.SetInt("CaterpillarMiniAttack", 0);
                    PlayerPrefs.Save();
                }
                else
                {
                    PlayerPrefs.SetInt("IsFirstCaterpillarAttack", 1);
                    FVApplication.instance.m_audioManager.Stop(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND);
                    FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.MUSIC_CATERPILLAR_BG, null, FVApplication.eSessionTypes.Main);
                            // Each caterpillar size gets a random count from its min and max
                            // constants; OnCaterpillarAttackCompleted settles the losses when the
                            // attack ends.
                            m_caterpillarManager.StartCaterpillarMiniAttack(UnityEngine.Random.Range(FVConstants.CATERPILLAR_MINI_SMALL_CATERPILLAR_MIN_COUNT, FVConstants.CATERPILLAR_MINI_SMALL_CATERPILLAR_MAX_COUNT),
                                                                    UnityEngine.Random.Range(FVConstants.CATERPILLAR_MINI_MEDIUM_CATERPILLAR_MIN_COUNT, FVConstants.CATERPILLAR_MINI_MEDIUM_CATERPILLAR_MAX_COUNT),
                                                                    UnityEngine.Random.Range(FVConstants.CATERPILLAR_MINI_BIG_CATERPILLAR_MIN_COUNT, FVConstants.CATERPILLAR_MINI_BIG_CATERPILLAR_MAX_COUNT), OnCaterpillarAttackCompleted);
                            // Saved straight away, so a mini attack cut short by closing the app
                            // is finished at the next status check.
                            PlayerPrefs.SetInt("CaterpillarMiniAttack", 1);
                            PlayerPrefs.Save();
                }
            }, 0, showSkipOption);
        });
        return true;
    }
    /// <summary>
    /// Before the first attack, a warning popup runs and the callback fires when OK is pressed;
    /// after that the callback runs straight away with null.
    /// </summary>
    private void CheckForFirstAttack(Action<object> call ) {
        if (!PlayerPrefs.HasKey("IsFirstCaterpillarAttack"))
        {
           FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton("Caterpillar Attack!", message, call, null);
        }
        else
        {
            call(null);
        }
    }

    /// <summary>
    /// Closes the attack on the server once the scarecrow popup is dismissed.
    /// </summary>
    private void OnCaterpillarSuccessfulDefenedPopUpClosed(int attackID)
    {
        FVApplication.instance.m_serviceCallManager.CloseCaterpillarAttack(attackID, null);
    }

    /// <summary>
    /// Reports the main attack damage, then checks the status again. The server then reports the
    /// attack as begun, and its result is shown.
    /// </summary>
    private void OnUpdateCaterpillarDamageServiceCallCompleted(object obj)
    {
        CheckCaterpillarAttackStatus();
    }
    /// <summary>
    /// Closing the result popup closes the attack on the server and brings back the HUD that was
    /// faded when the attack started.
    /// </summary>
    private void OnCaterpillarAttackCompletedClosePopup(bool notUsedVariable, int attackID)
    {
        FVApplication.instance.m_serviceCallManager.CloseCaterpillarAttack( attackID, null);
        m_FVUiManager.ForceFadeOutHUD(false);
    }

    private void OnDailyQuestionGetRequestionCompleted(object obj)
    {
        QDebug.Assert(obj != null && obj is GetDailyQuestionServiceCall.Response, string.Empty);
        // A missing response or a response with no question is ignored quietly.
        if (obj == null || ((GetDailyQuestionServiceCall.Response)obj).Question==null)
        {
            return;
        }
        Uimanager.ShowDailyQuestion(obj as GetDailyQuestionServiceCall.Response);
    }

    /// <summary>
    /// Severity 1 shows a prompt whose OK reloads the player's farm, severity 2 only shows the
    /// message, and any other severity only asserts.
    /// </summary>
    public void OnErrorOccurred(int severity, string errorMessage)
    {
        if (severity == 1)
        {
            ShowPromptMessageAndReloadTheLevel(errorMessage);
            QDebug.Assert(false, errorMessage);
        }
        else if (severity == 2)
        {
            ShowPromptMessage(errorMessage);
            QDebug.Assert(false, errorMessage);
        }
        else
        {
            QDebug.Assert(false, errorMessage);
        }
    }

    /// <summary>
    /// Averages the grid positions of a unit's first and last cells. For example, cells at (2,4)
    /// and (6,8) give (4,6).
    /// </summary>
    public IntVector2 GetCenterOfUnit(FVUnitOnMap unit)
    {
        IntVector2 start, end;
        unit.GetStartingAndEndingGridPositions(out start, out end);
        FVGridUnit startU = m_gridSettings.GetGridUnit(start);
        FVGridUnit endU = m_gridSettings.GetGridUnit(end);
        return (startU.m_gridPosition + endU.m_gridPosition) * 0.5f;
    }
    /// <summary>
    /// Same corner lookup as GetCenterOfUnit, but it averages world positions and pans the camera
    /// to that midpoint.
    /// </summary>
    public void CenterTheCameraTothisUnit(FVUnitOnMap unit)
    {
        IntVector2 start, end;
        unit.GetStartingAndEndingGridPositions(out start, out end);
        FVGridUnit startU = m_gridSettings.GetGridUnit(start);
        FVGridUnit endU = m_gridSettings.GetGridUnit(end);
        m_camera.PanToThisPoint((startU.globalPosition + endU.globalPosition) * 0.5f);
    }
    public FVProductData GetProduct(eProductType type)
    {
        return m_productDataList.GetProductData(type);
    }
    public FVPlacableUnitData GetPlacableUnit(ePlacableUnitType type)
    {
        return m_placableUnitList.GetPlacableUnitData(type);
    }
    /// <summary>
    /// Products with no data entry are not added to the inventory, but the collected event still
    /// fires whenever the quantity is positive.
    /// </summary>
    public void CollectCompletedProduct(eProductType type, int quantity)
    {
        FVProductData data = m_productDataList.GetProductData(type);

        if (data != null)
        {
            m_myPlayerDataAdapter.AddInventoryItem(type, quantity, data.nonAliasType);
        }
        if (quantity > 0)
        {
            FVDelegatesAndEvents.OnProductCollected(type);
        }
    }

    /// <summary>
    /// Reports false through onComplete when ingredients are missing. A seed that would use the
    /// last crop needs a yes from the player; anything else is queued at once. onComplete may be
    /// null.
    /// </summary>
    public void AddProductToProductionQueue(FVUnitOnMap unitOnMap, eProductType type, Action<bool> onComplete)
    {
        if (!m_myPlayerDataAdapter.DoIHaveIngredientsToProduceThis(type))
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
        }
        else
        {
            // The confirmation applies only to seeds; other products that use the last crop are
            // queued without asking.
            if (m_myPlayerDataAdapter.WouldThisConsumeTheLastCrop(type) && GetProduct(type).IsSeed)
            {
                ShowLastProductPopup(type,
                    () => {                                        
                        m_myPlayerDataAdapter.AddProductToQueue(unitOnMap, type);
                        if (onComplete != null)
                        {
                            onComplete(true);
                        }
                    },
                    () => {
                        if (onComplete != null)
                        {
                            onComplete(false);
                        }
                    });
            }
            else
            {

                m_myPlayerDataAdapter.AddProductToQueue(unitOnMap, type);
                if (onComplete != null)
                {
                    onComplete(true);
                }
            }
            
        }
    }

    /// <summary>
    /// Yes and No map directly to the two callbacks; both must be non-null because they are called
    /// without checks.
    /// </summary>
    public void ShowLastProductPopup(eProductType type, Action onYesCallback, Action onNoCallback)
    {
        FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "This will use the last seed available. Do you want to continue?",
            (obj) => { onYesCallback();},
            (obj) => { onNoCallback();}, null);
    }

    /// <summary>
    /// Pressing OK reloads the player's own farm from scratch.
    /// </summary>
    public void ShowPromptMessageAndReloadTheLevel(string errorMessage)
    {
        FVApplication.instance.m_references.m_popUpManager.ShowPopUp(errorMessage, OnReloadMapPromptMessageOKButtonClicked, null);
    }

    public void ShowPromptMessage(string errorMessage)
    {
        FVApplication.instance.m_references.m_popUpManager.ShowPopUp(errorMessage, null, null);
    }

    /// <summary>
    /// Forces LoadUpdate to rebuild the user session even if the same profile is already loaded,
    /// and rebuilds the adapter.
    /// </summary>
    private void OnReloadMapPromptMessageOKButtonClicked(object userData)
    {
        m_reloadSameProfile = true;
        LoadMyMap(true);

    }
    /// <summary>
    /// Cleared by LoadUpdate once the old user session has been torn down.
    /// </summary>
    private bool m_reloadSameProfile;

    /// <summary>
    /// Needs a loaded user session; it reads the session without a null check.
    /// </summary>
    public bool IsThisMe()
    {
        return m_userSession.IsThisMe;
    }

    /// <summary>
    /// Buildings are locked during a main attack and on any visited farm.
    /// </summary>
    public bool AreAllBuildingsLocked()
    {
        if (IsCaterpillarAttackGoingOn())
        {
            return true;
        }
        if (!m_userSession.IsThisMe)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Selection is blocked during a main attack, while the shop is open, or while the unit placer
    /// locks the grid.
    /// </summary>
    public bool AreAllBuildingsUnselectable()
    {
        if(IsCaterpillarAttackGoingOn())
        {
            return true;
        }
        if (Uimanager != null && Uimanager.m_shopController != null && Uimanager.m_shopController.gameObject.activeSelf)
        {
            return true;
        }
        if (m_userSession.UnitOnMapPlacer != null && m_userSession.UnitOnMapPlacer.ShouldGridBeLocked())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same test as AmIAGuest: true on any farm other than the player's own.
    /// </summary>
    public bool AreOnlySomeBuildingsUnSelectable()
    {
        if (!m_userSession.IsThisMe)
        {
            return true;
        }
        return false;
    }
    public bool AmIAGuest()
    {
        if (!m_userSession.IsThisMe)     
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Market and deals stay selectable in every state.
    /// </summary>
    public bool IsMarketAndDealsSelectable()
    {
        return true;
    }

    public bool IsBarnFull()
    {
        return userSession.IsBarnFull();
    }

    /// <summary>
    /// Delegates the capacity check for count extra items to the user session.
    /// </summary>
    public bool CanAddProductToBarn(int count)
    {
        return userSession.CanIAddToBarn(count);
    }
    public void ShowBarnFullPopup()
    {
        ShowPromptMessage("Barn is full. Please upgrade to increase the capacity");
    }

    /// <summary>
    /// Returns true only when the barn is full, after showing the full popup. Above 80 percent it
    /// shows an "almost full" heads-up once and returns false; it warns again only after usage
    /// drops back to 80 percent or lower.
    /// </summary>
    public bool IsBarnFullNShowPopup()
    {
        if (IsBarnFull())
        {
            ShowBarnFullPopup();
            m_isBarnFullMessageShown = true;
            return true;
        }       
        int barnPercentageUsed = userSession.GetPercentageOfBarnCapacity();
        // The integer percentage is compared with 80, so 81 triggers the warning and 80 does not.
        // A full barn also sets the flag, so a later reading of 85 shows no heads-up.
        if (barnPercentageUsed > 80f)
        {
            if (!m_isBarnFullMessageShown)
            {
                FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Your barn is almost full", 3, false);                
            }
            m_isBarnFullMessageShown = true;
        }
        else
        {
            m_isBarnFullMessageShown = false;
        }
        return false;
       
    }

    #endregion
}
