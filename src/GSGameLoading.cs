using Model;
using Q.Game;
using UnityEngine;

/// <summary>
/// The first state. Builds the managers of one run, logs in (from the stored USER_ID and TOT, or
/// through the login screen), loads the master data and the server time, then loads the player's
/// farm through FVGPSession and hands over to GSGamePlay once the content packs
/// (BundleVersionManifestManager, started with the master data) are fetched. Each Update does
/// one step, so the loading bar can advance.
/// </summary>
public class GSGameLoading : QGPState
{
    public const int STATE_ID = 1;

    public const string loginUIPath = "Prefabs/UI/Login/PfUiLoginUI";

    private enum eStep
    {
        SETUP,
        LOGIN,
        WAITING_FOR_LOGIN,
        LOAD_MASTER_DATA,
        WAITING_FOR_MASTER_DATA,
        CREATE_SESSION,
        LOADING_SESSION,
        DONE,
    }

    /// <summary>
    /// Level, product, building and map region properties, game constants and the server time.
    /// </summary>
    private const int MASTER_DATA_COUNT = 6;

    /// <summary>
    /// The share of the loading bar that the master data fills; the session fills the rest.
    /// </summary>
    private const float MASTER_DATA_PROGRESS = 0.1f;

    private eStep m_step;
    private int m_masterDataLoaded;
    private bool m_masterDataFailed;
    private FVGPSession m_session;
    private GSGamePlay m_gamePlayState;
    private BundleVersionManifestManager m_bundleManager;

    public GSGameLoading() : base(STATE_ID)
    {
    }

    /// <summary>
    /// Nothing is built here: on a restart this state is pushed before FVApplication drops the
    /// previous run's managers, so the setup waits for the first Update.
    /// </summary>
    public override void Start()
    {
        m_step = eStep.SETUP;
    }

    public override void End()
    {
    }

    public override void Update()
    {
        if (m_bundleManager != null)
        {
            m_bundleManager.Update();
        }

        switch (m_step)
        {
            case eStep.SETUP:
                Setup();
                m_step = eStep.LOGIN;
                break;

            case eStep.LOGIN:
                if (PlayerPrefs.HasKey("USER_ID") && PlayerPrefs.HasKey("TOT"))
                {
                    FVApplication.instance.m_serviceCallManager.SetLoginDetailsForce(PlayerPrefs.GetString("TOT"), PlayerPrefs.GetString("USER_ID"));
                    m_step = eStep.LOAD_MASTER_DATA;
                }
                else
                {
                    ShowLoginUI();
                    m_step = eStep.WAITING_FOR_LOGIN;
                }
                break;

            case eStep.WAITING_FOR_LOGIN:
                break;

            case eStep.LOAD_MASTER_DATA:
                m_bundleManager = new BundleVersionManifestManager();
                m_bundleManager.Start(FVApplication.instance);
                LoadMasterData();
                m_step = eStep.WAITING_FOR_MASTER_DATA;
                break;

            case eStep.WAITING_FOR_MASTER_DATA:
                if (m_masterDataLoaded == MASTER_DATA_COUNT)
                {
                    m_step = eStep.CREATE_SESSION;
                }
                break;

            case eStep.CREATE_SESSION:
                m_gamePlayState = new GSGamePlay();
                m_session = new FVGPSession(m_gamePlayState.OnSwitchSession);
                FVApplication.instance.SetSession(m_session);
                m_session.LoadMyMap();
                m_step = eStep.LOADING_SESSION;
                break;

            case eStep.LOADING_SESSION:
                if (m_bundleManager.IsInitialized && m_session.LoadUpdate())
                {
                    m_step = eStep.DONE;
                    QStateManager.instance.PopImmediate();
                    QStateManager.instance.PushIndependantState(m_gamePlayState);
                }
                else
                {
                    FVApplication.instance.loadingScreenScript.SetProgress(Mathf.Max(MASTER_DATA_PROGRESS, m_session.LoadingProgress));
                }
                break;

            case eStep.DONE:
                break;
        }
    }

