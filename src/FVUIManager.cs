/*
 * Drives the farm game's screen-space UI: it builds each panel from Resources once, rebinds the
 * panels to the current session on every Init or ReInit, and keeps at most one tracked panel open
 * at a time. HUD buttons and clicks on buildings route into MakePanelActive. That method checks
 * the per-panel visibility flags, fades the HUD out, tears down the previous panel and initialises
 * the new one. Popups are queued through PushPopup and built one at a time in Update. Update also
 * runs the delayed building-click dispatch and fades the HUD back in once no panel, popup or
 * forced fade remains. Init must run before any click handler, because every handler uses the
 * bound player data and controllers.
 */
using UnityEngine;
using UnityEngine.UI;
using Q;
using Firebase.Analytics;
using System.Collections.Generic;
using System.Collections;

public class FVUiManager : MonoBehaviour, ITouchReciever
{

	public TextToSpeechAcrossAllPlateform textToSpeechController;
	/// <summary>
	/// Popup inputs for the caterpillar screens. The instantiation delegate receives this object as
	/// its PopupInputs argument and casts it back with 'as' to read the attack ID, result, away
	/// flag and close callback.
	/// </summary>
	public class CaterpillarPopupInputs : PopupInputs
	{
		public System.Action<bool, int> onClose;
		public int attackID;
		public CaterpillarGetStatusServiceCall.Response result;
		public bool wasUserAwaywhenAttacked;
	}

	/// <summary>
	/// Queued description of one popup: the delegate that builds it when its turn comes, data
	/// handed back to that delegate, and whether the HUD should fade out while the popup is shown.
	/// </summary>
	public class PopupInputs
	{
		public ReturnPopUpbaseDelegate popupInstantiationDelegate;
		public object userData;
		public bool shouldHUDFadeOut;

		public PopupInputs()
		{

		}

		public PopupInputs(ReturnPopUpbaseDelegate del, object userData)
		{
			popupInstantiationDelegate = del;
			this.userData = userData;
		}
	}

	/// <summary>
	/// Called from Update when the popup reaches the head of the queue. It must return a popup,
	/// which becomes m_currentPopup and holds back the rest of the queue until that reference
	/// compares equal to null.
	/// </summary>
	public delegate UiPopupBase ReturnPopUpbaseDelegate(PopupInputs obj);

	/// <summary>
	/// Panel kinds recorded in m_currentActivePanelType. Only some kinds have cases in
	/// CanThisPanelBeVisible, CanThisPanelBlockMouseInput, InitPanel and DeInitPanel; a kind
	/// missing from the first two reaches the trailing QDebug.Assert and yields false.
	/// </summary>
	public enum ePanelsType
	{
		NONE,
		SHOP_PANEL,
		OPTION_PANEL,
		MARKET_PANEL,
		ORDER_BOARD,
		BARN_UI,
		FEED_UI,
		DEAL_UI,
		WEEKEND_UI,
		LEADERBOARD_UI,
		ACHEIVEMENT_UI,
		rewardedvideo_UI,
		splashvideo_UI,
	}

	/// <summary>
	/// Kind of the panel that MakePanelActive last opened, or NONE when no tracked panel is open.
	/// The mouse handlers read it to decide whether to consume input.
	/// </summary>
	public ePanelsType m_currentActivePanelType = ePanelsType.NONE;

	private string fbLink = "https://www.facebook.com/examplefarmstudio/";
	public string FloatUnit = "float-2469";
	/// <summary>
	/// Prefab instantiated by StartMiniGames; it is assigned in the Inspector rather than loaded
	/// from Resources.
	/// </summary>
	public GameObject miniGamesPanel;
	/// <summary>
	/// These controllers are hidden from the Inspector and filled in by GenerateUiPanels, which
	/// instantiates a prefab only while its field is still null, so later ReInit calls reuse the
	/// same objects.
	/// </summary>
	[HideInInspector]
	public UiShopController m_shopController;
	[HideInInspector]
	public Options.UiOptionMenuController m_UiOptionMenuController;
	[HideInInspector]
	public UiMyMarket m_myMarketController;
	[HideInInspector]
	public UiOrderBoard m_orderboardController;
	[HideInInspector]
	public UiUserHUDOptions m_userHUDOptionsController;
	[HideInInspector]
	public UiGuestHUDOptions m_guestHUDOptionsController;
	[HideInInspector]
	public UiBarnUI m_barnUI;
	[HideInInspector]
	public UiFeedUI m_feedUI;
	[HideInInspector]
	public UiDealBoard m_DealUI;
	[HideInInspector]
	public UiCaterpillarHUDOptions m_caterpillarHUD;
	[HideInInspector]
	public NSGameWeekend.UiWeekendPanel m_GameWeekendUI;

	[HideInInspector]
	public UiMiniGamePopup m_MiniGameManager;
	[HideInInspector]
	public LeaderBoardPanelController m_LeaderBoardPanelController;
	[HideInInspector]
	public AcheivementPanelController m_AchievementPanelController;
	[HideInInspector]
	public rewardedPanelController m_rewardPanelController;
	[HideInInspector]
	public splashvideocontroller m_splashvideoController;


	/// <summary>
	/// Set at the end of Init. Init asserts that it is still false, so any later setup must go
	/// through ReInit.
	/// </summary>
	private bool m_isInited;
	/// <summary>
	/// Gate flags, all true by default and toggled by the Can...BeVisible setters. Click handlers
	/// check them before opening a panel, and CanThisPanelBeVisible checks them again inside
	/// MakePanelActive.
	/// </summary>
	private bool m_canGuestHUDOptionsBeShown = true;
	private bool m_canOptionsScreenBeShown = true;
	/// <summary>
	/// Lets OnPlacableUnitClicked still accept a market stall while m_canOptionsScreenBeShown is
	/// false.
	/// </summary>
	private bool m_canOptionsScreenBeShownForMarketOnly = true;
	private bool m_canStoreBeShown = true;
	private bool m_canUserHUDOptionsBeShown = true;
	private bool m_canMyMarketBeShown = true;
	private bool m_canOrderBoardBeShown = true;
	private bool m_canBarnBeShown = true;
	private bool m_canFeedUiBeShown = true;
	private bool m_canInappBeShown = true;
	private bool m_canDealBeShown = true;
	private bool m_canUpgradesBeShown = true;
	private bool m_canGameWeekendBeShown = true;

	private Model.FVPlacableUnitDataList m_placableUnitList;
	private FVPlacedUnitAndMapAdapter m_placedUnitAndMapAdapter;
	private FVPlacedUnitManager m_placedUnitManger;
	private FVUnitOnMapPlacer m_unitOnMapPlacer;
	private FVUserSession m_userSession;
	private FVPlayerDataAdapter m_playerdata;
	private Model.FVGridSettings m_gridSettings;
	/// <summary>
	/// Callbacks supplied by the owner and rebound by both Init and ReInit. The string passed to
	/// the farm-loading callback is a guest user ID.
	/// </summary>
	private System.Action<string, bool> m_OnLoadOtherUserFarmActionCallback;
	private System.Action<FVUnitOnMap> m_centerTheCameraDelegate;
	private System.Action m_OnGuestUserBackActionCallback;
	private Delegates.ReturnBoolDelegate m_isTruckReady;
	private Delegates.GetProductData m_getProductDataDelegate;
	Model.FVStorageUnitData m_storageData;
	TutorialProperties m_tutorialProperties;
	/// <summary>
	/// The open panel's GameObject. Besides MakePanelActive, the settings, help, upgrade and in-app
	/// screens set it directly without touching m_currentActivePanelType, and their close callbacks
	/// clear it. While it is non-null, Update does not fade the HUD back in.
	/// </summary>
	private GameObject m_currentActivePanel = null;
	/// <summary>
	/// While true, Update skips its fade-in step, so the HUD stays faded even when no panel or
	/// popup is open.
	/// </summary>
	private bool forceFadeOutHUD = false;
	private GameObject m_previousPanel = null;
	private GameObject m_levelUpPopUp = null;
	private GameObject m_notificationPopup = null;
	/// <summary>
	/// Counts down by a fixed 0.04 per frame while isHighlighting is true, not by elapsed time.
	/// Starting from 60 it drops below 1 after about 1476 frames, and then HighlightIcons(false)
	/// runs.
	/// </summary>
	public float highlightTimer = 60f;
	private bool isHighlighting = false;
	/// <summary>
	/// Seconds left before Update dispatches the stored building click. OnPlacableUnitClicked sets
	/// it, and Update counts it down with Time.deltaTime while m_buildingClickedDelayUI is true.
	/// </summary>
	private float m_buildingClickedDelay = 0.5f;
	private bool m_buildingClickedDelayUI = false;
	private FVUnitOnMap m_buildingClicked;
	/// <summary>
	/// Popup currently on screen; only Update assigns it. The queue check relies on Unity's
	/// overloaded equality, under which a destroyed component compares equal to null.
	/// </summary>
	private UiPopupBase m_currentPopup;
	/// <summary>
	/// First-in, first-out list of popups waiting to be built. Update takes index 0 only when no
	/// popup is current, so at most one queued popup is on screen.
	/// </summary>
	private List<PopupInputs> m_popupQueue = new List<PopupInputs>();

