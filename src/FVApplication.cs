/*
 * Runs as the single persistent Unity object that owns the game's global services and drives them
 * each frame. Awake keeps only the first instance, builds the loading, connectivity and
 * mini-loading UI from Resources, and marks the object to survive scene loads; Start creates the
 * state manager and pushes the loading state. While m_gameMode is true, Update ticks the event
 * manager, touch sender, references, state manager, particles and audio in that order. RestartGame
 * switches Update to a frame-by-frame teardown that reloads the startup scene and pushes the
 * loading state again.
 */
using UnityEngine;
using System;

public class FVApplication : MonoBehaviour
{
    #region Data Members
    #region Private
    private static FVApplication m_Instance = null;

    unityadcontroller m_unityadcontroller;

    #endregion

    #region Public

    [HideInInspector]
    public GameReferences m_references;

    [HideInInspector]
    public ServiceCallManager m_serviceCallManager;

	public enum eSessionTypes
	{
		UNKNOWN 		= 0,
		Main			= 1,
		MiniGames 		= 2,
	}
	/// <summary>
	/// Starts as UNKNOWN until SetActiveSessionType is called; FVAudioManager compares it against
	/// each sound's target session.
	/// </summary>
	eSessionTypes currentActiveSession	= eSessionTypes.UNKNOWN;

	[HideInInspector]
	public LocalisationFramework.LocalisationManager	LocalizationManager {get;set;}

    #endregion

    #region Private

    [HideInInspector]
	GameObject 			m_loadingScreen 			= null;
	UiLoadingScreen 	m_loadingScreenScript 		= null;

	[HideInInspector]
	public UiInternetConnectivityManager internetConnectivityManager 					= null;

	[HideInInspector]
	public UiMiniLoading	m_uiMiniLoading	= null;
    
    int iosVersion = 0;

    bool wasGamePaused = false;

    #endregion

    #region Const
    #endregion

    #region DeInit

    /// <summary>
    /// Step counter for UpdateDeInitGame: 0 before any restart, 1 to 5 for successive teardown
    /// steps, 100 once teardown is done; it is only read while m_gameMode is false.
    /// </summary>
    int m_deInitGameState = 0;


    #endregion


    #endregion

    #region Events
    #endregion

    #region Getters

    #endregion

    #region Methods

    public static FVApplication instance
    {
        get
        {
            return m_Instance;
        }
    }


	public eSessionTypes CurrentActiveSession
	{
		get
		{
			return currentActiveSession;
		}
	}
	public void SetActiveSessionType(eSessionTypes newType)
	{
		currentActiveSession = newType;
	}



	TouchEventSender	m_touchEventSender	= new TouchEventSender();
	public TouchEventSender touchEventSender
	{
		get
		{
			return m_touchEventSender;
		}
	}

    AnalyticsController m_AnalyticsController = new AnalyticsController();
    public AnalyticsController analyticsController
    {
        get
        {
            return m_AnalyticsController;
        }
    }

    public event Action<bool> OnApplicationPaused;

	public FVGPSession	m_session { get; private set; }

	public ISession 	m_additiveSession { get; private set; }

	public FVAudioManager m_audioManager { get; set; }

	public FVParticleManager particleManager { get; set; }

    NotificationController m_NotificationController = new NotificationController();
    public NotificationController notificationController
    {
        get
        {
            return m_NotificationController;
        }
    }

    public unityadcontroller unityadcontroller {
        get {
            return m_unityadcontroller;
        }
    }

    public UiLoadingScreen loadingScreenScript
    {
        get{ return m_loadingScreenScript; }
    }

    Q.Game.QEventManager m_eventManager = new Q.Game.QEventManager();
    public Q.Game.QEventManager EventManager
    {
        get { return m_eventManager;}
    }

    void Awake()
    {
		// A second copy is destroyed at once so instance keeps pointing at the first object; the
		// early return keeps the copy from loading its own UI.
		if(m_Instance != null)
		{
            QDebug.Assert(m_Instance == null, "Application instance should not be duplicate");
            DestroyImmediate(gameObject);
			
			return;
		}

        // Runs before m_Instance is assigned, so instance still returns null during this call; the
        // two later loaders run after it is set.
        LoadLoadingScreen();

		m_Instance = this;
		DontDestroyOnLoad(gameObject);

        LoadInternetManager();

        LoadMiniLoadingUI();
    }


    void Start()
    {
		Application.targetFrameRate = 54;
		
		Q.Game.QStateManager.CreateInstance();
        // The loading state is the first state pushed, and the restart sequence pushes the same
        // state again after reloading the startup scene.
        Q.Game.QStateManager.instance.PushIndependantState(new GSGameLoading());

        analyticsController.OnGameStarted();

        notificationController.Init();

        SetupRateUsPopupData();
    }