    /// <summary>
    /// The server calls, references, audio, particles and localisation of this run. The
    /// localisation manager is registered once per launch and is kept across restarts.
    /// </summary>
    private void Setup()
    {
        FVApplication application = FVApplication.instance;

        application.m_serviceCallManager = new GameObject("ServiceCallManager").AddComponent<ServiceCallManager>();

        application.m_references = new GameReferences();
        application.m_references.Init(application.gameObject);

        application.m_audioManager = new FVAudioManager();
        application.m_audioManager.Init();
        application.RefreshAudioManager();

        application.particleManager = new FVParticleManager();
        application.particleManager.Init(new GameObject("Particles"));

        if (application.LocalizationManager == null)
        {
            application.LocalizationManager = LocalisationFramework.LocalisationManager.CreateAndInit();
            LocalisationFramework.LocalisationManager.SetInstance(application.LocalizationManager);
        }

        application.SetActiveSessionType(FVApplication.eSessionTypes.Main);
        application.EnableLoadingScreen(true);
    }

    private void ShowLoginUI()
    {
        GameObject go = Resources.Load(loginUIPath) as GameObject;
        QDebug.Assert(go != null);
        UiLoginUI loginUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, FVApplication.instance.m_references.m_uiCanvas.gameObject, false, true, false).GetComponent<UiLoginUI>();
        loginUI.Init(OnLoggedIn);
    }

    /// <summary>
    /// The login screen has stored USER_ID and TOT, and the login call has set the login details.
    /// </summary>
    private void OnLoggedIn()
    {
        FVApplication.instance.EnableLoadingScreen(true);
        m_step = eStep.LOAD_MASTER_DATA;
    }

    #region Master data

    private void LoadMasterData()
    {
        m_masterDataLoaded = 0;
        m_masterDataFailed = false;
        FVApplication.instance.loadingScreenScript.SetProgressAndMessage("Loading game data", 0f);

        ServiceCallManager serviceCallManager = FVApplication.instance.m_serviceCallManager;
        FVServerData serverData = FVApplication.instance.m_references.m_serverData;
        serviceCallManager.LoadLevelProperties(MasterDataCallback<FVLevelPropertyData[]>(serverData.OnLevelPropertiesLoaded));
        serviceCallManager.LoadProductProperties(MasterDataCallback<FVProductPropertyData[]>(serverData.OnProductPropertiesLoaded));
        serviceCallManager.LoadBuildingProperties(MasterDataCallback<FVPlacableUnitPropertyData[]>(serverData.OnBuildingPropertiesLoaded));
        serviceCallManager.LoadMapRegionProperties(MasterDataCallback<FVMapRegionData[]>(serverData.OnMapRegionPropertiesLoaded));
        serviceCallManager.LoadGameConstantsData(MasterDataCallback<FVServerConstantsData>(serverData.OnGameConstantsLoaded));
        serviceCallManager.GetServerTime(new QServerTime(), MasterDataCallback<DateTimeServiceCall.Time>(time => serviceCallManager.serverTime.SetServerTime(time.dateTime)));
    }

    /// <summary>
    /// The callback for one piece of master data: what arrives is stored and counted. A failed call
    /// leaves loading waiting with a message on the loading screen; the first failure is the one
    /// reported.
    /// </summary>
    private System.Action<object> MasterDataCallback<T>(System.Action<T> store) where T : class
    {
        return obj =>
        {
            T data = obj as T;
            if (data == null)
            {
                if (!m_masterDataFailed)
                {
                    m_masterDataFailed = true;
                    FVApplication.instance.loadingScreenScript.ShowPopupOnLoadingScreen("Could not load the game data. Please check your internet connection and restart the game.");
                }
                return;
            }
            store(data);
            OnMasterDataLoaded();
        };
    }

    private void OnMasterDataLoaded()
    {
        m_masterDataLoaded++;
        FVApplication.instance.loadingScreenScript.SetProgress(MASTER_DATA_PROGRESS * m_masterDataLoaded / MASTER_DATA_COUNT);
    }

    #endregion
}
