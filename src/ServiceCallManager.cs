/*
 * Acts as the one entry point from game code to the remote game server. Each public method takes
 * gameplay arguments and pairs them with the user id and access token held in m_loginDetails. It
 * then starts a request object derived from ServiceCallBase, which reports to the caller's Action.
 * Most methods create one request object per eServiceCall key in m_services on first use and reuse
 * it, running Init, Reset and DoCall in that order. Login, or SetLoginDetailsForce, must come
 * first, because only they fill m_loginDetails; registration, master-data loads and server time
 * send no credentials. Unity's Update and pause events are forwarded to the server-time helper.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// A MonoBehaviour so that Unity drives Update and OnApplicationPause and so DownloadImageFromURL
/// can run a coroutine. Request objects receive this instance through their constructors, so one
/// component in the scene owns every cached request and all shared login state.
/// </summary>
public class ServiceCallManager : MonoBehaviour
{
		#region Enums
		/// <summary>
		/// Keys for the request caches; each member names one remote operation. The numbers are
		/// explicit, so reordering or inserting members changes no existing value. Some keys serve
		/// more than one method: GET_OTHERS_USER_DATA backs both other-user lookups, and
		/// GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK is used in both m_services and
		/// m_servicesList.
		/// </summary>
		public enum eServiceCall
		{
				REGISTER = 1,
				LOGIN = 2,
				SAVE_MAP = 5,
				LOAD_MAP = 6,
				PURCHASE_MAP_REGION = 7,
				
				GET_INVENTORY_LIST = 10,
				UPDATE_INVENTORY_ITEM = 11,
				ON_BUILDING_PLACED = 12,
				UPGRADE_BUILDING = 13,
				
				MARKET_LOAD_DETAILS = 15,
				MARKET_SELL_ITEM = 16,
				DEALS_PURCHASE_ITEM = 17,
				DEALS_GET_LIST = 18,
				MARKET_CLAIM_REWARDS = 19,
				MARKET_DELETE_ITEM = 20,

				GET_USER_DATA = 25,
				GET_OTHERS_USER_DATA = 26,
				GET_USER_OTHER_ACCOUNT_INFO = 27,
				GUEST_TO_FACEBOOK_USER_UPGRADE = 28,
                ATTACH_NAME_TO_USERDATA = 29,
                ATTACH_AVATAR_TO_USERDATA = 30,
                GET_AVATAR_FROM_URL = 31,
                ATTACH_TOKEN_TO_USERDATA = 32,
                ATTACH_EMAIL_TO_USERDATA = 33,
                LOAD_PRODUCT_PROPERTIES_DATA = 35,
				LOAD_LEVEL_PROPERTIES_DATA = 36,
				LOAD_BUILDING_PROPERTIES_DATA = 37,
				LOAD_MAP_REGION_PROPERTIES_DATA = 38,
				LOAD_GAME_CONSTANTS_DATA = 39,
				LOAD_GAMEWEEKEND_MASTER_TASK_LIST = 40,

				LOAD_SPECIFIC_ORDER_BOX = 50,
				LOAD_ORDER_BOARD = 51,
				COMPLETE_ORDER_BOARD = 52,
				COLLECT_ORDER_BOARD_REWARDS = 53,
				
				GET_PRODUCT_UPGRADED_LIST = 73,
                PRODUCT_UPGRADE = 74,
                PRODUCT_PRODUCED = 75,
                RECIEVE_REWARDS_FROM_TRUCK = 76,
                PRODUCT_PURCHASE = 77,
                DEDUCT_CURRENCY = 78,

				CHEATS_AWARD_COINS = 100,
                CHEATS_AWARD_SAPPHIRES = 101,
				CHEATS_SET_USER_LEVEL = 102,
				
                CHEATS_STOP_WEEKEND = 103,
                CHEATS_WEEKEND_TASK_QUICK_COMPLETE = 104,
				
				/* Caterpillar*/
				CATERPILLAR_GET_UPDATE = 130,
				CATERPILLAR_CLOSE_ATTACK = 131,
				CATERPILLAR_UPDATE_ATTACK = 132,
				
				/*DailyQuiz */
                GET_DAILY_QUESTION = 145,
                SET_DAILY_QUESTION_ANSWER = 146,

				CHAT_ADD = 200,
				CHAT_GET = 201,
				
				/*Groups*/
                GROUP_CREATE = 300,
                GROUP_LIST = 301,
                GROUP_JOIN = 302,
                GROUP_SEARCH = 303,
                GROUP_LEAVE = 304,
                GROUP_CHANGE_MIN = 305,
                GROUP_DETAILS = 306,
                GROUP_REMOVE_USER = 307,
                GROUP_RESPONSE_FOR_JOIN_REQUEST_FROM_USER = 308,
                GROUP_USER_RESPONSE_FOR_JOIN_REQUEST_FROM_CLAN = 309,
                GROUP_INVITE_USER = 310,
                GROUP_USER_SEARCH = 311,
                GROUOP_GET_COOLDOWN_TIMERS = 312,

                /*Game Weekend*/
                GAMEWEEKEND_GET_TASK_INFO = 401,
                GAMEWEEKEND_CONTRIBUTE_PRODUCT = 402,
                GAMEWEEKEND_GET_WEEKEND_INFO = 404,
                GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK = 405,
                GAMEWEEKEND_GET_TASKLIST_FOR_PREVIOUS_EVENT = 407,
                GAMEWEEKEND_CLAIM_COMPLETED_TASK_REWARDS = 408,
				GAMEWEEKEND_START = 409,
                 
                /* Notification */ 
                NOTIFICATION_GET = 500,
                NOTIFICATION_DELETE = 501,


                MINIGAME_GET_INFO = 520,
                MINIGAME_SET_SCORE = 521,
				
				GET_PLAYERPREFS_LIST = 800,
				UPDATE_PLAYERPREFS_LIST = 801,

				GET_REALFARMING_LINK = 802,

				GET_SERVER_TIME = 803,
		}

		/// <summary>
		/// Zero is the value any eUpdateType field holds until it is assigned, so Unlnown doubles
		/// as the default.
		/// </summary>
		public enum eUpdateType
		{
				Unlnown = 0,
				StatusUpdate = 1
		}
		#endregion
		#region private members
		private Action<bool> m_callback;
		/// <summary>
		/// Cache of one reusable request object per operation. Because the same object is handed
		/// back on every call, a second call for the same key runs Init again on that object with
		/// the new arguments and the new callback.
		/// </summary>
		private Dictionary<eServiceCall, ServiceCallBase> m_services = new Dictionary<eServiceCall, ServiceCallBase>();
		/// <summary>
		/// Pools of request objects for operations that may have several requests in flight at
		/// once. GetFreeService picks an idle member, and a new one is appended only when every
		/// member is busy.
		/// </summary>
		private Dictionary<eServiceCall, List<ServiceCallBase>> m_servicesList = new Dictionary<eServiceCall, List<ServiceCallBase>>();
		/// <summary>
		/// Public login result whose user_id and access_token go into almost every request. It
		/// stays null until OnLoggedIn or SetLoginDetailsForce assigns it. Any method that reads
		/// m_loginDetails.user_id before then throws a NullReferenceException before a request is
		/// built.
		/// </summary>
		public LoginServiceCall.ResponseObject m_loginDetails;
		/// <summary>
		/// Holds a reference to each BuildingPlacedServiceCall, since BuildingPlaced creates a
		/// fresh one per placement instead of caching it. BuildingPlaced prunes finished entries
		/// each time it runs.
		/// </summary>
		private List<BuildingPlacedServiceCall> m_placedBuildingServiceCall = new List<BuildingPlacedServiceCall>();
		/// <summary>
		/// Null until GetServerTime stores one. Update and OnApplicationPause both check it for
		/// null before forwarding, so they are harmless before any time request is made.
		/// </summary>
		public QServerTime serverTime;
		/// <summary>
		/// Caller's login callback. Login stores it, and OnLoggedIn invokes it once the login
		/// request object reports back.
		/// </summary>
		private Action<object> m_LoginCallback;
		#endregion

		#region Main methods

		void Awake ()
		{
		}

		/// <summary>
		/// Unity calls this with true when the app is sent to the background and false when it
		/// returns. The flag is logged and passed on so the time helper can account for the pause.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			Debug.Log("Application paused:" + pauseStatus);
			if(serverTime != null)
				serverTime.OnApplicationPause(pauseStatus);
		}

		/// <summary>
		/// Unity calls this once per frame while the component is enabled. It is public, so other
		/// code can call it as well, and every call ticks serverTime once.
		/// </summary>
		public void Update ()
		{
			if(serverTime != null)
				serverTime.Update();
		}
		#endregion

		#region User Login and AccountMigration methods
		/// <summary>
		/// Starts a login with whichever identifiers the caller has: email, device id, Facebook
		/// token or Google id. The result goes through OnLoggedIn, which stores the session used by
		/// later calls and then hands the response on to callback.
		/// </summary>
		public void Login (string emailID, string deviceID,string facebookToken, string googleID, Action<object> callback)
		{
				// The login request object is created once and reused for every later login
				// attempt.
				if (!m_services.ContainsKey (eServiceCall.LOGIN)) {
						m_services [eServiceCall.LOGIN] = new LoginServiceCall (this);
				}
				(m_services [eServiceCall.LOGIN] as LoginServiceCall).Init (OnLoggedIn, emailID, deviceID, facebookToken, googleID);
				m_services [eServiceCall.LOGIN].Reset ();
				m_services [eServiceCall.LOGIN].DoCall ();

				// The callback is stored only after DoCall has been issued. OnLoggedIn reads this
				// field when it runs, and a later Login call overwrites it.
				m_LoginCallback = callback;
		}

		/// <summary>
		/// Unlike most methods, this builds a new RegisterServiceCall on every call, with the email
		/// given to the constructor, and replaces the cached entry. Init takes only the callback
		/// and no user id or token, so registration does not depend on m_loginDetails.
		/// </summary>
		public void Register (string emailID, Action<object> callback)
		{
				m_services [eServiceCall.REGISTER] = new RegisterServiceCall(this, emailID);
				m_services [eServiceCall.REGISTER].Init (callback);
				m_services [eServiceCall.REGISTER].Reset ();
				m_services [eServiceCall.REGISTER].DoCall ();
		}

		/// <summary>
		/// Sends a display name for the logged-in user, identified by m_loginDetails. It uses the
		/// usual pattern: create the request object once, Init it with credentials, arguments and
		/// callback, then Reset, then DoCall.
		/// </summary>
		public void AttachUserNameToProfile(string name, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.ATTACH_NAME_TO_USERDATA)) {
						m_services [eServiceCall.ATTACH_NAME_TO_USERDATA] = new AttachUserNameServiceCall(this);
				}
				(m_services [eServiceCall.ATTACH_NAME_TO_USERDATA] as AttachUserNameServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, name, callback);
				// Reset comes after Init and before DoCall, the same order every cached call in
				// this class uses. Keep that order when adding a new operation.
				m_services [eServiceCall.ATTACH_NAME_TO_USERDATA].Reset ();
				m_services [eServiceCall.ATTACH_NAME_TO_USERDATA].DoCall ();
		}

		/// <summary>
		/// Sends an email address for the logged-in user, using the same cached-object pattern as
		/// the other attach calls.
		/// </summary>
		public void AttachEmailAddressToProfile(string emailAddress, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.ATTACH_EMAIL_TO_USERDATA)) {
						m_services [eServiceCall.ATTACH_EMAIL_TO_USERDATA] = new AttachEmailAddressServiceCall(this);
				}
				(m_services [eServiceCall.ATTACH_EMAIL_TO_USERDATA] as AttachEmailAddressServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, emailAddress, callback);
				m_services [eServiceCall.ATTACH_EMAIL_TO_USERDATA].Reset ();
				m_services [eServiceCall.ATTACH_EMAIL_TO_USERDATA].DoCall ();
		}

		/// <summary>
		/// Sends a push-notification token for the logged-in user. m_loginDetails must already be
		/// set, so this cannot run before login completes.
		/// </summary>
		public void AttachPushTokenToProfile(string token, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.ATTACH_TOKEN_TO_USERDATA)) {
						m_services [eServiceCall.ATTACH_TOKEN_TO_USERDATA] = new AttachPushTokenServiceCall(this);
				}
				(m_services [eServiceCall.ATTACH_TOKEN_TO_USERDATA] as AttachPushTokenServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, token, callback);
				m_services [eServiceCall.ATTACH_TOKEN_TO_USERDATA].Reset ();
				m_services [eServiceCall.ATTACH_TOKEN_TO_USERDATA].DoCall ();
		}

		/// <summary>
		/// Uploads raw image bytes as the avatar. The array is handed to Init as is; this method
		/// does not check its length or format.
		/// </summary>
		public void AttachUserAvatarToProfile(byte[] bytes, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.ATTACH_AVATAR_TO_USERDATA)) {
						m_services [eServiceCall.ATTACH_AVATAR_TO_USERDATA] = new AttachUserAvatarServiceCall(this);
				}
				(m_services [eServiceCall.ATTACH_AVATAR_TO_USERDATA] as AttachUserAvatarServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, bytes, callback);
				m_services [eServiceCall.ATTACH_AVATAR_TO_USERDATA].Reset ();
				m_services [eServiceCall.ATTACH_AVATAR_TO_USERDATA].DoCall ();
		}

		/// <summary>
		/// Fetches an avatar through Get instead of Init, Reset and DoCall, and sends no user id or
		/// token. The callback receives a Texture2D rather than a raw response object.
		/// </summary>
		public void GetUserAvatar(string url, Action<Texture2D> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GET_AVATAR_FROM_URL)) {
						m_services [eServiceCall.GET_AVATAR_FROM_URL] = new GetAvatarFromURLServiceCall(this);
				}
				(m_services [eServiceCall.GET_AVATAR_FROM_URL] as GetAvatarFromURLServiceCall).Get(url, callback);
		}
		#endregion

		#region Player data methods
		/// <summary>
		/// Requests the logged-in user's own data. ignoreError is forwarded to Init, which lets the
		/// caller choose how the request object treats a failed response.
		/// </summary>
		public void GetLoggedInUserInfo (bool ignoreError, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GET_USER_DATA)) {
						m_services [eServiceCall.GET_USER_DATA] = new GetMyUserDataServiceCall (this);
				}
				(m_services [eServiceCall.GET_USER_DATA] as GetMyUserDataServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback, ignoreError);
				m_services [eServiceCall.GET_USER_DATA].Reset ();
				m_services [eServiceCall.GET_USER_DATA].DoCall ();
		}

		/// <summary>
		/// Looks up another user by user id. It passes 0 as the Facebook id, and the Facebook
		/// variant below passes null as the user id, so exactly one identifier carries a value per
		/// request.
		/// </summary>
		public void GetOthersUserInfoUsingUserID ( string othersUserID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GET_OTHERS_USER_DATA)) {
						m_services [eServiceCall.GET_OTHERS_USER_DATA] = new GetOthersUserDataServiceCall (this);
				}
				(m_services [eServiceCall.GET_OTHERS_USER_DATA] as GetOthersUserDataServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, othersUserID, 0, callback);
				m_services [eServiceCall.GET_OTHERS_USER_DATA].Reset ();
				m_services [eServiceCall.GET_OTHERS_USER_DATA].DoCall ();
		}

		/// <summary>
		/// Shares the GET_OTHERS_USER_DATA object with the user-id lookup. For example, calling
		/// GetOthersUserInfoUsingFacebook(42, cb) runs Init with a null user id and 42, on the same
		/// object the other lookup re-initializes.
		/// </summary>
		public void GetOthersUserInfoUsingFacebook (int facebookID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GET_OTHERS_USER_DATA)) {
						m_services [eServiceCall.GET_OTHERS_USER_DATA] = new GetOthersUserDataServiceCall (this);
				}
				(m_services [eServiceCall.GET_OTHERS_USER_DATA] as GetOthersUserDataServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, null, facebookID, callback);
				m_services [eServiceCall.GET_OTHERS_USER_DATA].Reset ();
				m_services [eServiceCall.GET_OTHERS_USER_DATA].DoCall ();
		}

		/// <summary>
		/// Asks the server whether another account matches the given Facebook token or Google id.
		/// The current session's credentials identify the requester.
		/// </summary>
		public void FetchIfThereIsAnyOtherAccount ( string facebookUserToken, string googleID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GET_USER_OTHER_ACCOUNT_INFO)) {
						m_services [eServiceCall.GET_USER_OTHER_ACCOUNT_INFO] = new CheckForAnyOtherAccountsForSameUserServiceCall (this);
				}
				(m_services [eServiceCall.GET_USER_OTHER_ACCOUNT_INFO] as CheckForAnyOtherAccountsForSameUserServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, facebookUserToken, googleID, callback);
				m_services [eServiceCall.GET_USER_OTHER_ACCOUNT_INFO].Reset ();
				m_services [eServiceCall.GET_USER_OTHER_ACCOUNT_INFO].DoCall ();
		}

		/// <summary>
		/// Upgrades the current guest session to a registered account. chooseUserID is passed
		/// through so the server can tell which account to keep; the result comes back through
		/// callback.
		/// </summary>
		public void GuestToRegisteredUserUpgrade (string facebookUserToken, string googleID, int chooseUserID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GUEST_TO_FACEBOOK_USER_UPGRADE)) {
						m_services [eServiceCall.GUEST_TO_FACEBOOK_USER_UPGRADE] = new GuestToFacebookUpgradeServiceCall (this);
				}
				(m_services [eServiceCall.GUEST_TO_FACEBOOK_USER_UPGRADE] as GuestToFacebookUpgradeServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, facebookUserToken, googleID, chooseUserID, callback);
				m_services [eServiceCall.GUEST_TO_FACEBOOK_USER_UPGRADE].Reset ();
				m_services [eServiceCall.GUEST_TO_FACEBOOK_USER_UPGRADE].DoCall ();
		}

		/// <summary>
		/// Replaces m_loginDetails with a new ResponseObject that carries only the token and user
		/// id, without running a login request. Every other field of the object keeps its default
		/// value. It also leaves m_LoginCallback untouched.
		/// </summary>
		public void SetLoginDetailsForce(string token, string userID)
		{
				m_loginDetails = new LoginServiceCall.ResponseObject ();
				m_loginDetails.access_token = token;
				m_loginDetails.user_id = userID;
		}
		#endregion

		#region Login Call
		/// <summary>
		/// Completion handler for the login request. If obj is not a
		/// LoginServiceCall.ResponseObject, the as-cast sets m_loginDetails to null, and later
		/// authenticated calls will then throw when they read it.
		/// </summary>
		private void OnLoggedIn (object obj)
		{
				m_loginDetails = obj as LoginServiceCall.ResponseObject;
				// Only a successful cast is logged, because ToString on a null m_loginDetails
				// would throw.
				if (m_loginDetails != null) {
						QDebug.Log ("Login Info : " + m_loginDetails.ToString (), 10);
				}
                // The caller receives the raw obj even when the cast failed, so it can inspect an
                // error response itself. Without a stored callback the result is kept only in
                // m_loginDetails.
                if (m_LoginCallback != null)
                {
                    m_LoginCallback(obj);
                }
		}
		#endregion

		#region Cheats
		/// <summary>
		/// Cheat that sets the user's level on the server. The assert compares against
		/// m_loginDetails.user_id, so m_loginDetails is dereferenced before the request is built.
		/// </summary>
		public void SetUserDataLevel (string userID, int level, Action<object> callback)
		{
				QDebug.Assert (m_loginDetails.user_id == userID, "");
				if (!m_services.ContainsKey (eServiceCall.CHEATS_SET_USER_LEVEL)) {
						m_services [eServiceCall.CHEATS_SET_USER_LEVEL] = new UserDataLevelSetServiceCall (this);
				}
				(m_services [eServiceCall.CHEATS_SET_USER_LEVEL] as UserDataLevelSetServiceCall).Init (m_loginDetails.user_id, m_loginDetails.access_token, level, callback);
				m_services [eServiceCall.CHEATS_SET_USER_LEVEL].Reset ();
				m_services [eServiceCall.CHEATS_SET_USER_LEVEL].DoCall ();
		}

		/// <summary>
		/// Deducts gems and gold in one request. Both counts are passed as given; this method does
		/// not check their sign or range.
		/// </summary>
		public void DeductCurrency(string userID, int gemCount, int goldCount, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				
				if (!m_services.ContainsKey (eServiceCall.DEDUCT_CURRENCY)) {
						m_services [eServiceCall.DEDUCT_CURRENCY] = new DeductCurrencyServiceCall(this);
				}
				(m_services [eServiceCall.DEDUCT_CURRENCY] as DeductCurrencyServiceCall).Init (m_loginDetails.user_id, m_loginDetails.access_token, gemCount, goldCount, callback);
				m_services [eServiceCall.DEDUCT_CURRENCY].Reset ();
				m_services [eServiceCall.DEDUCT_CURRENCY].DoCall ();

		}

		/// <summary>
		/// Starts the download as a coroutine on this component. If the GameObject is deactivated
		/// or destroyed before the download finishes, Unity stops the coroutine and callback is
		/// never invoked.
		/// </summary>
		public void DownloadImageFromURL (string url, Action<Texture2D> OnImageDownloaded)
		{
				StartCoroutine (DownloadImageFromURLRoutine (url, OnImageDownloaded));
		}

		/// <summary>
		/// Coroutine body. It yields on the WWW object until the request completes, then reports
		/// exactly once through callback.
		/// </summary>
		private IEnumerator DownloadImageFromURLRoutine (string url, Action<Texture2D> callback)
		{
				WWW www = new WWW (url);

				yield return www;

				// Any non-null error string counts as failure. The callback then gets null instead
				// of a texture, so callers must handle a null Texture2D.
				if (www.error != null) {
						callback (null);
				} else {
						Texture2D t = www.texture;

						callback (t);
				}
		}

		#endregion
		#region CaterPillar
		/// <summary>
		/// Asks for the current caterpillar attack status for the logged-in user. The response
		/// arrives only through callback.
		/// </summary>
		public void GetCaterpillarAttackStatus (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.CATERPILLAR_GET_UPDATE)) {
						m_services [eServiceCall.CATERPILLAR_GET_UPDATE] = new CaterpillarGetStatusServiceCall (this);
				}
				(m_services [eServiceCall.CATERPILLAR_GET_UPDATE] as CaterpillarGetStatusServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.CATERPILLAR_GET_UPDATE].Reset ();
				m_services [eServiceCall.CATERPILLAR_GET_UPDATE].DoCall ();
		}

		/// <summary>
		/// Reports damage for one attack. attackID selects the attack and damagepercentage is sent
		/// as a float unchanged; this method applies no range check.
		/// </summary>
		public void UpdateCaterpillarDamageStatus ( int attackID, float damagepercentage,  Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.CATERPILLAR_UPDATE_ATTACK)) {
						m_services [eServiceCall.CATERPILLAR_UPDATE_ATTACK] = new CaterpillarSetDamageStatusServiceCall (this);
				}
				(m_services [eServiceCall.CATERPILLAR_UPDATE_ATTACK] as CaterpillarSetDamageStatusServiceCall).Init (m_loginDetails.user_id, m_loginDetails.access_token, attackID, damagepercentage, callback);
				m_services [eServiceCall.CATERPILLAR_UPDATE_ATTACK].Reset ();
				m_services [eServiceCall.CATERPILLAR_UPDATE_ATTACK].DoCall ();
		}

		/// <summary>
		/// Closes the attack with the given id. The CATERPILLAR_CLOSE_ATTACK object is reused
		/// across attacks and re-initialized on each call.
		/// </summary>
		public void CloseCaterpillarAttack (int attackID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.CATERPILLAR_CLOSE_ATTACK)) {
						m_services [eServiceCall.CATERPILLAR_CLOSE_ATTACK] = new CaterpillarCloseAttackServiceCall (this);
				}
				(m_services [eServiceCall.CATERPILLAR_CLOSE_ATTACK] as CaterpillarCloseAttackServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, attackID, callback);
				m_services [eServiceCall.CATERPILLAR_CLOSE_ATTACK].Reset ();
				m_services [eServiceCall.CATERPILLAR_CLOSE_ATTACK].DoCall ();
		}
		#endregion

        /// <summary>
        /// Fetches the daily question for the logged-in user; only the session credentials and the
        /// callback are sent.
        /// </summary>
        public void GetDailyQuestion(Action<object> callback)
        {
            if (!m_services.ContainsKey(eServiceCall.GET_DAILY_QUESTION))
            {
                m_services[eServiceCall.GET_DAILY_QUESTION] = new GetDailyQuestionServiceCall(this);
            }
            (m_services[eServiceCall.GET_DAILY_QUESTION] as GetDailyQuestionServiceCall).Init(m_loginDetails.user_id, m_loginDetails.access_token, callback);
            m_services[eServiceCall.GET_DAILY_QUESTION].Reset();
            m_services[eServiceCall.GET_DAILY_QUESTION].DoCall();
        }

        /// <summary>
        /// Submits an answer, identified by question id and answer id. Both are passed through as
        /// integers without checks.
        /// </summary>
        public void SetAnswerDailyQuestion(int questionID, int answerID, Action<object> callback)
        {
            if (!m_services.ContainsKey(eServiceCall.SET_DAILY_QUESTION_ANSWER))
            {
                m_services[eServiceCall.SET_DAILY_QUESTION_ANSWER] = new DailyQuizSetAnswerServiceCall(this);
            }
            (m_services[eServiceCall.SET_DAILY_QUESTION_ANSWER] as DailyQuizSetAnswerServiceCall).Init(m_loginDetails.user_id, m_loginDetails.access_token, questionID, answerID, callback);
            m_services[eServiceCall.SET_DAILY_QUESTION_ANSWER].Reset();
            m_services[eServiceCall.SET_DAILY_QUESTION_ANSWER].DoCall();
        }

		#region MiniGame
		/// <summary>
		/// Requests mini-game information for the logged-in user.
		/// </summary>
		public void MiniGameGetInfo (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.MINIGAME_GET_INFO)) {
						m_services [eServiceCall.MINIGAME_GET_INFO] = new GetMiniGameDataServiceCall (this);
				}
				(m_services [eServiceCall.MINIGAME_GET_INFO] as GetMiniGameDataServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.MINIGAME_GET_INFO].Reset ();
				m_services [eServiceCall.MINIGAME_GET_INFO].DoCall ();
		}

		/// <summary>
		/// Sends a score for one mini-game, identified by minigameID. Nothing here compares the
		/// score against earlier results.
		/// </summary>
		public void MiniGameSetScore(int minigameID, int score, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.MINIGAME_SET_SCORE)) {
						m_services [eServiceCall.MINIGAME_SET_SCORE] = new SetMiniGameDataServiceCall (this);
				}
				(m_services [eServiceCall.MINIGAME_SET_SCORE] as SetMiniGameDataServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, minigameID, score, callback);
				m_services [eServiceCall.MINIGAME_SET_SCORE].Reset ();
				m_services [eServiceCall.MINIGAME_SET_SCORE].DoCall ();
		}
		#endregion
		
		#region Map Functions
		/// <summary>
		/// Loads the map of the user named by userID while authenticating as the logged-in user.
		/// That is why userID has no assert here, unlike the save calls.
		/// </summary>
		public void LoadMap (string userID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.LOAD_MAP)) {
						m_services [eServiceCall.LOAD_MAP] = new LoadMapServiceCall (this);
				}
				(m_services [eServiceCall.LOAD_MAP] as LoadMapServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, userID, callback);
				m_services [eServiceCall.LOAD_MAP].Reset ();
				m_services [eServiceCall.LOAD_MAP].DoCall ();
		}

		/// <summary>
		/// Forwards straight to SaveMap with the same arguments, so a dirty save sends exactly what
		/// it is given, the same as a full save.
		/// </summary>
		public void SaveDirtyMap (string userID, Model.FVPlacedUnitData[] placedUnitData, Action<object> callback)
		{
				SaveMap (userID, placedUnitData, callback);
		}

		public void SaveMap (string userID, Model.FVPlacedUnitData[] placedUnitData, Action<object> callback)
		{
				// Asserts that a session exists and that the map belongs to the logged-in user.
				// The request itself is always built from m_loginDetails, whatever userID holds.
				QDebug.Assert (m_loginDetails != null, "");
				QDebug.Assert (userID == m_loginDetails.user_id, "We should not save others' maps. You will be arrested by cops if u do so ;)");

				if (!m_services.ContainsKey (eServiceCall.SAVE_MAP)) {
						m_services [eServiceCall.SAVE_MAP] = new SaveMapServiceCall (this);
				}
				(m_services [eServiceCall.SAVE_MAP] as SaveMapServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, placedUnitData, callback);
				m_services [eServiceCall.SAVE_MAP].Reset ();
				m_services [eServiceCall.SAVE_MAP].DoCall ();
		}

		/// <summary>
		/// Buys a map region by regionID for the logged-in user; the assert requires userID to
		/// match the session.
		/// </summary>
		public void PurchaseMapRegion (string userID, int regionID, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "We should not save others' maps. You will be arrested by cops if u do so ;)");

				if (!m_services.ContainsKey (eServiceCall.PURCHASE_MAP_REGION)) {
						m_services [eServiceCall.PURCHASE_MAP_REGION] = new PurchaseMapRegionServiceCall (this);
				}
				(m_services [eServiceCall.PURCHASE_MAP_REGION] as PurchaseMapRegionServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, regionID, callback);
				m_services [eServiceCall.PURCHASE_MAP_REGION].Reset ();
				m_services [eServiceCall.PURCHASE_MAP_REGION].DoCall ();
		}

		/// <summary>
		/// Upgrades a placed unit, paying with currencyType. placedUnitID identifies the unit, and
		/// the userID assert matches the other map operations.
		/// </summary>
		public void UpgradePlacedUnit (string userID, int placedUnitID, Model.eCurrency currencyType, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "We should not save others' maps. You will be arrested by cops if u do so ;)");
				if (!m_services.ContainsKey (eServiceCall.UPGRADE_BUILDING)) {
						m_services [eServiceCall.UPGRADE_BUILDING] = new PurchasePlacableUnitUpgradeServiceCall (this);
				}
				(m_services [eServiceCall.UPGRADE_BUILDING] as PurchasePlacableUnitUpgradeServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, placedUnitID, currencyType, callback);
				m_services [eServiceCall.UPGRADE_BUILDING].Reset ();
				m_services [eServiceCall.UPGRADE_BUILDING].DoCall ();
		}

		/// <summary>
		/// Each placement gets its own request object, so several placements can be in flight
		/// together without re-initializing one shared object the way the cached calls would.
		/// </summary>
		public void BuildingPlaced (string userID, Model.FVPlacedUnitData placableUnit, Model.eCurrency currencyType, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");

				// We just keep creating new calls whenever required. Rest will be cleaned up automatically
				BuildingPlacedServiceCall bp = new BuildingPlacedServiceCall (this);
				bp.Init (m_loginDetails.user_id,m_loginDetails.access_token, placableUnit, currencyType, callback);
				bp.Reset ();
				// After DoCall the new call is appended, then every non-null entry whose IsBusy is
				// false is removed. For example, list [A busy, B finished] plus new C busy becomes
				// [A, C]. If C had already finished it would be dropped in the same pass. Null
				// entries are never removed.
				bp.DoCall ();

				// Add it to the list
				m_placedBuildingServiceCall.Add (bp);

				// Clean up all dead calls
				m_placedBuildingServiceCall.RemoveAll (x => x != null && !x.IsBusy());
		}

		#endregion
		#region Inventory Functions
		/// <summary>
		/// Loads the inventory list. The request is built only from m_loginDetails; the userID
		/// argument is not forwarded.
		/// </summary>
		public void LoadInventory (string userID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GET_INVENTORY_LIST)) {
						m_services [eServiceCall.GET_INVENTORY_LIST] = new LoadInventoryListServiceCall (this);
				}
				(m_services [eServiceCall.GET_INVENTORY_LIST] as LoadInventoryListServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.GET_INVENTORY_LIST].Reset ();
				m_services [eServiceCall.GET_INVENTORY_LIST].DoCall ();
		}

		/// <summary>
		/// Full save: forwards with deleteAndInsertMode true, so Init gets the flag that selects
		/// replacing the stored inventory with invItems.
		/// </summary>
		public void SaveCompleteInventory (string userID, Model.FVInventoryItem[] invItems, Action<object> callback)
		{
				SaveInventory (userID, invItems, true, callback);
		}

		/// <summary>
		/// Partial save: forwards with deleteAndInsertMode false, so only the given items are sent
		/// as updates.
		/// </summary>
		public void SaveDirtyInventory (string userID, Model.FVInventoryItem[] invItems, Action<object> callback)
		{
				SaveInventory (userID, invItems, false, callback);
		}

		/// <summary>
		/// Shared path for both inventory saves. Both wrappers hit the same UPDATE_INVENTORY_ITEM
		/// object, so a full and a partial save issued back to back re-initialize that one object.
		/// </summary>
		public void SaveInventory (string userID, Model.FVInventoryItem[] invItems, bool deleteAndInsertMode, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				if (!m_services.ContainsKey (eServiceCall.UPDATE_INVENTORY_ITEM)) {
						m_services [eServiceCall.UPDATE_INVENTORY_ITEM] = new SaveInventoryServiceCall (this);
				}
				(m_services [eServiceCall.UPDATE_INVENTORY_ITEM] as SaveInventoryServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, deleteAndInsertMode, invItems, callback);
				m_services [eServiceCall.UPDATE_INVENTORY_ITEM].Reset ();
				m_services [eServiceCall.UPDATE_INVENTORY_ITEM].DoCall ();
		}
		#endregion
		#region Product Functions
		/// <summary>
		/// Buys one product type for the logged-in user; the assert requires userID to match the
		/// session.
		/// </summary>
		public void PurchaseProduct (string userID, Model.eProductType productType, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");

				if (!m_services.ContainsKey (eServiceCall.PRODUCT_PURCHASE)) {
						m_services [eServiceCall.PRODUCT_PURCHASE] = new ProductPurchaseServiceCall (this);
				}
				(m_services [eServiceCall.PRODUCT_PURCHASE] as ProductPurchaseServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, productType, callback);
				m_services [eServiceCall.PRODUCT_PURCHASE].Reset ();
				m_services [eServiceCall.PRODUCT_PURCHASE].DoCall ();
		}

		/// <summary>
		/// Reports that quantity units of productType were produced. quantity is passed through
		/// without checks, so zero or negative values reach Init unchanged.
		/// </summary>
		public void ProductProduced (string userID, Model.eProductType productType, int quantity, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");

				if (!m_services.ContainsKey (eServiceCall.PRODUCT_PRODUCED)) {
						m_services [eServiceCall.PRODUCT_PRODUCED] = new ProductProducedServiceCall (this);
				}
				(m_services [eServiceCall.PRODUCT_PRODUCED] as ProductProducedServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, productType, quantity, callback);
				m_services [eServiceCall.PRODUCT_PRODUCED].Reset ();
				m_services [eServiceCall.PRODUCT_PRODUCED].DoCall ();
		}

		/// <summary>
		/// Upgrades one product type for the logged-in user.
		/// </summary>
		public void UpgradeProduct (string userID, Model.eProductType productType, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");

				if (!m_services.ContainsKey (eServiceCall.PRODUCT_UPGRADE)) {
						m_services [eServiceCall.PRODUCT_UPGRADE] = new ProductUpgradeServiceCall (this);
				}
				(m_services [eServiceCall.PRODUCT_UPGRADE] as ProductUpgradeServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, productType, callback);
				m_services [eServiceCall.PRODUCT_UPGRADE].Reset ();
				m_services [eServiceCall.PRODUCT_UPGRADE].DoCall ();
		}

		/// <summary>
		/// Loads the list of upgraded products. Only the credentials are sent; userID is used just
		/// for the assert.
		/// </summary>
		public void GetProductUpgradeList (string userID, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");

				if (!m_services.ContainsKey (eServiceCall.GET_PRODUCT_UPGRADED_LIST)) {
						m_services [eServiceCall.GET_PRODUCT_UPGRADED_LIST] = new ProductGetUpgradedListServiceCall (this);
				}
				(m_services [eServiceCall.GET_PRODUCT_UPGRADED_LIST] as ProductGetUpgradedListServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.GET_PRODUCT_UPGRADED_LIST].Reset ();
				m_services [eServiceCall.GET_PRODUCT_UPGRADED_LIST].DoCall ();
		}
		#endregion
		
		#region Player Prefs Functions
		/// <summary>
		/// Loads stored player preferences. The request uses the session user, not the userID
		/// argument.
		/// </summary>
		public void LoadPlayerPrefs (string userID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GET_PLAYERPREFS_LIST)) {
						m_services [eServiceCall.GET_PLAYERPREFS_LIST] = new PlayerPrefsGetServiceCall (this);
				}
				(m_services [eServiceCall.GET_PLAYERPREFS_LIST] as PlayerPrefsGetServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.GET_PLAYERPREFS_LIST].Reset ();
				m_services [eServiceCall.GET_PLAYERPREFS_LIST].DoCall ();
		}

		/// <summary>
		/// Saves an array of preference entries for the logged-in user. The array is handed to Init
		/// as given.
		/// </summary>
		public void SavePlayerPrefs (string userID, Model.MyPlayerPref.Data[] data, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");

				if (!m_services.ContainsKey (eServiceCall.UPDATE_PLAYERPREFS_LIST)) {
						m_services [eServiceCall.UPDATE_PLAYERPREFS_LIST] = new PlayerPrefsSaveServiceCall (this);
				}
				(m_services [eServiceCall.UPDATE_PLAYERPREFS_LIST] as PlayerPrefsSaveServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, data, callback);
				m_services [eServiceCall.UPDATE_PLAYERPREFS_LIST].Reset ();
				m_services [eServiceCall.UPDATE_PLAYERPREFS_LIST].DoCall ();
		}
		#endregion
		#region Deals Functions
		/// <summary>
		/// Loads market details for the user named by userID, which may differ from the logged-in
		/// user who authenticates the request.
		/// </summary>
		public void MarketLoadData (string userID, Action<object> callback)
		{ 
				if (!m_services.ContainsKey (eServiceCall.MARKET_LOAD_DETAILS)) {
						m_services [eServiceCall.MARKET_LOAD_DETAILS] = new MarketGetDataServiceCall (this);
				}
				(m_services [eServiceCall.MARKET_LOAD_DETAILS] as MarketGetDataServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, userID, callback);
				m_services [eServiceCall.MARKET_LOAD_DETAILS].Reset ();
				m_services [eServiceCall.MARKET_LOAD_DETAILS].DoCall ();
		}
		
		/// <summary>
		/// Unlike the other calls, this hands everything to InitAndDoCallIfNecessary and does not
		/// call Reset or DoCall itself. The request object decides whether a request is needed,
		/// given maxSecsBeforeRefresh. timeLeft is passed by ref, so the callee can write a value
		/// back into the caller's variable.
		/// </summary>
		public void DealsGetList (string userID, int maxSecsBeforeRefresh, ref int timeLeft, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.DEALS_GET_LIST)) {
						m_services [eServiceCall.DEALS_GET_LIST] = new DealsLoadListServiceCall (this);
				}
				(m_services [eServiceCall.DEALS_GET_LIST] as DealsLoadListServiceCall).InitAndDoCallIfNecessary (m_loginDetails.user_id,m_loginDetails.access_token, maxSecsBeforeRefresh, ref timeLeft, callback);
		}

		/// <summary>
		/// Lists a market box for sale. The two advertising flags are sent independently, so both
		/// may be true or both false.
		/// </summary>
		public void MarketSellItem (string userID, Model.FVMyMarketBox marketBox, bool freeAdvertize, bool paidAdvertize, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				if (!m_services.ContainsKey (eServiceCall.MARKET_SELL_ITEM)) {
						m_services [eServiceCall.MARKET_SELL_ITEM] = new MarketSellItemServiceCall (this);
				}
				(m_services [eServiceCall.MARKET_SELL_ITEM] as MarketSellItemServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, marketBox, freeAdvertize, paidAdvertize, callback);
				m_services [eServiceCall.MARKET_SELL_ITEM].Reset ();
				m_services [eServiceCall.MARKET_SELL_ITEM].DoCall ();
		}

		/// <summary>
		/// Buys a box from the market. There is no userID assert here, since the box may belong to
		/// another user.
		/// </summary>
		public void MarketPurchaseItem (string userID, Model.FVMyMarketBox marketBox, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.DEALS_PURCHASE_ITEM)) {
						m_services [eServiceCall.DEALS_PURCHASE_ITEM] = new MarketPurchaseItemServiceCall (this);
				}
				(m_services [eServiceCall.DEALS_PURCHASE_ITEM] as MarketPurchaseItemServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, marketBox, callback);
				m_services [eServiceCall.DEALS_PURCHASE_ITEM].Reset ();
				m_services [eServiceCall.DEALS_PURCHASE_ITEM].DoCall ();
		}

		/// <summary>
		/// Removes the user's own market box; the assert requires userID to match the session.
		/// </summary>
		public void MarketDeleteItem (string userID, Model.FVMyMarketBox marketBox, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				if (!m_services.ContainsKey (eServiceCall.MARKET_DELETE_ITEM)) {
						m_services [eServiceCall.MARKET_DELETE_ITEM] = new MarketDeleteItemServiceCall (this);
				}
				(m_services [eServiceCall.MARKET_DELETE_ITEM] as MarketDeleteItemServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, marketBox, callback);
				m_services [eServiceCall.MARKET_DELETE_ITEM].Reset ();
				m_services [eServiceCall.MARKET_DELETE_ITEM].DoCall ();
		}
		
		/// <summary>
		/// Claims the proceeds of a sold box. Only marketBox.boxIDInDeals is sent, so a null
		/// marketBox throws before any request is made.
		/// </summary>
		public void MarketClaimRewards (string userID, Model.FVMyMarketBox marketBox, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.MARKET_CLAIM_REWARDS)) {
						m_services [eServiceCall.MARKET_CLAIM_REWARDS] = new MarketBoxClaimPurchaseServiceCall (this);
				}
				(m_services [eServiceCall.MARKET_CLAIM_REWARDS] as MarketBoxClaimPurchaseServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, marketBox.boxIDInDeals, callback);
				m_services [eServiceCall.MARKET_CLAIM_REWARDS].Reset ();
				m_services [eServiceCall.MARKET_CLAIM_REWARDS].DoCall ();
		}
		#endregion

		#region Masters Info
		/// <summary>
		/// Loads level master data. Init takes only the callback, with no credentials, so this and
		/// the other master-data loaders can run before login.
		/// </summary>
		public void LoadLevelProperties (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.LOAD_LEVEL_PROPERTIES_DATA)) {
						m_services [eServiceCall.LOAD_LEVEL_PROPERTIES_DATA] = new LoadLevelPropertiesServiceCall (this);
				}
				(m_services [eServiceCall.LOAD_LEVEL_PROPERTIES_DATA] as LoadLevelPropertiesServiceCall).Init (callback);
				m_services [eServiceCall.LOAD_LEVEL_PROPERTIES_DATA].Reset ();
				m_services [eServiceCall.LOAD_LEVEL_PROPERTIES_DATA].DoCall ();

		}

		/// <summary>
		/// Loads product master data without credentials.
		/// </summary>
		public void LoadProductProperties (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.LOAD_PRODUCT_PROPERTIES_DATA)) {
						m_services [eServiceCall.LOAD_PRODUCT_PROPERTIES_DATA] = new LoadProductPropertiesServiceCall (this);
				}
				(m_services [eServiceCall.LOAD_PRODUCT_PROPERTIES_DATA] as LoadProductPropertiesServiceCall).Init (callback);
				m_services [eServiceCall.LOAD_PRODUCT_PROPERTIES_DATA].Reset ();
				m_services [eServiceCall.LOAD_PRODUCT_PROPERTIES_DATA].DoCall ();
		}

		/// <summary>
		/// Loads building master data without credentials.
		/// </summary>
		public void LoadBuildingProperties (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.LOAD_BUILDING_PROPERTIES_DATA)) {
						m_services [eServiceCall.LOAD_BUILDING_PROPERTIES_DATA] = new LoadBuildingPropertiesServiceCall (this);
				}
				(m_services [eServiceCall.LOAD_BUILDING_PROPERTIES_DATA] as LoadBuildingPropertiesServiceCall).Init (callback);
				m_services [eServiceCall.LOAD_BUILDING_PROPERTIES_DATA].Reset ();
				m_services [eServiceCall.LOAD_BUILDING_PROPERTIES_DATA].DoCall ();
		}

		/// <summary>
		/// Loads map-region master data without credentials.
		/// </summary>
		public void LoadMapRegionProperties (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.LOAD_MAP_REGION_PROPERTIES_DATA)) {
						m_services [eServiceCall.LOAD_MAP_REGION_PROPERTIES_DATA] = new LoadMapRegionPropertiesServiceCall (this);
				}
				(m_services [eServiceCall.LOAD_MAP_REGION_PROPERTIES_DATA] as LoadMapRegionPropertiesServiceCall).Init (callback);
				m_services [eServiceCall.LOAD_MAP_REGION_PROPERTIES_DATA].Reset ();
				m_services [eServiceCall.LOAD_MAP_REGION_PROPERTIES_DATA].DoCall ();
		}

		/// <summary>
		/// Loads game constants without credentials.
		/// </summary>
		public void LoadGameConstantsData (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.LOAD_GAME_CONSTANTS_DATA)) {
						m_services [eServiceCall.LOAD_GAME_CONSTANTS_DATA] = new LoadGameConstantsServiceCall (this);
				}
				(m_services [eServiceCall.LOAD_GAME_CONSTANTS_DATA] as LoadGameConstantsServiceCall).Init (callback);
				m_services [eServiceCall.LOAD_GAME_CONSTANTS_DATA].Reset ();
				m_services [eServiceCall.LOAD_GAME_CONSTANTS_DATA].DoCall ();
		}

		/// <summary>
		/// Loads the master task list for game weekends. It has its own cache key, separate from
		/// the per-group weekend calls.
		/// </summary>
		public void LoadGameWeekendPropertiesData (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.LOAD_GAMEWEEKEND_MASTER_TASK_LIST)) {
						m_services [eServiceCall.LOAD_GAMEWEEKEND_MASTER_TASK_LIST] = new GameWeekendTaskPropertiesServiceCall (this);
				}
				(m_services [eServiceCall.LOAD_GAMEWEEKEND_MASTER_TASK_LIST] as GameWeekendTaskPropertiesServiceCall).Init (callback);
				m_services [eServiceCall.LOAD_GAMEWEEKEND_MASTER_TASK_LIST].Reset ();
				m_services [eServiceCall.LOAD_GAMEWEEKEND_MASTER_TASK_LIST].DoCall ();
		}
		#endregion
		#region OrderBoard
		/// <summary>
		/// Loads the order board for the logged-in user. There is no userID parameter, so no assert
		/// is possible here.
		/// </summary>
		public void LoadAllOrderboard (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.LOAD_ORDER_BOARD)) {
						m_services [eServiceCall.LOAD_ORDER_BOARD] = new LoadAllOrderboardServiceCall (this);
				}
				(m_services [eServiceCall.LOAD_ORDER_BOARD] as LoadAllOrderboardServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.LOAD_ORDER_BOARD].Reset ();
				m_services [eServiceCall.LOAD_ORDER_BOARD].DoCall ();
		}

		/// <summary>
		/// Delivers the truck and collects its rewards under the RECIEVE_REWARDS_FROM_TRUCK key;
		/// the assert requires userID to match the session.
		/// </summary>
		public void DeliverTruckWithGoods (string userID, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				if (!m_services.ContainsKey (eServiceCall.RECIEVE_REWARDS_FROM_TRUCK)) {
						m_services [eServiceCall.RECIEVE_REWARDS_FROM_TRUCK] = new DeliverTruckServiceCall (this);
				}
				(m_services [eServiceCall.RECIEVE_REWARDS_FROM_TRUCK] as DeliverTruckServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.RECIEVE_REWARDS_FROM_TRUCK].Reset ();
				m_services [eServiceCall.RECIEVE_REWARDS_FROM_TRUCK].DoCall ();
		}

		/// <summary>
		/// Sends the whole order board list in one request. The list reference is passed to Init,
		/// so the caller should not change it while the request is running.
		/// </summary>
		public void SaveOrderboard (string userID, List<Model.FVOrderBoardBox> orderboard, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				if (!m_services.ContainsKey (eServiceCall.COMPLETE_ORDER_BOARD)) {
						m_services [eServiceCall.COMPLETE_ORDER_BOARD] = new SaveOrderboardServiceCall (this);
				}
				(m_services [eServiceCall.COMPLETE_ORDER_BOARD] as SaveOrderboardServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, orderboard, callback);
				m_services [eServiceCall.COMPLETE_ORDER_BOARD].Reset ();
				m_services [eServiceCall.COMPLETE_ORDER_BOARD].DoCall ();
		}

		/// <summary>
		/// Collects order board rewards for the logged-in user.
		/// </summary>
		public void CollectOrderboardRewards (string userID, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				if (!m_services.ContainsKey (eServiceCall.COLLECT_ORDER_BOARD_REWARDS)) {
						m_services [eServiceCall.COLLECT_ORDER_BOARD_REWARDS] = new CollectOrderboardRewardsServiceCall (this);
				}
				(m_services [eServiceCall.COLLECT_ORDER_BOARD_REWARDS] as CollectOrderboardRewardsServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.COLLECT_ORDER_BOARD_REWARDS].Reset ();
				m_services [eServiceCall.COLLECT_ORDER_BOARD_REWARDS].DoCall ();
		}
		#endregion

		#region Cheats

		/// <summary>
		/// Cheat that awards coinCount coins to the logged-in user.
		/// </summary>
		public void Cheats_AwardCoins (string userID, int coinCount, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				if (!m_services.ContainsKey (eServiceCall.CHEATS_AWARD_COINS)) {
						m_services [eServiceCall.CHEATS_AWARD_COINS] = new Cheats_AwardCoinsServiceCall (this);
				}
				(m_services [eServiceCall.CHEATS_AWARD_COINS] as Cheats_AwardCoinsServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, coinCount, callback);
				m_services [eServiceCall.CHEATS_AWARD_COINS].Reset ();
				m_services [eServiceCall.CHEATS_AWARD_COINS].DoCall ();
		}

		/// <summary>
		/// Cheat that awards sapphiresCount sapphires; it mirrors Cheats_AwardCoins with its own
		/// cache key.
		/// </summary>
		public void Cheats_AwardSapphires (string userID, int sapphiresCount, Action<object> callback)
		{
				QDebug.Assert (userID == m_loginDetails.user_id, "");
				if (!m_services.ContainsKey (eServiceCall.CHEATS_AWARD_SAPPHIRES)) {
						m_services [eServiceCall.CHEATS_AWARD_SAPPHIRES] = new Cheats_AwardSapphiresServiceCall (this);
				}
				(m_services [eServiceCall.CHEATS_AWARD_SAPPHIRES] as Cheats_AwardSapphiresServiceCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, sapphiresCount, callback);
				m_services [eServiceCall.CHEATS_AWARD_SAPPHIRES].Reset ();
				m_services [eServiceCall.CHEATS_AWARD_SAPPHIRES].DoCall ();
		}
		#endregion
		#region Chat
		/// <summary>
		/// Posts a message to a group chat. Init takes groupId before message, which is the reverse
		/// of this method's parameter order.
		/// </summary>
		public void ChatAdd (string message, int groupId, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.CHAT_ADD)) {
						m_services [eServiceCall.CHAT_ADD] = new ChatAddCall (this);
				}
				(m_services [eServiceCall.CHAT_ADD] as ChatAddCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupId, message, callback);
				m_services [eServiceCall.CHAT_ADD].Reset ();
				m_services [eServiceCall.CHAT_ADD].DoCall ();
		}

		/// <summary>
		/// Fetches chat messages after lastChatId, up to limit of them. Success and failure are
		/// reported through separate callbacks, and only the success callback receives data.
		/// </summary>
		public void ChatGet (int groupId, int lastChatId, int limit, Action<object> callbackOnSucess, Action callbackOnFailure)
		{
				if (!m_services.ContainsKey (eServiceCall.CHAT_GET)) {
						m_services [eServiceCall.CHAT_GET] = new ChatGetCall (this);
				}
				(m_services [eServiceCall.CHAT_GET] as ChatGetCall).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupId, lastChatId, limit, callbackOnSucess, callbackOnFailure);
				m_services [eServiceCall.CHAT_GET].Reset ();
				m_services [eServiceCall.CHAT_GET].DoCall ();
		}
		#endregion

		#region Game Weekend

		/// <summary>
		/// Starts a game weekend for the given group.
		/// </summary>
		public void GameWeekendStart (int groupID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GAMEWEEKEND_START)) {
						m_services [eServiceCall.GAMEWEEKEND_START] = new GameWeekendStartService (this);
				}
				(m_services [eServiceCall.GAMEWEEKEND_START] as GameWeekendStartService).Init (m_loginDetails.user_id, m_loginDetails.access_token, groupID, callback);
				m_services [eServiceCall.GAMEWEEKEND_START].Reset ();
				m_services [eServiceCall.GAMEWEEKEND_START].DoCall ();
		}

		/// <summary>
		/// Cheat that stops the group's running game weekend.
		/// </summary>
		public void Cheat_GameWeekendStop (int groupID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.CHEATS_STOP_WEEKEND)) {
						m_services [eServiceCall.CHEATS_STOP_WEEKEND] = new Cheat_GameWeekendStopService (this);
				}
				(m_services [eServiceCall.CHEATS_STOP_WEEKEND] as Cheat_GameWeekendStopService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupID, callback);
				m_services [eServiceCall.CHEATS_STOP_WEEKEND].Reset ();
				m_services [eServiceCall.CHEATS_STOP_WEEKEND].DoCall ();
		}

		/// <summary>
		/// Cheat that completes the current weekend task quickly for the group.
		/// </summary>
		public void Cheat_GameWeekendTaskQuickComplete (int groupID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.CHEATS_WEEKEND_TASK_QUICK_COMPLETE)) {
						m_services [eServiceCall.CHEATS_WEEKEND_TASK_QUICK_COMPLETE] = new Cheat_GameWeekendTaskQuickCompleteService (this);
				}
				(m_services [eServiceCall.CHEATS_WEEKEND_TASK_QUICK_COMPLETE] as Cheat_GameWeekendTaskQuickCompleteService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupID, callback);
				m_services [eServiceCall.CHEATS_WEEKEND_TASK_QUICK_COMPLETE].Reset ();
				m_services [eServiceCall.CHEATS_WEEKEND_TASK_QUICK_COMPLETE].DoCall ();
		}

		/// <summary>
		/// Fetches details of one weekend task, identified by groupTaskID.
		/// </summary>
		public void GameWeekendGetTaskInfo (int groupTaskID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GAMEWEEKEND_GET_TASK_INFO)) {
						m_services [eServiceCall.GAMEWEEKEND_GET_TASK_INFO] = new GameWeekendGetTaskInfoCreateService (this);
				}
				(m_services [eServiceCall.GAMEWEEKEND_GET_TASK_INFO] as GameWeekendGetTaskInfoCreateService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupTaskID, callback);
				m_services [eServiceCall.GAMEWEEKEND_GET_TASK_INFO].Reset ();
				m_services [eServiceCall.GAMEWEEKEND_GET_TASK_INFO].DoCall ();
		}

		/// <summary>
		/// Contributes quantity of product to the group's weekend task.
		/// </summary>
		public void GameWeekendContributeProduct (int groupId, int quantity, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GAMEWEEKEND_CONTRIBUTE_PRODUCT)) {
						m_services [eServiceCall.GAMEWEEKEND_CONTRIBUTE_PRODUCT] = new GWContributeProductService (this);
				}
				(m_services [eServiceCall.GAMEWEEKEND_CONTRIBUTE_PRODUCT] as GWContributeProductService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupId, quantity, callback);
				m_services [eServiceCall.GAMEWEEKEND_CONTRIBUTE_PRODUCT].Reset ();
				m_services [eServiceCall.GAMEWEEKEND_CONTRIBUTE_PRODUCT].DoCall ();
		}

		/// <summary>
		/// Fetches weekend data for a group. Here groupID sits between the user id and the token in
		/// the Init call, unlike the sibling weekend calls.
		/// </summary>
		public void GameWeekendGetWeekendData (int groupID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GAMEWEEKEND_GET_WEEKEND_INFO)) {
						m_services [eServiceCall.GAMEWEEKEND_GET_WEEKEND_INFO] = new GameWeekendGetDetailsService (this);
				}
				(m_services [eServiceCall.GAMEWEEKEND_GET_WEEKEND_INFO] as GameWeekendGetDetailsService).Init (m_loginDetails.user_id, groupID, m_loginDetails.access_token, callback);
				m_services [eServiceCall.GAMEWEEKEND_GET_WEEKEND_INFO].Reset ();
				m_services [eServiceCall.GAMEWEEKEND_GET_WEEKEND_INFO].DoCall ();
		}

		/// <summary>
		/// Uses a pool instead of one cached object, so several count requests for different tasks
		/// can run together. Mode 1 is passed to Init. For example, two quick calls create S1 and
		/// then S2 because S1 is busy; a third call after S1 finishes reuses S1.
		/// </summary>
		public void GameWeekendGetTotalContributionCountForATask (int groupID, int groupTaskId, Action<object> callback)
		{
				if (!m_servicesList.ContainsKey (eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK)) {
						m_servicesList [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK] = new List<ServiceCallBase> ();
				}

				List<ServiceCallBase> serviceList = m_servicesList [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK];
		
				// Returns null when every pooled object is busy, which is the signal to grow the
				// pool by one.
				ServiceCallBase service = GetFreeService (serviceList);
				if (service == null) {
						service = new GetTaskContributionService (this);
						serviceList.Add (service);
				}
				(service as GetTaskContributionService).Init (m_loginDetails.user_id, m_loginDetails.access_token, groupID, groupTaskId, 1, callback);
				// Reset and DoCall run on the pooled object, whether it was reused or just
				// created.
				service.Reset ();
				service.DoCall ();
		}

		/// <summary>
		/// Mode 2 uses a single object stored in m_services under the same key that the pooled mode
		/// uses in m_servicesList. The two dictionaries are separate, so this does not touch the
		/// pool.
		/// </summary>
		public void GameWeekendGetUserContributionListForATask (int groupID, int groupTaskId, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK)) {
						m_services [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK] = new GetTaskContributionService (this);
				}
				(m_services [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK] as GetTaskContributionService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupID, groupTaskId, 2, callback);
				m_services [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK].Reset ();
				m_services [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK].DoCall ();
		}


		/// <summary>
		/// Mode 3 shares the same single m_services object with mode 2, so these two calls
		/// re-initialize each other's request object when issued back to back.
		/// </summary>
		public void GameWeekendGetFullUserContributionListForEntireGameWeekend (int groupID, int groupTaskId, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK)) {
						m_services [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK] = new GetTaskContributionService (this);
				}
				(m_services [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK] as GetTaskContributionService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupID, groupTaskId, 3, callback);
				m_services [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK].Reset ();
				m_services [eServiceCall.GAMEWEEKEND_TOTAL_CONTRIBUTION_COUNT_FOR_A_TASK].DoCall ();    
		}

		/// <summary>
		/// Claims the reward for a completed weekend task. The request is built from
		/// m_loginDetails; the userId argument is not passed on.
		/// </summary>
		public void GameWeekendClaimRewardForTaskCompletion(string userId, int taskID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GAMEWEEKEND_CLAIM_COMPLETED_TASK_REWARDS)) {
						m_services [eServiceCall.GAMEWEEKEND_CLAIM_COMPLETED_TASK_REWARDS] = new GameWeekendClaimRewardsForTaskCompletionService (this);
				}
				(m_services [eServiceCall.GAMEWEEKEND_CLAIM_COMPLETED_TASK_REWARDS] as GameWeekendClaimRewardsForTaskCompletionService).Init (m_loginDetails.user_id, m_loginDetails.access_token, taskID, callback);
				m_services [eServiceCall.GAMEWEEKEND_CLAIM_COMPLETED_TASK_REWARDS].Reset ();
				m_services [eServiceCall.GAMEWEEKEND_CLAIM_COMPLETED_TASK_REWARDS].DoCall ();
		}
		#endregion

		#region Groups

		/// <summary>
		/// Creates a group with a title and a minimum level for joining.
		/// </summary>
		public void GroupsCreateGroup (string groupTitle, int minimumLevel, Action<object> callback)
		{
				// An empty or null title stops here after the assert. No request is made and
				// callback is never invoked, so callers waiting on it get no answer.
				if( string.IsNullOrEmpty(groupTitle) )
				{
					QDebug.Assert(false,"");
					return;
				}
				if (!m_services.ContainsKey (eServiceCall.GROUP_CREATE)) {
						m_services [eServiceCall.GROUP_CREATE] = new GroupCreateService (this);
				}
				(m_services [eServiceCall.GROUP_CREATE] as GroupCreateService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupTitle, minimumLevel, callback);
				m_services [eServiceCall.GROUP_CREATE].Reset ();
				m_services [eServiceCall.GROUP_CREATE].DoCall ();
		}

		/// <summary>
		/// Fetches the group list for the logged-in user.
		/// </summary>
		public void GroupsGetUserGroupList (Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_LIST)) {
						m_services [eServiceCall.GROUP_LIST] = new GroupListService (this);
				}
				(m_services [eServiceCall.GROUP_LIST] as GroupListService).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.GROUP_LIST].Reset ();
				m_services [eServiceCall.GROUP_LIST].DoCall ();
		}

		/// <summary>
		/// Sends a join request for the group with this id.
		/// </summary>
		public void GroupsJoinGroup (int groupId, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_JOIN)) {
						m_services [eServiceCall.GROUP_JOIN] = new GroupJoinService (this);
				}
				(m_services [eServiceCall.GROUP_JOIN] as GroupJoinService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupId, callback);
				m_services [eServiceCall.GROUP_JOIN].Reset ();
				m_services [eServiceCall.GROUP_JOIN].DoCall ();
		}

		/// <summary>
		/// Admin side of a join request: accepts or rejects the user-group entry identified by
		/// userGroupID.
		/// </summary>
		public void GroupsResponseForJoinRequestFromUser (int userGroupID, bool accept,Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_RESPONSE_FOR_JOIN_REQUEST_FROM_USER)) {
						m_services [eServiceCall.GROUP_RESPONSE_FOR_JOIN_REQUEST_FROM_USER] = new GroupJoinAdminResponseService (this);
				}
				(m_services [eServiceCall.GROUP_RESPONSE_FOR_JOIN_REQUEST_FROM_USER] as GroupJoinAdminResponseService).Init (m_loginDetails.user_id,m_loginDetails.access_token, userGroupID, accept, callback);
				m_services [eServiceCall.GROUP_RESPONSE_FOR_JOIN_REQUEST_FROM_USER].Reset ();
				m_services [eServiceCall.GROUP_RESPONSE_FOR_JOIN_REQUEST_FROM_USER].DoCall ();
		}

		/// <summary>
		/// Invites the user inviteUserID to the group groupID.
		/// </summary>
		public void GroupsInvite (int groupID, int inviteUserID, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_INVITE_USER)) {
						m_services [eServiceCall.GROUP_INVITE_USER] = new GroupInviteService (this);
				}
				(m_services [eServiceCall.GROUP_INVITE_USER] as GroupInviteService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupID, inviteUserID, callback);
				m_services [eServiceCall.GROUP_INVITE_USER].Reset ();
				m_services [eServiceCall.GROUP_INVITE_USER].DoCall ();
		}

		/// <summary>
		/// Step: User gets the request and accepts/reject a clan invitation from a clan admin
		/// Call: Client to Server
		/// </summary>
		/// <param name="userGroupID">"userGroupID"</param>
		/// <param name="accept">"1 Accept or 0 Reject"</param>
		/// <param name="callback">Callback.</param>
		public void GroupsUserResponseForJoinRequestFromClan (int userGroupID, bool accept, Action<object> callback)
		{
				// Uses GroupInviteRespondService, which is a different type and cache key from the
				// admin-side response above.
				if (!m_services.ContainsKey (eServiceCall.GROUP_USER_RESPONSE_FOR_JOIN_REQUEST_FROM_CLAN)) {
						m_services [eServiceCall.GROUP_USER_RESPONSE_FOR_JOIN_REQUEST_FROM_CLAN] = new GroupInviteRespondService (this);
				}
				(m_services [eServiceCall.GROUP_USER_RESPONSE_FOR_JOIN_REQUEST_FROM_CLAN] as GroupInviteRespondService).Init (m_loginDetails.user_id,m_loginDetails.access_token, userGroupID, accept, callback);
				m_services [eServiceCall.GROUP_USER_RESPONSE_FOR_JOIN_REQUEST_FROM_CLAN].Reset ();
				m_services [eServiceCall.GROUP_USER_RESPONSE_FOR_JOIN_REQUEST_FROM_CLAN].DoCall ();
		}



		/// <summary>
		/// Searches groups by title text; an empty string is passed through unchanged.
		/// </summary>
		public void GroupsSearchGroup (string groupTitle, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_SEARCH)) {
						m_services [eServiceCall.GROUP_SEARCH] = new GroupSearchService (this);
				}
				(m_services [eServiceCall.GROUP_SEARCH] as GroupSearchService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupTitle, callback);
				m_services [eServiceCall.GROUP_SEARCH].Reset ();
				m_services [eServiceCall.GROUP_SEARCH].DoCall ();
		}

		/// <summary>
		/// Searches users by free text for group invitations, under the GROUP_USER_SEARCH key.
		/// </summary>
		public void GroupsUserSearch (string searchText, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_USER_SEARCH)) {
						m_services [eServiceCall.GROUP_USER_SEARCH] = new FriendSearchService (this);
				}
				(m_services [eServiceCall.GROUP_USER_SEARCH] as FriendSearchService).Init (m_loginDetails.user_id,m_loginDetails.access_token, searchText, callback);
				m_services [eServiceCall.GROUP_USER_SEARCH].Reset ();
				m_services [eServiceCall.GROUP_USER_SEARCH].DoCall ();
		}

		/// <summary>
		/// This function Receives 2 timers: 
		/// (1) timeStamp at which the user can leave the current group without penalty of losing points. 
		/// (2) timeStamp at which the user can join different group without being prohibited.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void GroupsGiveCoolDownTimers (Action<object> callback)
		{
				// The key is spelled GROUOP_GET_COOLDOWN_TIMERS in the enum and must match it
				// exactly.
				if (!m_services.ContainsKey (eServiceCall.GROUOP_GET_COOLDOWN_TIMERS)) {
						m_services [eServiceCall.GROUOP_GET_COOLDOWN_TIMERS] = new GetCoolDownTimeService (this);
				}
				(m_services [eServiceCall.GROUOP_GET_COOLDOWN_TIMERS] as GetCoolDownTimeService).Init (m_loginDetails.user_id,m_loginDetails.access_token, callback);
				m_services [eServiceCall.GROUOP_GET_COOLDOWN_TIMERS].Reset ();
				m_services [eServiceCall.GROUOP_GET_COOLDOWN_TIMERS].DoCall ();
		}

		/// <summary>
		/// Leaves the group with this id.
		/// </summary>
		public void GroupsLeaveGroup (int groupId, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_LEAVE)) {
						m_services [eServiceCall.GROUP_LEAVE] = new GroupLeaveService (this);
				}
				(m_services [eServiceCall.GROUP_LEAVE] as GroupLeaveService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupId, callback);
				m_services [eServiceCall.GROUP_LEAVE].Reset ();
				m_services [eServiceCall.GROUP_LEAVE].DoCall ();
		}

		/// <summary>
		/// Fetches details for one group.
		/// </summary>
		public void GroupsGetGroupDetails (int groupId, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_DETAILS)) {
						m_services [eServiceCall.GROUP_DETAILS] = new GroupDetailService (this);
				}
				(m_services [eServiceCall.GROUP_DETAILS] as GroupDetailService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupId, callback);
				m_services [eServiceCall.GROUP_DETAILS].Reset ();
				m_services [eServiceCall.GROUP_DETAILS].DoCall ();		
		}

		/// <summary>
		/// Changes a group's name. Init takes groupName before groupId, the reverse of this
		/// method's parameter order, and the request runs under the GROUP_CHANGE_MIN key.
		/// </summary>
		public void GroupsChangeGroupDetails (int groupId, string groupName, Action<object> callback)
		{		
				if (!m_services.ContainsKey (eServiceCall.GROUP_CHANGE_MIN)) {
						m_services [eServiceCall.GROUP_CHANGE_MIN] = new GroupChangeMinService (this);
				}
				(m_services [eServiceCall.GROUP_CHANGE_MIN] as GroupChangeMinService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupName, groupId, callback);
				m_services [eServiceCall.GROUP_CHANGE_MIN].Reset ();
				m_services [eServiceCall.GROUP_CHANGE_MIN].DoCall ();
		}

		/// <summary>
		/// Removes a member from the group. The member is identified by a string user id, while the
		/// group uses an int.
		/// </summary>
		public void GroupsRemoveUserFromGroup (int groupId, string friend_user_id, Action<object> callback)
		{
				if (!m_services.ContainsKey (eServiceCall.GROUP_REMOVE_USER)) {
						m_services [eServiceCall.GROUP_REMOVE_USER] = new GroupRemoveUserService (this);
				}
				(m_services [eServiceCall.GROUP_REMOVE_USER] as GroupRemoveUserService).Init (m_loginDetails.user_id,m_loginDetails.access_token, groupId, friend_user_id, callback);
				m_services [eServiceCall.GROUP_REMOVE_USER].Reset ();
				m_services [eServiceCall.GROUP_REMOVE_USER].DoCall ();
		}

		#endregion
		#region Notification
		/// <summary>
		/// Pages through notifications, starting after lastNotificationID and taking up to
		/// numberOfMessagesToFetch. Failure goes to a separate parameterless callback.
		/// </summary>
		public void GetNotifications(int lastNotificationID, int numberOfMessagesToFetch, Action<object> callbackOnSucess, Action callbackOnFailure)
		{
				if (!m_services.ContainsKey (eServiceCall.NOTIFICATION_GET)) {
						m_services [eServiceCall.NOTIFICATION_GET] = new NotificationGetService (this);
				}
				(m_services [eServiceCall.NOTIFICATION_GET] as NotificationGetService).Init (m_loginDetails.user_id,m_loginDetails.access_token, lastNotificationID, numberOfMessagesToFetch , callbackOnSucess, callbackOnFailure);
				m_services [eServiceCall.NOTIFICATION_GET].Reset ();
				m_services [eServiceCall.NOTIFICATION_GET].DoCall ();			
		}

		/// <summary>
		/// Deletes one notification. No callback is accepted, so the caller never learns whether it
		/// succeeded.
		/// </summary>
		public void DeleteNotifications(int notificationID)
		{
				if (!m_services.ContainsKey (eServiceCall.NOTIFICATION_DELETE)) {
						m_services [eServiceCall.NOTIFICATION_DELETE] = new NotificationDeleteService (this);
				}
				(m_services [eServiceCall.NOTIFICATION_DELETE] as NotificationDeleteService).Init (m_loginDetails.user_id,m_loginDetails.access_token, notificationID);
				m_services [eServiceCall.NOTIFICATION_DELETE].Reset ();
				m_services [eServiceCall.NOTIFICATION_DELETE].DoCall ();	
		}
		#endregion

		#region RealFarming Code
                
		/// <summary>
		/// Requests a link for the logged-in user and returns the response through callback.
		/// </summary>
		public void GetRealFarmingLink(Action<object> callback)
		{
				if (!m_services.ContainsKey(eServiceCall.GET_REALFARMING_LINK))
				{ 
						m_services[eServiceCall.GET_REALFARMING_LINK] = new RealFarmingServiceCall (this);
				}
				(m_services[eServiceCall.GET_REALFARMING_LINK] as RealFarmingServiceCall).Init(m_loginDetails.user_id, m_loginDetails.access_token, callback); 
				m_services[eServiceCall.GET_REALFARMING_LINK].Reset();
				m_services[eServiceCall.GET_REALFARMING_LINK].DoCall();
		}
		#endregion

		#region Time
		/// <summary>
		/// Stores the caller's QServerTime before issuing the request, so Update and
		/// OnApplicationPause start forwarding to it at once. Init takes only the callback, so this
		/// works without login.
		/// </summary>
		public void GetServerTime(QServerTime time, Action<object> callback)
		{
				serverTime = time;
				if (!m_services.ContainsKey(eServiceCall.GET_SERVER_TIME))
				{
						m_services[eServiceCall.GET_SERVER_TIME] = new DateTimeServiceCall(this);
				}
				(m_services[eServiceCall.GET_SERVER_TIME] as DateTimeServiceCall).Init(callback);
				m_services[eServiceCall.GET_SERVER_TIME].Reset();
				m_services[eServiceCall.GET_SERVER_TIME].DoCall();
		}
		#endregion
	    #region Common Functionality

	    /// <summary>
	    /// Linear scan for the first idle request object in a pool. A null list yields null, just
	    /// like a list whose members are all busy.
	    /// </summary>
	    private ServiceCallBase GetFreeService(List<ServiceCallBase> services)
	    {
	        if (services == null)
	        {
	            return null;
	        }
	        foreach (ServiceCallBase service in services)
	        {
	            // Null entries are skipped, so a null slot in the list is never handed out.
	            if (service != null && !service.IsBusy())
	            {
	                return service;
	            }
	        }
	        return null;
	    }

	    #endregion
}