	bool m_gameMode = true;

    /// <summary>
    /// Normal frames tick every global service; once RestartGame clears m_gameMode, all of them
    /// stop and each frame advances one teardown step instead.
    /// </summary>
    void Update()
    {
		if(m_gameMode)
		{
            m_eventManager.UpdateEvents();
            
			m_touchEventSender.Update();
			
			if(m_references != null)
			{
				m_references.Update();
			}
			
			Q.Game.QStateManager.instance.Update();
			
			if(particleManager != null)
			{
				particleManager.Update();
			}
			
			if(m_audioManager != null)
			{
				m_audioManager.Update();
			}
		}
		else
		{
			UpdateDeInitGame();
		}
    }

	/// <summary>
	/// Asserts that no session is set, so an existing session must be released with DestroySession
	/// before a new one is assigned.
	/// </summary>
	public void SetSession(FVGPSession session)
	{
		QDebug.Assert(m_session == null, string.Empty);
		
		m_session = session;
	}

	public void SetAdditiveSession(ISession session)
	{
		QDebug.Assert(m_additiveSession == null, string.Empty);
		
		m_additiveSession = session;
	}

	/// <summary>
	/// Calls DeInit on the session if there is one and always clears the reference, so a second
	/// call finds null and does nothing more.
	/// </summary>
	public void DestroySession()
	{
		if(m_session != null)
		{
			m_session.DeInit();
		}
		
		m_session = null;
	}

	public void DestroyAdditiveSession()
	{
		if(m_additiveSession != null)
		{
			m_additiveSession.DeInit();
		}
		
		m_additiveSession = null;
	}

    void LoadLoadingScreen()
    {
		// The prefab must exist at this Resources path; a missing prefab makes Resources.Load
		// return null, and the following name access throws.
		GameObject loadingScreenInstance = Resources.Load("Prefabs/UI/Loading/PfUiLoadingPanel") as GameObject;
		
		m_loadingScreen = Q.Utils.GameObjectUtils.UIInstantiate(loadingScreenInstance, loadingScreenInstance.name, gameObject, false, true, false);

		m_loadingScreenScript = m_loadingScreen.GetComponent<UiLoadingScreen>();
    }

    void LoadInternetManager()
    {
        GameObject internetConInstance = Resources.Load("Prefabs/UI/Loading/PfUiInternetConnectivityManager") as GameObject;

		internetConnectivityManager = Q.Utils.GameObjectUtils.UIInstantiate(internetConInstance, internetConInstance.name, gameObject, false, true, false).GetComponent<UiInternetConnectivityManager>();
    }

    void LoadMiniLoadingUI()
    {
        GameObject uiMiniLoading = Resources.Load("Prefabs/UI/Loading/PfUiMiniLoadingPanel") as GameObject;

        m_uiMiniLoading = Q.Utils.GameObjectUtils.UIInstantiate(uiMiniLoading, uiMiniLoading.name, gameObject, false, false, false).GetComponent<UiMiniLoading>();
    }

    /// <summary>
    /// Every call, whether showing or hiding, resets the progress text, debug text and bar to empty
    /// and zero, so a screen shown again never keeps values from its previous use; only the RTF
    /// message handling depends on the flag.
    /// </summary>
    public void EnableLoadingScreen(bool enable)
    {
        m_loadingScreen.SetActive(enable);

        m_loadingScreenScript.SetProgressMessage(string.Empty);

        m_loadingScreenScript.SetDebugMessage(string.Empty);

        m_loadingScreenScript.SetProgress(0.0f);


		if(enable)
		{
            Debug.Log("Enable Rtf message");
			m_loadingScreenScript.ShowRtfMessage();
		}
		else
		{
            m_loadingScreenScript.DisableRtfMessages();
		}
    }

    public void EnableLoadingScreenWithoutRTFMessafe()
    {
        m_loadingScreen.SetActive(true);

        m_loadingScreenScript.SetProgressMessage(string.Empty);

        m_loadingScreenScript.SetDebugMessage(string.Empty);

        m_loadingScreenScript.SetProgress(0.0f);

        m_loadingScreenScript.DisableRtfMessages();

        m_loadingScreenScript.HideRtfMessage();
    }

    public void EnableMiniLoadingScreen(bool enable)
    {
        m_uiMiniLoading.gameObject.SetActive(enable);
    }
   
    public void RefreshAudioManager ()
    {
        if (m_audioManager == null)
        {
            return;
        }

        // A stored value of 1 means off; a missing key defaults to 0, so music and sound start
        // enabled.
        m_audioManager.IsMusicOff      = PlayerPrefs.GetInt("Is_Music_Off", 0) == 1;
        m_audioManager.IsSoundOff      = PlayerPrefs.GetInt("Is_Sound_Off", 0) == 1;

        m_audioManager.OnSettingsChanged();
    }