	public bool IsInited
	{
		get
		{
			return m_isInited;
		}
	}
	private FVGPSession m_Session;
	/// <summary>
	/// Registers this object with the application's touch sender; the OnMouse handlers below
	/// receive callbacks through that registration.
	/// </summary>
	void Start()
	{
		FVApplication.instance.touchEventSender.Register(this, 9);
	}

	/// <summary>
	/// First-time setup: stores the owner's data and callbacks, caches the session, then builds or
	/// rebinds every panel. GenerateUiPanels reads these fields, so every assignment must come
	/// before that call.
	/// </summary>
	public void Init(Model.FVPlacableUnitDataList _placableUnitList, FVUserSession userSession, Model.FVGridSettings gridSettings, FVPlayerDataAdapter playerdata,
		System.Action OnGuestUserBackActionCallback,
		Delegates.ReturnBoolDelegate isTruckReady,
		System.Action<string, bool> OnLoadOtherUserFarmActionCallback,
		Delegates.GetProductData getProductDataDelegate,
		System.Action<FVUnitOnMap> centerTheCameraDelegate,
		Model.FVStorageUnitData storageData,
		TutorialProperties tutorialProperties,
		FVUnitOnMapPlacer unitOnMapPlacer)
	{
		QDebug.Assert(!IsInited, string.Empty);

		m_OnGuestUserBackActionCallback = OnGuestUserBackActionCallback;
		m_OnLoadOtherUserFarmActionCallback = OnLoadOtherUserFarmActionCallback;
		m_centerTheCameraDelegate = centerTheCameraDelegate;
		m_isTruckReady = isTruckReady;
		m_storageData = storageData;
		m_tutorialProperties = tutorialProperties;
		m_gridSettings = gridSettings;
		m_getProductDataDelegate = getProductDataDelegate;
		
		m_userSession = userSession;
		m_placableUnitList = _placableUnitList;
		// The adapter and the manager are read from userSession, so that argument must not be
		// null.
		m_placedUnitAndMapAdapter = userSession.placedUnitAndMapAdapter;
		m_placedUnitManger = userSession.PlacedUnitManager;
		m_playerdata = playerdata;
		m_unitOnMapPlacer = unitOnMapPlacer;
		m_Session = FVApplication.instance.m_session;
		GenerateUiPanels();

		m_isInited = true;
	}

	/// <summary>
	/// Rebinds the same fields as Init and regenerates the panels, but without the IsInited assert;
	/// m_Session keeps the value that Init cached.
	/// </summary>
	public void ReInit(Model.FVPlacableUnitDataList _placableUnitList, FVUserSession userSession, Model.FVGridSettings gridSettings, FVPlayerDataAdapter playerdata,
		System.Action OnGuestUserBackActionCallback,
		Delegates.ReturnBoolDelegate isTruckReady,
		System.Action<string, bool> OnLoadGuestUserActionCallback,
		Delegates.GetProductData getProductDataDelegate,
		System.Action<FVUnitOnMap> centerTheCameraDelegate,
		Model.FVStorageUnitData storageData,
		TutorialProperties tutorialProperties,
		FVUnitOnMapPlacer unitOnMapPlacer)
	{
		m_OnGuestUserBackActionCallback = OnGuestUserBackActionCallback;
		m_OnLoadOtherUserFarmActionCallback = OnLoadGuestUserActionCallback;
		m_centerTheCameraDelegate = centerTheCameraDelegate;
		m_isTruckReady = isTruckReady;
		m_storageData = storageData;
		m_tutorialProperties = tutorialProperties;
		m_getProductDataDelegate = getProductDataDelegate;
		m_placableUnitList = _placableUnitList;

		m_userSession = userSession;
		m_placedUnitAndMapAdapter = userSession.placedUnitAndMapAdapter;
		m_placedUnitManger = userSession.PlacedUnitManager;
		m_playerdata = playerdata;
		m_gridSettings = gridSettings;
		m_unitOnMapPlacer = unitOnMapPlacer;
		GenerateUiPanels();
	}

	public void Enable(bool en)
	{
		gameObject.SetActive(en);
	}

	/// <summary>
	/// Forgets the tracked panel without hiding its GameObject or running DeInitPanel. Afterwards
	/// Update can fade the HUD back in if nothing else is open.
	/// </summary>
	public void Reset()
	{
		m_currentActivePanel = null;
		m_currentActivePanelType = ePanelsType.NONE;
	}

	/// <summary>
	/// Passing true fades the HUD out at once. Passing false only clears the flag; the HUD then
	/// fades back in on a later Update once no panel or popup remains.
	/// </summary>
	public void ForceFadeOutHUD(bool enable)
	{
		forceFadeOutHUD = enable;
		if (forceFadeOutHUD)
		{
			Debug.Log("ForceFadeOutHUD:" + enable + " " + StackTraceUtility.ExtractStackTrace());
			StartHUDFadeOut(true);
		}
	}

	/// <summary>
	/// Hides the leaderboard directly, without MakePanelActive, so m_currentActivePanel and its
	/// type are left unchanged.
	/// </summary>
	public void LeaderBoardPanelCloseButton()
	{
		m_LeaderBoardPanelController.gameObject.SetActive(false);
	}
	/// <summary>
	/// The achievements panel is hidden the same direct way.
	/// </summary>
	public void AchievementPanelCloseButton()
	{
		m_AchievementPanelController.gameObject.SetActive(false);
	}

	/// <summary>
	/// Creates each panel on first use. It then calls Init when the controller reports it is not
	/// initialised yet, or ReInit to rebind it to the current player, session and callbacks. The
	/// leaderboard, rewarded-video, splash-video and achievement panels are only instantiated here;
	/// the rewarded panel gets its Init when it is opened.
	/// </summary>
	void GenerateUiPanels()
	{
		if (m_userHUDOptionsController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/HUD/PfUiUserHUDOptions") as GameObject;
			m_userHUDOptionsController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject).GetComponent<UiUserHUDOptions>();
		}

		if (!m_userHUDOptionsController.IsInited)
		{
			// The HUD receives this class's click handlers, so HUD buttons route back into the
			// panel logic in this class.
			m_userHUDOptionsController.Init(m_playerdata.m_playerData.m_userData,
				null, OnClickShop,
				OnClickHelp, OnClickInApp, OnLoadMarketButtonClicked, OnOrderboardButtonClicked, OnDealsButtonClicked, OnLoadOtherUserFarmButtonClicked, OnClickSetting, ShowNotificationsUI, OnClickRealFarming, OnClickMiniGames, FVApplication.instance.m_session.NotificationRoutine.GetNotificationCount, Zooming,OnLeaderBoardUIClicked, OnAcheivementUIClicked,OnrewardedvideoUIClicked,OnsplashvideoClicked);


		}
		else
		{
			m_userHUDOptionsController.ReInit(m_playerdata.m_playerData.m_userData,
				null, OnClickShop,
				OnClickHelp, OnClickInApp, OnLoadMarketButtonClicked, OnOrderboardButtonClicked, OnDealsButtonClicked, OnLoadOtherUserFarmButtonClicked, OnClickSetting, ShowNotificationsUI, OnClickRealFarming, OnClickMiniGames, FVApplication.instance.m_session.NotificationRoutine.GetNotificationCount, Zooming, OnLeaderBoardUIClicked, OnAcheivementUIClicked,OnrewardedvideoUIClicked,OnsplashvideoClicked);

		}