    /// <summary>
    /// Only writes and saves the preferences; the audio manager picks them up when
    /// RefreshAudioManager is called afterwards.
    /// </summary>
    public void ToggleAudioSettings (bool disableSound, bool disableMusic)
    {
        PlayerPrefs.SetInt("Is_Music_Off", disableMusic ? 1 : 0);
        PlayerPrefs.SetInt("Is_Sound_Off", disableSound ? 1 : 0);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// On the first launch both keys are created with defaults. On later launches AppOpenCount is
    /// lowered by one while above zero: for example, 3 becomes 2 and 0 stays 0.
    /// </summary>
    void SetupRateUsPopupData ()
    {
        // reset open count

        if (PlayerPrefs.HasKey("AppOpenCount") == false)
        {
            PlayerPrefs.SetInt("AppOpenCount", 0);
        }
        else
        {
            var openCount = PlayerPrefs.GetInt("AppOpenCount");

            if (openCount > 0)
            {
                openCount -= 1;

                PlayerPrefs.SetInt("AppOpenCount", openCount);
            }
        }

        // reset rate

        if (PlayerPrefs.HasKey("RateUsStatus") == false)
        {
            // RateUsStatus is only written when absent, so a status saved earlier is never
            // overwritten here.
            PlayerPrefs.SetInt("RateUsStatus", (int)RateUsStatus.NEVER_AND_SKIP);
        }
    }

    #region DEINIT

    /// <summary>
    /// Does not tear anything down itself; it only switches Update into UpdateDeInitGame, which
    /// starts at step 1 on the following Update.
    /// </summary>
    public void RestartGame()
    {
		m_gameMode = false;
        m_deInitGameState = 1;
    }

    /// <summary>
    /// Each call performs one step and moves to the next, so the restart spans several frames.
    /// Unity completes SceneManager.LoadScene on a later frame, so this lets each load take effect
    /// before the following step.
    /// </summary>
    private void UpdateDeInitGame()
    {

        switch(m_deInitGameState)
        {
            case 1:
                EnableLoadingScreen(true);
                UnityEngine.SceneManagement.SceneManager.LoadScene("EmptyScene");
                m_deInitGameState = 2;
                break;

            case 2:
                if(FVApplication.instance.m_references.m_uiCanvas != null && FVApplication.instance.m_references.m_uiCanvas.gameObject != null)
                    Destroy(FVApplication.instance.m_references.m_uiCanvas.gameObject);
                m_deInitGameState = 3;
                break;

            case 3:
                // Pops states until none is current, so every pushed state is removed before the
                // loading state is pushed again in step 4.
                while (Q.Game.QStateManager.instance.GetCurrentState() != null)
                {
                    Q.Game.QStateManager.instance.PopImmediate();
                }
                m_deInitGameState = 4;
                break;

            case 4:
                UnityEngine.SceneManagement.SceneManager.LoadScene("startup");
                Q.Game.QStateManager.instance.PushIndependantState(new GSGameLoading());
                m_deInitGameState = 5;
                break;

            case 5:
                // The loading state pushed in step 4 is not updated until step 100 restores
                // m_gameMode, so it only begins running after this cleanup. Update's null checks
                // cover the particle and audio managers cleared here.
                if(particleManager != null)
				{
					particleManager.DeInit();
				}
				particleManager = null;

				if(m_audioManager != null)
				{
					m_audioManager.DeInit();
				}
				m_audioManager = null;

                Delegates.FVDelegatesAndEvents.Clear();

                internetConnectivityManager.Clear();

                MonoEventSender.Clear();

				m_eventManager.Reset();
				
				m_references = null;
				m_serviceCallManager = null;

                if (m_session != null)
                {
                    m_session.DeInit();
                }
                m_session = null;

				m_touchEventSender.UnRegisterAll();

                m_deInitGameState = 100;
                break;

            // Game mode resumes; m_deInitGameState stays at 100 until the next RestartGame resets
            // it to 1.
            case 100:
				
				m_gameMode = true;
                break;

        }
    }

    #endregion

    public void OnDisable()
    {
        Debug.LogError("APPLICATION DISABLED");
    }

    /// <summary>
    /// Records the pause flag and forwards it to OnApplicationPaused subscribers; Unity passes true
    /// when the app is paused and false when it resumes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        wasGamePaused = pauseStatus;

        if (OnApplicationPaused != null)
        {
            OnApplicationPaused(pauseStatus);
        }
    }

    void OnDestroy()
    {
    }
    #endregion
}