		if (m_guestHUDOptionsController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/HUD/PfUiGuestHUDOptions") as GameObject;
			m_guestHUDOptionsController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject).GetComponent<UiGuestHUDOptions>();
		}

		if (!m_guestHUDOptionsController.IsInited)
		{
			m_guestHUDOptionsController.Init(m_playerdata.m_playerData.m_userData, OnGuestPageBackButtonClicked, OnLoadMarketButtonClicked);
		}
		else
		{
			m_guestHUDOptionsController.ReInit(m_playerdata.m_playerData.m_userData, OnGuestPageBackButtonClicked, OnLoadMarketButtonClicked);
		}

		if (m_barnUI == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/Options/PfUiBarnUI") as GameObject;
			m_barnUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject).GetComponent<UiBarnUI>();
		}

		if (!m_barnUI.IsInited)
		{
			// GetBarn's result is dereferenced directly, so a barn must be returned when this
			// runs.
			m_barnUI.Init(m_placableUnitList.GetPlacableUnitData(Model.ePlacableUnitType.BARN), FVApplication.instance.m_session.userSession.PlacedUnitManager.GetBarn().m_placedUnitPlayerData, m_storageData, m_playerdata.m_playerData.GetInventoryItemCount, FVApplication.instance.m_session.userSession.GetBarnCapacity, FVApplication.instance.m_session.userSession.GetNextLevelBarnCapacity, m_getProductDataDelegate, m_playerdata.m_playerData.m_allInventoryItemsList, CloseBarn, m_userSession.DoUpgradeBarn);
		}
		else
		{
			m_barnUI.ReInit(m_placableUnitList.GetPlacableUnitData(Model.ePlacableUnitType.BARN), FVApplication.instance.m_session.userSession.PlacedUnitManager.GetBarn().m_placedUnitPlayerData, m_storageData, m_playerdata.m_playerData.GetInventoryItemCount, FVApplication.instance.m_session.userSession.GetBarnCapacity, FVApplication.instance.m_session.userSession.GetNextLevelBarnCapacity, m_getProductDataDelegate, m_playerdata.m_playerData.m_allInventoryItemsList, CloseBarn, m_userSession.DoUpgradeBarn);
		}


		if (m_feedUI == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/FeedUi/PfUiFeedPanel") as GameObject;
			m_feedUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject).GetComponent<UiFeedUI>();
		}

		if (!m_feedUI.IsInited)
		{
			m_feedUI.Init(m_getProductDataDelegate, m_placableUnitList, m_placedUnitAndMapAdapter, CloseFeedUI);
		}
		else
		{
			m_feedUI.ReInit(m_getProductDataDelegate, m_placableUnitList, m_placedUnitAndMapAdapter, CloseFeedUI);
		}

		if (m_shopController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/Store/PfUiStorePanel") as GameObject;
			m_shopController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiShopController>();
		}

		if (!m_shopController.IsInited)
		{
			m_shopController.Init(m_placableUnitList, m_placedUnitManger, m_tutorialProperties, m_unitOnMapPlacer, CloseShop);
		}
		else
		{
			m_shopController.ReInit(m_placableUnitList, m_placedUnitManger, m_tutorialProperties, m_unitOnMapPlacer, CloseShop);
		}

		if (m_myMarketController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/Market/PfUiMarketPanel") as GameObject;
			m_myMarketController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiMyMarket>();
		}

		if (!m_myMarketController.IsInited)
		{
			m_myMarketController.Init(FVApplication.instance.m_session.userSession.PlacedUnitManager.GetMarket(), m_playerdata.m_playerData.m_myMarketBoxes, m_playerdata, OnMarketBackButtonClicked, m_playerdata.IsThisMe);
		}
		else
		{
			m_myMarketController.ReInit(FVApplication.instance.m_session.userSession.PlacedUnitManager.GetMarket(), m_playerdata.m_playerData.m_myMarketBoxes, m_playerdata, OnMarketBackButtonClicked, m_playerdata.IsThisMe);
		}

		if (m_orderboardController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/Order/PfUiOrderboardPanel") as GameObject;
			m_orderboardController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiOrderBoard>();
		}

		if (!m_orderboardController.IsInited)
		{
			m_orderboardController.Init(m_playerdata.m_playerData.m_orderBoardBoxes, m_playerdata, m_isTruckReady, OnOrderboardBackButtonClicked);
		}
		else
		{
			m_orderboardController.ReInit(m_playerdata.m_playerData.m_orderBoardBoxes, m_playerdata, m_isTruckReady, OnOrderboardBackButtonClicked);
		}

		if (m_LeaderBoardPanelController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/LeaderBoard/LeaderBoardPanel") as GameObject;
			m_LeaderBoardPanelController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<LeaderBoardPanelController>();
		}
		if (m_rewardPanelController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/rewardedvideo/rewardedvideoPanel") as GameObject;
			m_rewardPanelController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, false).GetComponent<rewardedPanelController>();
		}
		if (m_splashvideoController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/splashvideo/splashvideoPanel") as GameObject;
			m_splashvideoController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, false).GetComponent<splashvideocontroller>();
		}
		if (m_AchievementPanelController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/LeaderBoard/AchievementsPanel") as GameObject;
			m_AchievementPanelController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<AcheivementPanelController>();

		}

		if (m_UiOptionMenuController == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/Options/PfUiOptions") as GameObject;
			m_UiOptionMenuController = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject).GetComponent<Options.UiOptionMenuController>();
		}

		if (!m_UiOptionMenuController.IsInited)
		{
			m_UiOptionMenuController.Init(m_placedUnitAndMapAdapter, m_getProductDataDelegate, m_centerTheCameraDelegate, m_tutorialProperties, ClosedOptionsMenu);
		}
		else
		{
			m_UiOptionMenuController.ReInit(m_placedUnitAndMapAdapter, m_getProductDataDelegate, m_centerTheCameraDelegate, m_tutorialProperties, ClosedOptionsMenu);
		}

		//Deal Board
		if (m_DealUI == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/DealBoard/PfUiDealBoardPanel") as GameObject;
			m_DealUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject).GetComponent<UiDealBoard>();
		}

		if (!m_DealUI.IsInited)
		{
			m_DealUI.Init(CloseDealUI, OnLoadOtherUserMarketButtonClicked);
		}
		else
		{
			m_DealUI.ReInit(CloseDealUI, OnLoadOtherUserMarketButtonClicked);
		}

		//Game Weekend

		if (m_GameWeekendUI == null)
		{
			GameObject go = Resources.Load("Prefabs/UI/Weekend/PfUiWeekendPanel") as GameObject;
			m_GameWeekendUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<NSGameWeekend.UiWeekendPanel>();
		}

		if (!m_GameWeekendUI.IsInited)
		{
			m_GameWeekendUI.Init(m_playerdata, OnLoadOtherUserFarmButtonClicked, CloseGameWeekend);
		}
		else
		{
			// The weekend panel's ReInit takes no arguments, so the player data and callbacks from
			// its first Init stay bound.
			m_GameWeekendUI.ReInit();
		}

		// Moving the particle layer to the last sibling draws it above the panels just created,
		// because uGUI renders later siblings on top.
		FVApplication.instance.m_references.m_uiParticles.transform.SetAsLastSibling();

		ShowFloatUnit(FloatUnit);
	}

	public void RefreshFriendsUI()
	{
	}

	public void ShowFloatUnit(string showUnit)
	{
	}

	/// <summary>
	/// Central open and close routine. Opening does nothing for NONE, or when CanThisPanelBeVisible
	/// refuses. Otherwise it fades the HUD, tears down and hides any tracked panel, records that
	/// panel as previous, then activates the new one and runs InitPanel with userData. Closing
	/// tears down by the given type, hides the given panel, and clears tracking even if a different
	/// panel was recorded.
	/// </summary>
	private void MakePanelActive(GameObject panel, ePanelsType type, bool Active, object userData = null)
	{
		if (Active)
		{
			if (type != ePanelsType.NONE)
			{
				if (CanThisPanelBeVisible(type))
				{
					Debug.Log(nameof(MakePanelActive) + ":" + type + " " + Active + StackTraceUtility.ExtractStackTrace());
					StartHUDFadeOut(true);
					// When switching straight from one panel to another, the old one is torn down
					// here so that only one tracked panel stays visible.
					if (m_currentActivePanelType != ePanelsType.NONE)
					{
						DeInitCurrentPanel();
						if (m_currentActivePanel != null)
						{
							m_currentActivePanel.SetActive(false);
						}
						m_currentActivePanelType = ePanelsType.NONE;
					}
					m_previousPanel = m_currentActivePanel;
					m_currentActivePanel = panel;
					m_currentActivePanelType = type;
					m_currentActivePanel.SetActive(true);
					InitPanel(type, userData);
				}
			}
		}
		else
		{ //if it's not active then it's just closing it
			QDebug.Assert(panel != null, string.Empty);

			DeInitPanel(type);

			if (panel != null)
			{
				panel.SetActive(false);
			}
			m_currentActivePanel = null;
			m_currentActivePanelType = ePanelsType.NONE;
		}
	}

	private void DeInitCurrentPanel()
	{
		DeInitPanel(m_currentActivePanelType);
	}

	/// <summary>
	/// Only the options and shop panels need teardown. Every other kind, including kinds with no
	/// case, does nothing.
	/// </summary>
	private void DeInitPanel(ePanelsType type)
	{
		switch (type)
		{
			case ePanelsType.NONE:
				{
					break;
				}

			case ePanelsType.OPTION_PANEL:
				{
					m_UiOptionMenuController.HideOptions();
					break;
				}
			case ePanelsType.SHOP_PANEL:
				{
					m_shopController.OnClosing();
					break;
				}

			case ePanelsType.FEED_UI:
				{
					break;
				}
		}
	}

	/// <summary>
	/// Per-kind setup, run after the panel's GameObject has been activated. The rewarded-video and
	/// splash-video kinds have no case and get no setup here.
	/// </summary>
	private void InitPanel(ePanelsType type, object userData = null)
	{
		switch (type)
		{
			case ePanelsType.MARKET_PANEL:
				{
					m_myMarketController.ResetAndShow();
					break;
				}
			case ePanelsType.OPTION_PANEL:
				{
					m_UiOptionMenuController.Show();
					break;
				}
			case ePanelsType.SHOP_PANEL:
				{
					m_shopController.ForceResetShopState();
					m_shopController.EnableAndDisableShop(true, null);
					break;
				}
			case ePanelsType.ORDER_BOARD:
				{
					m_orderboardController.ResetAndRefresh();
					break;
				}
			case ePanelsType.BARN_UI:
				{
					m_barnUI.Show();
					break;
				}

			case ePanelsType.FEED_UI:
				{
					m_feedUI.Show();
					break;
				}
			case ePanelsType.DEAL_UI:
				{
					m_DealUI.Show();
					break;
				}
			case ePanelsType.WEEKEND_UI:
				{
					// userData arrives boxed. An int is passed on as the club ID; anything else
					// falls back to -1, which is also OnClickGameWeekend's default.
					if (userData != null && userData is int)
					{
						m_GameWeekendUI.OnUIActivated((int)userData);
					}
					else
					{
						m_GameWeekendUI.OnUIActivated(-1);
					}
					break;
				}
			case ePanelsType.LEADERBOARD_UI:
				{
					m_LeaderBoardPanelController.Show();
					break;
				}
			case ePanelsType.ACHEIVEMENT_UI:
				{
					m_AchievementPanelController.Show();
					break;
				}
		}
	}

	/// <summary>
	/// Closes whatever MakePanelActive last opened, using its recorded GameObject and type.
	/// </summary>
	public void CloseCurrentUI()
	{
		DeInitCurrentPanel();
		MakePanelActive(m_currentActivePanel, m_currentActivePanelType, false);
	}

	/// <summary>
	/// Forwards the fade direction to the user HUD. m_userHUDOptionsController must already exist,
	/// so this only works after GenerateUiPanels has run.
	/// </summary>
	public void StartHUDFadeOut(bool fadeout)
	{
		Debug.Log("StartHUDFadeOut:" + fadeout + " " + StackTraceUtility.ExtractStackTrace());
		m_userHUDOptionsController.Fade(fadeout);

		if (!fadeout)
		{
			ShowFloatUnit(FloatUnit);
		}
	}

	public void ShowRateUsPopup()
	{
		// An unset key reads as 0, which is PlayerPrefs.GetInt's default.
		int gameOpenPopValue = PlayerPrefs.GetInt("RateUsStatus");

		//never
		if (gameOpenPopValue == (int)RateUsStatus.NEVER)
			return;

		//already rated
		if (gameOpenPopValue == (int)RateUsStatus.RATED)
			return;

		// Because && binds tighter than ||, NEVER_AND_SKIP always opens the popup, while
		// FIRST_TIME_AND_SKIP opens it only when AppOpenCount is 0. For example,
		// FIRST_TIME_AND_SKIP with a count of 3 shows nothing.
		int appOpenCount = PlayerPrefs.GetInt("AppOpenCount");

		//first time and skip popup next time
		if (gameOpenPopValue == (int)RateUsStatus.NEVER_AND_SKIP || gameOpenPopValue == (int)RateUsStatus.FIRST_TIME_AND_SKIP && appOpenCount == 0)
		{
			LoadRateUsPopup();
		}
	}

	/// <summary>
	/// Queues the rate-us popup; the prefab is loaded and instantiated only when Update dequeues
	/// the entry.
	/// </summary>
	public void LoadRateUsPopup()
	{
		PushPopup(delegate (PopupInputs inputs)
		{
			GameObject go = Resources.Load("Prefabs/UI/PopUps/PfUiRateUsPopup") as GameObject;
			UiRateUsPopup popup = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiRateUsPopup>();
			return popup;
		}, null, true);
	}

	/// <summary>
	/// Shown at once, outside the popup queue, so it can appear alongside a queued popup. The
	/// callback is handed to the name panel together with the current name.
	/// </summary>
	public void ShowNamePanel(System.Action callback)
	{
		GameObject go = Resources.Load("Prefabs/UI/NamePanel/PfUiNamePanel") as GameObject;
		UiNamePanel namePopUp = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiNamePanel>();
		namePopUp.Init(callback, m_playerdata.m_userData.Name);
	}

	/// <summary>
	/// The account data travels in PopupInputs.userData and is read back when the popup is built;
	/// useFacebook is captured by the closure instead.
	/// </summary>
	public void ShowChooseYourAccountPopup(Model.FVUserData userdata, bool useFacebook)
	{
		PushPopup(delegate (PopupInputs inputs)
		{
			Model.FVUserData _userdata = inputs.userData as Model.FVUserData;
			GameObject go = Resources.Load("Prefabs/UI/PopUps/PfUiLoginIntoAccountPopup") as GameObject;
			UiLoginIntoAccountPopup popup = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiLoginIntoAccountPopup>();
			popup.Init(_userdata, useFacebook);
			return popup;
		}, userdata, true);
	}

	/// <summary>
	/// The response travels as userData, so the assert checks its type when the popup is built, not
	/// when it is queued.
	/// </summary>
	public void ShowDailyQuestion(GetDailyQuestionServiceCall.Response questionData)
	{
		PushPopup(delegate (PopupInputs inputs)
		{
			QDebug.Assert(inputs.userData != null && inputs.userData is GetDailyQuestionServiceCall.Response, string.Empty);
			GameObject go = Resources.Load("Prefabs/UI/Quiz/pfUiQuizPanel") as GameObject;
			UiQuizPanel popup = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiQuizPanel>();
			popup.Init(inputs.userData as GetDailyQuestionServiceCall.Response);
			return popup;
		}, questionData, true);
	}

	/// <summary>
	/// With bypassUI the callback runs at once with playVideo false and nothing is queued.
	/// Otherwise a caterpillar popup is queued with HUD fade-out, and the callback runs after the
	/// popup destroys itself, passing on the player's video choice.
	/// </summary>
	public void ShowCaterpillarAttackIsAboutToStartUI(System.Action<bool, int> onClose, int attackID, bool bypassUI)
	{
		if (bypassUI)
		{
			onClose(false, attackID);
		}
		else
		{
			CaterpillarPopupInputs input = new CaterpillarPopupInputs();
			input.attackID = attackID;
			input.onClose = onClose;
			input.shouldHUDFadeOut = true;
			input.popupInstantiationDelegate = delegate (PopupInputs popupInputs)
			{
				CaterpillarPopupInputs caterpillarInputs = popupInputs as CaterpillarPopupInputs;
				GameObject go = Resources.Load("Prefabs/UI/Caterpillar/PfCaterpillarAttackStartUi") as GameObject;
				UiCaterpillarAttackStartUi caterpillarAttackStartUi = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiCaterpillarAttackStartUi>();
				caterpillarAttackStartUi.Init(delegate (bool playVideo)
				{
					// Destroying the popup's GameObject makes m_currentPopup compare equal to
					// null, which lets Update show the next queued popup.
					Destroy(caterpillarAttackStartUi.gameObject);
					if (caterpillarInputs.onClose != null)
					{
						caterpillarInputs.onClose(playVideo, caterpillarInputs.attackID);
					}
				});
				return caterpillarAttackStartUi;
			};
			PushPopup(input);
		}
	}

	/// <summary>
	/// Queues the attack result screen. On close it reports playVideo false and takes the attack ID
	/// from the result, since there is no separate ID parameter.
	/// </summary>
	public void ShowCaterpillarAttackResultUi(CaterpillarGetStatusServiceCall.Response result, bool wasUserAwaywhenAttacked, System.Action<bool, int> onClose)
	{
		CaterpillarPopupInputs input = new CaterpillarPopupInputs();
		input.result = result;
		input.onClose = onClose;
		input.wasUserAwaywhenAttacked = wasUserAwaywhenAttacked;
		input.shouldHUDFadeOut = true;
		input.popupInstantiationDelegate = delegate (PopupInputs popupInputs)
		{
			CaterpillarPopupInputs caterpillarInputs = popupInputs as CaterpillarPopupInputs;
			GameObject go = Resources.Load("Prefabs/UI/Caterpillar/PfCaterpillarAttackResultUi") as GameObject;
			UiCaterpillarAttackResultUi caterpillarAttackResultUi = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiCaterpillarAttackResultUi>();
			caterpillarAttackResultUi.Init(false, m_playerdata.m_playerData.inventoryItemCount, caterpillarInputs.wasUserAwaywhenAttacked, caterpillarInputs.result, () =>
			{
				Destroy(caterpillarAttackResultUi.gameObject);
				if (caterpillarInputs.onClose != null)
				{
					caterpillarInputs.onClose(false, caterpillarInputs.result.CaterpillarAttackID);
				}
			});
			return caterpillarAttackResultUi;
		};
		PushPopup(input);
	}

	/// <summary>
	/// Not queued: it shows heads-up text and reports the attack ID straight away; a null callback
	/// is skipped.
	/// </summary>
	public void ShowCaterpillarAttackDefendedByScareCrow(System.Action<int> onClose, int attackID)
	{
		FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Barn was successfully saved by the scarecrow !", 3);
		if (onClose != null)
			onClose(attackID);
	}

	/// <summary>
	/// Creates and initialises a new caterpillar HUD on each call. The assert expects any earlier
	/// HUD to have been removed with DestroyCaterpillarHUD, which also clears the field.
	/// </summary>
	public UiCaterpillarHUDOptions CreateCaterpillarHUD()
	{
		string path = "Prefabs/UI/Caterpillar/PfUiCaterpillarHUD";

		GameObject go = Resources.Load(path) as GameObject;
		UiCaterpillarHUDOptions caterpillarHUD = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiCaterpillarHUDOptions>();
		caterpillarHUD.Init();
		QDebug.Assert(m_caterpillarHUD == null, string.Empty);
		m_caterpillarHUD = caterpillarHUD;

		return caterpillarHUD;
	}

	/// <summary>
	/// Checks both the component and its GameObject before destroying. With no HUD, or on a second
	/// call, the field is null and nothing happens.
	/// </summary>
	public void DestroyCaterpillarHUD()
	{
		if (m_caterpillarHUD != null && m_caterpillarHUD.gameObject != null)
		{
			Q.Utils.GameObjectUtils.SafeDestroySelf(m_caterpillarHUD.gameObject);
			m_caterpillarHUD = null;
		}
	}

	private void OnBarnUIClicked()
	{
		if (!m_canBarnBeShown)
		{
			return;
		}

		MakePanelActive(m_barnUI.gameObject, ePanelsType.BARN_UI, true);
	}

	private void CloseBarn()
	{
		MakePanelActive(m_barnUI.gameObject, ePanelsType.BARN_UI, false);
	}

	private void OnFeedUIClicked()
	{
		if (!m_canFeedUiBeShown)
		{
			return;
		}

		MakePanelActive(m_feedUI.gameObject, ePanelsType.FEED_UI, true);
	}

	private void CloseFeedUI()
	{
		MakePanelActive(m_feedUI.gameObject, ePanelsType.FEED_UI, false);
	}

	private void OnOrderboardButtonClicked()
	{
		if (!m_canOrderBoardBeShown)
		{
			return;
		}

		MakePanelActive(m_orderboardController.gameObject, ePanelsType.ORDER_BOARD, true);
	}

	public void OnOrderboardBackButtonClicked()
	{
		MakePanelActive(m_orderboardController.gameObject, ePanelsType.ORDER_BOARD, false);
	}

	public void OnLeaderBoardUIClicked()
	{
		
		MakePanelActive(m_LeaderBoardPanelController.gameObject, ePanelsType.LEADERBOARD_UI, true);
		// This direct activation is what displays the panel, because MakePanelActive only tracks
		// kinds that CanThisPanelBeVisible lists.
		m_LeaderBoardPanelController.gameObject.SetActive(true);

	}
	public void OnrewardedvideoUIClicked()
	{

		MakePanelActive(m_rewardPanelController.gameObject, ePanelsType.rewardedvideo_UI, true);
		m_rewardPanelController.gameObject.SetActive(true);
		// The rewarded panel receives the player data on every open, because GenerateUiPanels does
		// not initialise it.
		m_rewardPanelController.Init(m_playerdata);

	}
	public void OnsplashvideoClicked()
	{

		MakePanelActive(m_splashvideoController.gameObject, ePanelsType.splashvideo_UI, true);
		m_splashvideoController.gameObject.SetActive(true);

	}

	public void CloseLeaderBoard()
	{
		MakePanelActive(m_LeaderBoardPanelController.gameObject, ePanelsType.LEADERBOARD_UI, false);
	}

	/// <summary>
	/// Shows the achievements panel directly, without MakePanelActive, so it is not tracked as the
	/// current panel.
	/// </summary>
	public void OnAcheivementUIClicked()
	{
		m_AchievementPanelController.gameObject.SetActive(true);
	}
	
	public void CloseAcheivementBoard()
	{
		MakePanelActive(m_AchievementPanelController.gameObject, ePanelsType.ACHEIVEMENT_UI, false);
	}

	public void OnMarketBackButtonClicked()
	{
		MakePanelActive(m_myMarketController.gameObject, ePanelsType.MARKET_PANEL, false);
		//resets the state to other marketboxes
		m_playerdata.LoadMyMarket();
	}

	public void OnLoadMarketButtonClicked()
	{
		if (!m_canMyMarketBeShown)
		{
			return;
		}

		MakePanelActive(m_myMarketController.gameObject, ePanelsType.MARKET_PANEL, true);
	}

	public void OnDealsButtonClicked()
	{
		if (!m_canDealBeShown)
		{
			return;
		}

		MakePanelActive(m_DealUI.gameObject, ePanelsType.DEAL_UI, true);
	}

	public void CloseDealUI()
	{
		MakePanelActive(m_DealUI.gameObject, ePanelsType.DEAL_UI, false);
	}

	private void OnGuestPageBackButtonClicked()
	{
		if (!m_canGuestHUDOptionsBeShown)
		{
			return;
		}

		if (m_OnGuestUserBackActionCallback != null)
			m_OnGuestUserBackActionCallback();
	}

	/// <summary>
	/// Both guest routes share one owner callback and are gated by the user-HUD flag. The deal
	/// board's market route passes true; the farm route below passes false.
	/// </summary>
	private void OnLoadOtherUserMarketButtonClicked(string guestUserID)
	{
		if (!m_canUserHUDOptionsBeShown)
		{
			return;
		}

		if (m_OnLoadOtherUserFarmActionCallback != null)
			m_OnLoadOtherUserFarmActionCallback(guestUserID, true);
	}

	private void OnLoadOtherUserFarmButtonClicked(string guestUserID)
	{
		if (!m_canUserHUDOptionsBeShown)
		{
			return;
		}

		if (m_OnLoadOtherUserFarmActionCallback != null)
			m_OnLoadOtherUserFarmActionCallback(guestUserID, false);
	}

	/// <summary>
	/// The level arrives boxed in userData and is cast back when the popup is built. The instance
	/// is also kept in m_levelUpPopUp for GetLevelUpPopUp.
	/// </summary>
	public void ShowLevelUpPopup(int level)
	{
		PushPopup(delegate (PopupInputs inputs)
		{
			m_levelUpPopUp = Instantiate(Resources.Load("Prefabs/UI/PopUps/PfUiLevelUpPopup")) as GameObject;
			// SetParent with worldPositionStays false keeps the prefab's local layout under this
			// object.
			m_levelUpPopUp.transform.SetParent(transform, false);
			UiLevelUpPopup levelUpPopup = m_levelUpPopUp.GetComponent<UiLevelUpPopup>();
			levelUpPopup.Init((int)inputs.userData,
				m_playerdata, m_placableUnitList
				);
			return levelUpPopup;
		}, level, true);
	}

	/// <summary>
	/// Opened immediately rather than queued. The single field means a second call replaces the
	/// reference to the first panel.
	/// </summary>
	public void ShowNotificationsUI()
	{
		m_notificationPopup = Instantiate(Resources.Load("Prefabs/UI/Notification/PfUiNotificationPanel")) as GameObject;
		m_notificationPopup.transform.SetParent(transform, false);
		m_notificationPopup.GetComponent<UiNotificationPanel>().Init(FVApplication.instance.m_session.NotificationRoutine, OnNotificationCloseAction);
	}

	private void OnNotificationCloseAction()
	{
		QDebug.Assert(m_notificationPopup != null, string.Empty);

		ShowFloatUnit(FloatUnit);

		Destroy(m_notificationPopup.gameObject);
	}

	public GameObject GetLevelUpPopUp()
	{
		return m_levelUpPopUp;
	}

	/// <summary>
	/// Plays the locked-area sound. A locked region gets an information popup showing the unlock
	/// level; an unlocked one gets a yes/no offer whose confirm passes region.ID to
	/// OnPurchaseRegion.
	/// </summary>
	public void ShowRegionPopup(Model.FVMapRegion region, bool islock, int unlocksAt = -1)
	{
		GameObject _levelUpPopUp = Instantiate(Resources.Load("Prefabs/UI/PopUps/PfUiNormalPopup")) as GameObject;
		_levelUpPopUp.transform.SetParent(transform, false);
		FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_LOCKED_AREA_TAP, null, FVApplication.eSessionTypes.Main);
		if (islock)
			_levelUpPopUp.GetComponent<UiNormalPopup>().InitNonChoice(string.Empty, "Region can be unlocked at level " + unlocksAt, null, region.ID);
		else
			_levelUpPopUp.GetComponent<UiNormalPopup>().InitChoice(string.Empty, "You can purchase this region for " + region.cost.Get(Model.eCurrency.COINS) + " coins. Would you like to purchase?", OnPurchaseRegion, null, region.ID);
	}

	/// <summary>
	/// The userdata must be the boxed int region ID. If the player can pay the region's cost, the
	/// purchase is requested, and the region is unlocked in the session's grid settings only inside
	/// the completion callback. Otherwise a prompt leads to the sapphire store.
	/// </summary>
	private void OnPurchaseRegion(object regionIDObj)
	{
		QDebug.Assert(regionIDObj != null && regionIDObj is int, string.Empty);

		int regionID = (int)regionIDObj;
		Model.FVMapRegion region = m_gridSettings.GetRegion(regionID);

		if (m_playerdata.DoIHaveSufficientItems(region.cost))
		{
			m_playerdata.PurchaseMapRegion(region.ID, delegate
		   {
			   FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Region Unlocked");
			   FVApplication.instance.m_session.GridSettings.UnlockRegion(regionID);
		   });
		}
		else
		{
			FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "You do not have enough currency. Would you like to go to store ?", PopUp_OnPurchaseGemsClicked);
		}
	}

	/// <summary>
	/// No balance check happens here, unlike in ShowCoinsPopupIfNeeded; the required amount is only
	/// placed in the message.
	/// </summary>
	public GameObject ShowSapphiresPopupIfNeeded(int requiredSapphires)
	{
		return FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "You do not have enough Sapphires (" + requiredSapphires + "). Would you like to go to store ?", PopUp_OnPurchaseGemsClicked);
	}

	/// <summary>
	/// Returns null when the player already has requiredCoins; otherwise it returns whatever the
	/// popup manager returns for the prompt.
	/// </summary>
	public GameObject ShowCoinsPopupIfNeeded(int requiredCoins)
	{
		if (m_playerdata.IsCurrencyAvailable(Model.eCurrency.COINS, requiredCoins))
		{
			return null;
		}

		return FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "You do not have enough Coins. Would you like to go to store ?", PopUp_OnPurchaseCoinClicked);
	}

	/// <summary>
	/// The popup's userdata is ignored. This handler passes true to OnClickInApp's isSapphire, and
	/// the coin handler below passes false.
	/// </summary>
	private void PopUp_OnPurchaseGemsClicked(object userdata)
	{
		OnClickInApp(true);
	}

	private void PopUp_OnPurchaseCoinClicked(object userdata)
	{
		OnClickInApp(false);
	}

	/// <summary>
	/// Opens upgrades from level 5 upward, or below that while the tutorial is enabled. For
	/// example, at level 4 outside the tutorial the player only gets the message.
	/// </summary>
	public void OnFarmHouseClicked()
	{
		if (m_playerdata.GetCurrentLevel.LevelNumber > 4)
		{
			ShowUpgradePanel();
		}
		else
		{
			if (m_Session.tutorialManager.m_tutProps.IsTutorialEnabled())
			{
				ShowUpgradePanel();
			}
			else
			{
				FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Upgrades will unlock at level 5.");
			}
		}
	}

	/// <summary>
	/// Untracked panel: it sets m_currentActivePanel without a type. That keeps Update from fading
	/// the HUD back in until the close callback destroys the panel and clears the field.
	/// </summary>
	private void ShowUpgradePanel()
	{
		QDebug.Assert(m_currentActivePanel == null, string.Empty);

		GameObject go = Resources.Load("Prefabs/UI/Upgrades/PfUiCropUpgradePanel") as GameObject;
		UiCropUpgradeController m_UpgradeUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiCropUpgradeController>();

		m_currentActivePanel = m_UpgradeUI.gameObject;

		m_UpgradeUI.Init(()=>
		{
			Destroy(m_UpgradeUI.gameObject);
			m_currentActivePanel = null;
		});

		m_UpgradeUI.ResetAndShow();
		Debug.Log("ShowUpgradePanel:" + StackTraceUtility.ExtractStackTrace());
		StartHUDFadeOut(true);

	}

	public void OnClickShop()
	{
		if (!m_canStoreBeShown)
		{
			return;
		}

		MakePanelActive(m_shopController.gameObject, ePanelsType.SHOP_PANEL, true);
		ShowFloatUnit(m_shopController.FloatUnit);
	}

	public void CloseShop()
	{
		MakePanelActive(m_shopController.gameObject, ePanelsType.SHOP_PANEL, false);
	}

	/// <summary>
	/// Same untracked pattern as ShowUpgradePanel. No visibility flag gates it, and it does not
	/// close a panel opened through MakePanelActive.
	/// </summary>
	public void OnClickSetting()
	{
		QDebug.Assert(m_currentActivePanel == null, string.Empty);

		GameObject go = Resources.Load("Prefabs/UI/Settings/PfUiSettingPanel") as GameObject;
		UiSettingsPanel m_SettingUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiSettingsPanel>();

		m_currentActivePanel = m_SettingUI.gameObject;

		m_SettingUI.Init(()=>
		{
			ShowFloatUnit(m_SettingUI.FloatUnit);
			Destroy(m_SettingUI.gameObject);
			m_currentActivePanel = null;
		});
		Debug.Log("OnClickSettings:" + StackTraceUtility.ExtractStackTrace());
		StartHUDFadeOut(true);
	}

	public void OnClickMiniGames()
	{
		StartCoroutine(StartMiniGames());
	}

	/// <summary>
	/// All the work happens in the coroutine's first step, before its single yield. Level 7 or
	/// higher opens the mini-game popup from the Inspector prefab; in either case the HUD icon
	/// highlighting is switched off.
	/// </summary>
	IEnumerator StartMiniGames()
	{
		if (m_playerdata.GetCurrentLevel.LevelNumber > 6)
		{
			GameObject go = miniGamesPanel;
			UiMiniGamePopup m_MiniGameUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiMiniGamePopup>();
			m_MiniGameUI.Init();
		}
		else
		{
			FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Reach level 7 to play mini games.");
		}
		HighlightIcons(false);
		yield return null;
	}

	/// <summary>
	/// Requires a Facebook login or a valid Google ID first, then level 20 or higher. Each failed
	/// check shows its own message, and highlighting is stopped in every case.
	/// </summary>
	public void OnClickRealFarming()
	{
		if (Facebook.Unity.FB.IsLoggedIn || m_playerdata.m_userData.IsGoogleIDValid())
		{
			if (m_playerdata.GetCurrentLevel.LevelNumber >= 20)
			{
				GameObject go = Resources.Load("Prefabs/UI/RealFarming/PfUiRealFarmingPanel") as GameObject;
				GameObject realFarmingPanel = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true);
				realFarmingPanel.GetComponent<UiRealFarmingPanel>().Init();
			}
			else
			{
				FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Real Farming is not available for now! Reach level 20 atleast.");
			}
		}
		else
		{
			FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Please login using facebook/google to access this feature !");
		}
		HighlightIcons(false);
	}

	/// <summary>
	/// The level check comes before the visibility flag, so a player below
	/// FVConstants.GAME_WEEKEND_ACTIVATE_AT_LEVEL gets the message even when the flag is off. The
	/// club ID reaches InitPanel as userData.
	/// </summary>
	public void OnClickGameWeekend(int tryToOpenClubID = -1)
	{
		if (m_playerdata.GetCurrentLevel.LevelNumber >= FVConstants.GAME_WEEKEND_ACTIVATE_AT_LEVEL)
		{
			if (!m_canGameWeekendBeShown)
			{
				return;
			}
			MakePanelActive(m_GameWeekendUI.gameObject, ePanelsType.WEEKEND_UI, true, tryToOpenClubID);
		}
		else
		{
			FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Carnival is not available for you! Reach level 5 atleast.");
		}
	}

	/// <summary>
	/// Closing only when the panel is active keeps MakePanelActive's close branch from running for
	/// a panel that is already hidden.
	/// </summary>
	public void CloseGameWeekend()
	{
		if (m_GameWeekendUI.gameObject.activeSelf)
		{
			MakePanelActive(m_GameWeekendUI.gameObject, ePanelsType.WEEKEND_UI, false);
		}
	}

	/// <summary>
	/// Same untracked pattern as ShowUpgradePanel.
	/// </summary>
	public void OnClickHelp()
	{
		QDebug.Assert(m_currentActivePanel == null, string.Empty);

		GameObject go = Resources.Load("Prefabs/UI/Instructions/PfUiInstructionsPanel") as GameObject;
		UiInstructionPanel m_helpUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiInstructionPanel>();

		m_currentActivePanel = m_helpUI.gameObject;

		m_helpUI.Init(() =>
		{
			Destroy(m_helpUI.gameObject);
			m_currentActivePanel = null;
		});
		Debug.Log("OnClickHelp:" + StackTraceUtility.ExtractStackTrace());
		StartHUDFadeOut(true);
	}

	/// <summary>
	/// The HUD fade starts before the assert and the instantiation. The panel is untracked, like
	/// ShowUpgradePanel, and its close callback clears m_currentActivePanel.
	/// </summary>
	public void OnClickInApp( bool isSapphire)
	{
		Debug.Log("OnClickInApp:" + StackTraceUtility.ExtractStackTrace());
		StartHUDFadeOut(true);

		QDebug.Assert(m_currentActivePanel == null, string.Empty);
		GameObject go = Resources.Load("Prefabs/UI/InApp/PfUiInAppPanel") as GameObject;
		UiInAppController m_InAppUI = Q.Utils.GameObjectUtils.UIInstantiate(go, go.name, this.gameObject, false, true).GetComponent<UiInAppController>();

		m_currentActivePanel = m_InAppUI.gameObject;

		m_InAppUI.Init(m_playerdata, isSapphire, () =>
		{
			Destroy(m_InAppUI.gameObject);
			m_currentActivePanel = null;
		});
	}

	/// <summary>
	/// Records a map click for Update to dispatch after a short delay. While the options screen is
	/// disabled, only a market stall gets through, and only when the market-only flag is on.
	/// Service buildings centre the camera now and wait 0.2 seconds; every other unit has no delay
	/// and is dispatched on the next Update.
	/// </summary>
	public void OnPlacableUnitClicked(FVUnitOnMap unitClicked)
	{
		if (!m_canOptionsScreenBeShown)
		{
			if ((m_canOptionsScreenBeShownForMarketOnly) 
				&& (unitClicked != null) 
				&& (unitClicked.m_placableUnitData.type == Model.ePlacableUnitType.MARKET_STALL))
			{

			}
			else
			{
				return;
			}
		}

		if (unitClicked == null)
		{
			return;
		}

		m_buildingClickedDelayUI = true;
		if (unitClicked.m_placableUnitData.type == Model.ePlacableUnitType.ORDERS_BOARD || unitClicked.m_placableUnitData.type == Model.ePlacableUnitType.BARN ||
			unitClicked.m_placableUnitData.type == Model.ePlacableUnitType.FARM_HOUSE || unitClicked.m_placableUnitData.type == Model.ePlacableUnitType.FEED_MILL ||
			unitClicked.m_placableUnitData.type == Model.ePlacableUnitType.MARKET_STALL || unitClicked.m_placableUnitData.type == Model.ePlacableUnitType.DEALS_BOARD ||
			unitClicked.m_placableUnitData.type == Model.ePlacableUnitType.CARNIVAL)
		{
			m_centerTheCameraDelegate(unitClicked);
			m_buildingClickedDelay = .2f;
		}
		else
		{
			m_buildingClickedDelay = 0;
		}
		m_buildingClicked = unitClicked;
	}

	/// <summary>
	/// Runs three jobs each frame in this order: the highlight countdown, the delayed building
	/// click, then the popup queue and HUD fade-in. Each service-building dispatch returns early,
	/// so the queue and fade-in wait until the next frame.
	/// </summary>
	public void Update()
	{
		if (isHighlighting)
		{
			highlightTimer = highlightTimer - 0.04f;
			if (highlightTimer < 1)
			{
				HighlightIcons(false);
			}
		}

		if (m_buildingClickedDelayUI)
		{
			// Example: with a 0.2 second delay at 60 frames per second, the value goes negative
			// after about 12 to 13 frames. With 0 it fires on the first Update that has a positive
			// deltaTime.
			m_buildingClickedDelay -= Time.deltaTime;
			if (m_buildingClickedDelay < 0)
			{
				m_buildingClickedDelayUI = false;

				// The stored unit is dispatched by type. A feed mill in construction mode, and
				// every unlisted type, falls through to the options menu, which opens only if the
				// options controller accepts the unit. The carnival was already centred when it
				// was clicked, so it is not centred again here.
				if (m_buildingClicked.m_placableUnitData.type == Model.ePlacableUnitType.ORDERS_BOARD)
				{
					m_centerTheCameraDelegate(m_buildingClicked);
					OnOrderboardButtonClicked();
					return;
				}
				else if (m_buildingClicked.m_placableUnitData.type == Model.ePlacableUnitType.BARN)
				{
					m_centerTheCameraDelegate(m_buildingClicked);
					OnBarnUIClicked();
					return;
				}
				else if (m_buildingClicked.m_placableUnitData.type == Model.ePlacableUnitType.FARM_HOUSE)
				{
					m_centerTheCameraDelegate(m_buildingClicked);
					OnFarmHouseClicked();
					return;
				}
				else if (m_buildingClicked.m_placableUnitData.type == Model.ePlacableUnitType.FEED_MILL && !m_buildingClicked.IsInConstructionMode())
				{
					m_centerTheCameraDelegate(m_buildingClicked);
					OnFeedUIClicked();
					return;
				}
				else if (m_buildingClicked.m_placableUnitData.type == Model.ePlacableUnitType.MARKET_STALL)
				{
					m_centerTheCameraDelegate(m_buildingClicked);
					OnLoadMarketButtonClicked();
					return;
				}
				else if (m_buildingClicked.m_placableUnitData.type == Model.ePlacableUnitType.DEALS_BOARD)
				{
					m_centerTheCameraDelegate(m_buildingClicked);
					OnDealsButtonClicked();
					return;
				}
				else if (m_buildingClicked.m_placableUnitData.type == Model.ePlacableUnitType.CARNIVAL)
				{
					OnClickGameWeekend();
					return;
				}
				else
				{
					if (m_UiOptionMenuController.CanOptionsMenuBeShownForThis(m_buildingClicked))
					{
						MakePanelActive(m_UiOptionMenuController.gameObject, ePanelsType.OPTION_PANEL, true);
					}
				}
			}
		}

		// The dequeued popup's HUD flag is applied when the popup is built, not when it was
		// pushed.
		if (m_currentPopup == null && m_popupQueue.Count > 0)
		{
			PopupInputs input = m_popupQueue[0];
			m_popupQueue.RemoveAt(0);
			QDebug.Assert(input != null && input.popupInstantiationDelegate != null, string.Empty);
			UiPopupBase popup = input.popupInstantiationDelegate(input);

			StartHUDFadeOut(input.shouldHUDFadeOut);

			QDebug.Assert(popup != null, string.Empty);
			m_currentPopup = popup;
		}

		// The HUD fades back in only when it is hidden and nothing else needs the screen: no
		// current or queued popup, no tracked or untracked panel, and no forced fade.
		if (m_userHUDOptionsController != null
			&& m_userHUDOptionsController.IsHUDHidden
			&& m_currentPopup == null
			&& m_popupQueue.Count == 0
			&& m_currentActivePanel == null
			&& !forceFadeOutHUD)
		{
			StartHUDFadeOut(false);
		}
	}

	/// <summary>
	/// Guarded by activeSelf, so a close callback from an options menu that is already hidden does
	/// not run the close path.
	/// </summary>
	private void ClosedOptionsMenu()
	{
		if (m_UiOptionMenuController.gameObject.activeSelf)
			MakePanelActive(m_UiOptionMenuController.gameObject, ePanelsType.OPTION_PANEL, false);
	}

	/// <summary>
	/// Adds prebuilt inputs such as CaterpillarPopupInputs as they are; the caller sets the
	/// delegate and shouldHUDFadeOut.
	/// </summary>
	public PopupInputs PushPopup(PopupInputs inputs)
	{
		m_popupQueue.Add(inputs);
		return inputs;
	}

	/// <summary>
	/// Wraps a delegate and its data in new PopupInputs; nothing is instantiated until Update
	/// dequeues the entry. The returned object is the queued entry itself, so later changes to it
	/// affect the popup.
	/// </summary>
	public PopupInputs PushPopup(ReturnPopUpbaseDelegate del, object data, bool shouldHUDFadeOut)
	{
		PopupInputs input = new PopupInputs(del, data);
		Debug.Log("pushpopup:" + shouldHUDFadeOut + StackTraceUtility.ExtractStackTrace());
		input.shouldHUDFadeOut = shouldHUDFadeOut;
		m_popupQueue.Add(input);
		return input;
	}

	public UiPopupBase CurrentPopup { get { return m_currentPopup; } }

	/// <summary>
	/// Also counts the weekend panel as a popup while its GameObject is active, alongside the
	/// queue's current popup.
	/// </summary>
	public bool IsPopupVisible()
	{
		return (CurrentPopup != null || (m_GameWeekendUI != null && m_GameWeekendUI.gameObject.activeSelf));
	}

	/// <summary>
	/// While a blocking panel is tracked, the touch is marked as used; invalid touches are ignored.
	/// The three handlers differ only in which touch phase they receive.
	/// </summary>
	public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
	{
		if (touchData.isInValid)
			return;

		if (CanThisPanelBlockMouseInput(m_currentActivePanelType))
		{
			touchData.SetAsUsed();
		}
	}
	public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
	{
		if (touchData.isInValid)
			return;

		if (CanThisPanelBlockMouseInput(m_currentActivePanelType))
		{
			touchData.SetAsUsed();
		}
	}
	public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
	{
		if (touchData.isInValid)
			return;

		if (CanThisPanelBlockMouseInput(m_currentActivePanelType))
		{
			touchData.SetAsUsed();
		}
	}

	/// <summary>
	/// These setters toggle GameObjects directly and bypass MakePanelActive, so panel tracking and
	/// the HUD fade are not updated.
	/// </summary>
	public void SetBarnVisibility(bool visible)
	{
		m_barnUI.gameObject.SetActive(visible);
	}

	public void SetFeedUIVisibility(bool visible)
	{
		m_feedUI.gameObject.SetActive(visible);
	}

	public void SetMarketVisiblity(bool visible)
	{
		m_myMarketController.gameObject.SetActive(visible);
	}

	public void SetOrderboardVisiblity(bool visible)
	{
		m_orderboardController.gameObject.SetActive(visible);
	}

	public void SetShopVisibility(bool visible)
	{
		m_shopController.gameObject.SetActive(visible);
	}

	public void SetDealUiVisibility(bool visible)
	{
		m_DealUI.gameObject.SetActive(visible);
	}

	public void SetGameWeekendVisibility(bool visible)
	{
		m_GameWeekendUI.gameObject.SetActive(visible);
	}

	public void SetLeaderBoardVisibility(bool visible)
	{
		m_LeaderBoardPanelController.gameObject.SetActive(visible);
	}
	public void SetrewardvideoVisibility(bool visible)
	{
		m_rewardPanelController.gameObject.SetActive(visible);
	}
	public void SetsplashvideoVisibility(bool visible)
	{
		m_splashvideoController.gameObject.SetActive(visible);
	}
	public void SetAcheivementVisibility(bool visible)
	{
		m_AchievementPanelController.gameObject.SetActive(visible);
	}

	/// <summary>
	/// The shop returns false, which lets map touches through, and NONE also returns false. Every
	/// other listed kind consumes input; unlisted kinds reach the assert and return false.
	/// </summary>
	public bool CanThisPanelBlockMouseInput(ePanelsType type)
	{
		switch (type)
		{
			case ePanelsType.SHOP_PANEL:
				{
					return false;
				}

			case ePanelsType.ORDER_BOARD:
				{
					return true;
				}
			case ePanelsType.OPTION_PANEL:
				{
					return true;
				}
			case ePanelsType.MARKET_PANEL:
				{
					return true;
				}
			case ePanelsType.BARN_UI:
				{
					return true;
				}
			case ePanelsType.FEED_UI:
				{
					return true;
				}
			case ePanelsType.DEAL_UI:
				{
					return true;
				}
			case ePanelsType.NONE:
				{
					return false;
				}
			case ePanelsType.WEEKEND_UI:
				{
					return true;
				}

		}
		QDebug.Assert(false, string.Empty);
		return false;
	}

	/// <summary>
	/// Maps each kind to its gate flag. Unlisted kinds reach the assert and return false, so
	/// MakePanelActive does not open them.
	/// </summary>
	public bool CanThisPanelBeVisible(ePanelsType type)
	{
		switch (type)
		{
			case ePanelsType.SHOP_PANEL:
				{
					return m_canStoreBeShown;
				}

			case ePanelsType.ORDER_BOARD:
				{
					return m_canOrderBoardBeShown;
				}
			case ePanelsType.OPTION_PANEL:
				{
					return m_canOptionsScreenBeShown;
				}
			case ePanelsType.MARKET_PANEL:
				{
					return m_canMyMarketBeShown;
				}
			case ePanelsType.BARN_UI:
				{
					return m_canBarnBeShown;
				}
			case ePanelsType.FEED_UI:
				{
					return m_canFeedUiBeShown;
				}
			case ePanelsType.DEAL_UI:
				{
					return m_canDealBeShown;
				}
			case ePanelsType.WEEKEND_UI:
				{
					return m_canGameWeekendBeShown;
				}
		}
		QDebug.Assert(false, string.Empty);
		return false;
	}

	/// <summary>
	/// Disabling also hides the shop at once; enabling only lifts the gate without showing the
	/// shop.
	/// </summary>
	public void CanStoreBeVisible(bool visiblity)
	{
		m_canStoreBeShown = visiblity;
		if (!m_canStoreBeShown)
		{
			m_shopController.gameObject.SetActive(m_canStoreBeShown);
		}
	}

	/// <summary>
	/// Disabling the options screen also hides the shop panel. The second flag is stored for the
	/// market-stall exception in OnPlacableUnitClicked.
	/// </summary>
	public void CanOptionsScreenBeVisible(bool visibility, bool canBeShownForMarketAndDeals)
	{
		m_canOptionsScreenBeShown = visibility;
		m_canOptionsScreenBeShownForMarketOnly = canBeShownForMarketAndDeals;
		if (!m_canOptionsScreenBeShown)
		{
			m_shopController.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unlike most of the setters, this one immediately shows or hides the user HUD. The same flag
	/// also gates the guest-route handlers.
	/// </summary>
	public void CanUserHUDBeVisible(bool visibility)
	{
		m_canUserHUDOptionsBeShown = visibility;
		m_userHUDOptionsController.Show(visibility);
	}

	/// <summary>
	/// Takes effect at once by toggling the guest HUD's GameObject.
	/// </summary>
	public void CanGuestHUDBeVisible(bool visibility)
	{
		m_canGuestHUDOptionsBeShown = visibility;
		m_guestHUDOptionsController.gameObject.SetActive(visibility);
	}

	public void CanMarketScreenBeVisible(bool visibility)
	{
		m_canMyMarketBeShown = visibility;
	}

	public void CanOrderBoardBeVisible(bool visiblity)
	{
		m_canOrderBoardBeShown = visiblity;
	}

	public void CanBarnUIBeVisible(bool visiblity)
	{
		m_canBarnBeShown = visiblity;
	}

	public void CanFeedUIBeVisible(bool visiblity)
	{
		m_canFeedUiBeShown = visiblity;
	}

	public void CanInAppBeVisible(bool visiblity)
	{
		m_canInappBeShown = visiblity;

	}

	public void CanDealBeVisible(bool visiblity)
	{
		m_canDealBeShown = visiblity;
	}

	public void CanUpgradesBeVisible(bool visiblity)
	{
		m_canUpgradesBeShown = visiblity;
	}

	public void CanGameWeekendBeVisible(bool visiblity)
	{
		m_canGameWeekendBeShown = visiblity;
	}

	/// <summary>
	/// Starts or stops the button's effects. A null button is ignored, but a non-null button is
	/// expected to carry a UiApplyEffects component.
	/// </summary>
	public void ToggleButtonHighLighting(GameObject Btn, bool isOn)
	{

		if (Btn != null)
		{
			UiApplyEffects m_animations = Btn.GetComponent<UiApplyEffects>();
			if (isOn == true)
			{
				m_animations.StartEffects();

			}
			else
			{
				m_animations.StopEffects();
			}
		}

	}

	/// <summary>
	/// Level 5 announces the carnival, levels 6 and 10 offer to open fbLink, and other levels above
	/// 6 try the rate-us popup. For example, level 10 gets the link offer and no rate-us check,
	/// while level 11 gets the check.
	/// </summary>
	public void AfterLevelUp()
	{
		if (m_playerdata.GetCurrentLevel.LevelNumber == 5)
		{
			FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Carnival is now available for you!");
		}
		else if (m_playerdata.GetCurrentLevel.LevelNumber == 6 || m_playerdata.GetCurrentLevel.LevelNumber == 10)
		{
			FVApplication.instance.m_references.m_popUpManager.ShowNormalPopUpWithOkCancelButton(string.Empty, "Enjoying Sunfield Farm?\nLike our official Facebook page and follow us for all the latest news!", OnGoToFbLinkClicked);
		}
		else if (m_playerdata.GetCurrentLevel.LevelNumber > 6)
		{
			ShowRateUsPopup();
		}
	}

	private void OnGoToFbLinkClicked(object userdata)
	{
		Application.OpenURL(fbLink);
	}

	/// <summary>
	/// Below level 2 nothing changes, including isHighlighting. From level 2 the two HUD icons are
	/// toggled, and the countdown in Update is started or stopped with them.
	/// </summary>
	public void HighlightIcons(bool shouldHighlight)
	{
		if (m_playerdata.GetCurrentLevel.LevelNumber >= 2)
		{
			ToggleButtonHighLighting(m_userHUDOptionsController.realFarmingIcon, shouldHighlight);
			ToggleButtonHighLighting(m_userHUDOptionsController.minigameIcon, shouldHighlight);
			isHighlighting = shouldHighlight;
		}
	}
	public void Zooming(bool isZoom)
	{

		m_Session.camera.TrySmoothZoom(2, isZoom);

	}


	/// <summary>
	/// Edits the session's user data directly: it raises the level by one and adds 5000 to each of
	/// the two currency fields, then calls RefreshOnLevelUp.
	/// </summary>
	public void IncreaseLevelButton()
	{
		FVApplication.instance.m_session.userSession.PlayerData.m_userData.Level = FVApplication.instance.m_session.userSession.PlayerData.m_userData.Level + 1;
		FVApplication.instance.m_session.userSession.PlayerData.m_userData.Currency_HC = FVApplication.instance.m_session.userSession.PlayerData.m_userData.Currency_HC + 5000;
		FVApplication.instance.m_session.userSession.PlayerData.m_userData.Currency_SC = FVApplication.instance.m_session.userSession.PlayerData.m_userData.Currency_SC + 5000;
		m_playerdata.RefreshOnLevelUp();
	}
}
