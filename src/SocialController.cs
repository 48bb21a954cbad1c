/*
 * Wraps Google sign-in and the Facebook SDK behind one controller that keeps login flags,
 * signed-in IDs, the cached friends list and pending callbacks. Google login is asynchronous:
 * LoginIntoGoogle or ReLoginIntoGoogleSilently stores the caller's callback and starts a 30-second
 * timer, and OnGoogleLoginCompleted answers it. Update must be called each frame so UpdateGoogle
 * can fail the request when the timer runs out. Facebook calls follow the same store-callback
 * pattern with SDK callbacks. InitializeWithGoogle has to run before either Google login method,
 * because both refuse to start without the listener it finds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Delegates;

public class SocialController
{
	// google stuff
	bool isLoggedIntoInGoogle = false;

    GoogleEventListener googleEventListener;
	
	/// <summary>
	/// Seconds left before an interactive Google login is given up; reset to 30 by each login start
	/// and counted down only by UpdateGoogle.
	/// </summary>
	float loginWaitTimer = 0.0f;

    string m_facebookUserID;

    string m_facebookUserName;

    string m_facebookToken;

    Texture2D userDPFromFB;

    /// <summary>
    /// One slot shared by the Google and Facebook login paths, so a new login request of either
    /// kind replaces any callback still waiting.
    /// </summary>
    System.Action<bool> m_onLoginCompletedCallback = null;

    System.Action m_onFBInitializeCallback = null;

    System.Action m_onFBGetFriendsCallback = null;

    // list of friends from FB
    List<FBFriend> m_friendsList = new List<FBFriend>();

    // facebook IN APP PURCHASE DETAILS

    public List<FBInAppDetails> FbInappIds = new List<FBInAppDetails>();

    bool m_isLoggingInFB = false;
    bool m_isLoggingInGoogle = false;

	bool m_isReLoggingInGoogle = false;

	/// <summary>
	/// Signs out of Facebook only if the SDK was initialized, and out of Google only if this
	/// controller considers itself signed in, clearing that flag first.
	/// </summary>
	public void Disconnect()
	{
		if(Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.LogOut();
		}
		
		if(isLoggedIntoInGoogle)
		{
			Debug.Log("Signing out from Google");

			isLoggedIntoInGoogle = false;

			Google.GoogleSignIn.DefaultInstance.SignOut();
		}
	}

    public void Update()
    {
        UpdateGoogle();
    }

    #region google

    public void InitializeWithGoogle (System.Action onCompleteCallback, bool isAlreadyLoggedInGoogle)
    {
		isLoggedIntoInGoogle = isAlreadyLoggedInGoogle;
		
		// We just need to register our callback function through GoogleEventListener

		googleEventListener = GameObject.Find("GoogleEventListener").GetComponent<GoogleEventListener>();

		googleEventListener.RegisterForCallback(OnGoogleLoginCompleted);

        // The completion callback runs synchronously here; nothing in this method waits for
        // Google.
        if(onCompleteCallback != null)
        {
            onCompleteCallback();
        }
    }

    public void LoginIntoGoogle(System.Action<bool> onCompleteCallback)
    {
        QDebug.Assert(googleEventListener != null, "Error. Google event listener is null. check if this is initialized");
        // A missing listener or a login already in progress makes the request fail straight away
        // with false, and the callback stored by the earlier request is kept.
        if (googleEventListener == null)
        {
            if (onCompleteCallback != null)
            {
                onCompleteCallback(false);
            }

            return;
        }
        else if (IsLoggingIn)
        {
            QDebug.Assert(false, "Error. Previous login request is already in progress");
            if (onCompleteCallback != null)
            {
                onCompleteCallback(false);
            }

            return;
        }

        m_onLoginCompletedCallback = onCompleteCallback;

        m_isLoggingInGoogle = true;

        // wait for 30 secs before cancelling. leave some room for server error. 
        loginWaitTimer = 30.0f;

        // initiates login
        googleEventListener.SignIn();
    }

    /// <summary>
    /// Unlike LoginIntoGoogle, this path does not check IsLoggingIn. It sets m_isReLoggingInGoogle
    /// rather than m_isLoggingInGoogle, which UpdateGoogle does not count down.
    /// </summary>
    public void ReLoginIntoGoogleSilently(System.Action<bool> onCompleteCallback)
    {
        QDebug.Assert(googleEventListener != null, "Error. Google event listener is null. check if this is initialized");
        if (googleEventListener == null)
        {
            if (onCompleteCallback != null)
            {
                onCompleteCallback(false);
            }

            return;
        }

        m_onLoginCompletedCallback = onCompleteCallback;

        m_isReLoggingInGoogle = true;

        // wait for 30 secs before cancelling. leave some room for server error. 
        loginWaitTimer = 30.0f;

        // initiates login
        googleEventListener.SilentLogin(true);
    }

    /// <summary>
    /// Only answers when a Google login or silent re-login is pending, so listener callbacks at
    /// other times are ignored; the stored callback receives true only for a non-empty userID.
    /// </summary>
    void OnGoogleLoginCompleted (string userID, string email)
	{
		if(m_isLoggingInGoogle || m_isReLoggingInGoogle)
		{
			m_isLoggingInGoogle = false;

            GoogleID = userID;
            GoogleEmailID = email;

			isLoggedIntoInGoogle = true;

            UiLoadingScreen.insta.gStat.text = " id " + GoogleID + "\n email " + email;

            if (m_onLoginCompletedCallback != null)
            {
                m_onLoginCompletedCallback(string.IsNullOrEmpty(userID) == false);
            }
        }
    }

    /// <summary>
    /// Example: with loginWaitTimer at 30 and frames of 0.02 s, the request fails after about 1500
    /// frames, clearing the Google IDs and reporting false.
    /// </summary>
    void UpdateGoogle()
    {
        if (m_isLoggingInGoogle)
        {
            loginWaitTimer -= Time.deltaTime;

            if (loginWaitTimer < 0.0f)
            {
                m_isLoggingInGoogle = false;

                GoogleID = null;
                GoogleEmailID = null;

                if (m_onLoginCompletedCallback != null)
                {
                    Debug.Log("Calling Login Completed from UpdateGoogle");
                    m_onLoginCompletedCallback(false);
                }
            }
        }
    }

    public string GoogleID { get; private set; }

    public string GoogleEmailID { get; private set; }

    #endregion

    #region FACEBOOK

    // INITIALIZE WITH FB

    public void InitializeWithFB (System.Action oncompleteCallback = null)
    {
        Debug.Log("Initialize with FB");

        // cache callback

        m_onFBInitializeCallback = oncompleteCallback;

        Debug.Log(" is FB Initialized : " + Facebook.Unity.FB.IsInitialized);

        // check if FB is initialized

        // initialize if not

        // set init complete callback

        if (Facebook.Unity.FB.IsInitialized == false)
        {
            // When the SDK still needs initializing, the callback is deferred to
            // OnFBInitializeComplete; otherwise it runs at once.
            Facebook.Unity.FB.Init(OnFBInitializeComplete);
        }
        else
        {
            // call complete callback

            if (oncompleteCallback != null)
            {
                oncompleteCallback();
            }
        }
    }

    private void OnFBInitializeComplete ()
    {
        Debug.Log("OnFbInitialize Complete");

        if (m_onFBInitializeCallback != null)
        {
            m_onFBInitializeCallback();
        }

        QDebug.Log("FB has been initialized.", 9);
    }

    // LOGIN INTO FB

    public void LoginIntoFB (System.Action<bool> onLoginCompleted)
    {
        Debug.Log("Logging in Fb");

        // cache callback

        m_onLoginCompletedCallback = onLoginCompleted;

        m_isLoggingInFB = true;

        // Only the user_friends read permission is requested, which the friends field read by
        // CacheFBFriendsList relies on.
        var perms = new List<string>() { "user_friends" };

        // m_facebookToken starts empty, so the first call on a new controller always goes through
        // the SDK login even if FB.IsLoggedIn is already true.
        if (Facebook.Unity.FB.IsLoggedIn == false || string.IsNullOrEmpty(m_facebookToken))
        {
            Debug.Log("Logging into FACEBOOK >>>>>>>>>");

            Facebook.Unity.FB.LogInWithReadPermissions(perms, OnLoginIntoFBCompleted);
        }
        else
        {
            Debug.Log("Not logging into FACEBOOK >>>>>>>>>");
            

            // else call login complete

            m_isLoggingInFB = false;

            if (m_onLoginCompletedCallback != null)
            {
                // The callback is nulled after use so it fires once per request.
                m_onLoginCompletedCallback(true);

                m_onLoginCompletedCallback = null;
            }
        }
    }

    // this is called when user processes permissions
    void OnLoginIntoFBCompleted(Facebook.Unity.ILoginResult result)
    {
        Debug.Log(" LoginIntoFB completed");

        // Success needs a result with no error and an access token; the token string and user ID
        // are then cached for later calls.
        if (result != null && result.Error == null && result.AccessToken != null)
        {
            QDebug.Log("FB has logged in.", 9);

            m_facebookToken = result.AccessToken.TokenString;
            m_facebookUserID = result.AccessToken.UserId;

            QDebug.Log("ID -- " + m_facebookUserID, 1);

            m_isLoggingInFB = false;

            // call complete callback

            if (m_onLoginCompletedCallback != null)
            {
                m_onLoginCompletedCallback(Facebook.Unity.FB.IsLoggedIn);
                m_onLoginCompletedCallback = null;
            }
        }
        else
        {
            // On failure the loading screen is hidden and the in-progress flag cleared, while the
            // stored callback is not called.
            QDebug.LogWarning("Error during login: " + result.Error);

			FVApplication.instance.EnableLoadingScreen(false);
			
			m_isLoggingInFB = false;
        }
    }

    /// <summary>
    /// Requests a 100 by 100 profile picture. On success the texture is kept and its PNG bytes are
    /// sent to the service call manager, so m_serviceCallManager must be set when the response
    /// arrives.
    /// </summary>
    public void SaveFBDP()
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.FB.API("me/picture?width=100&height=100", Facebook.Unity.HttpMethod.GET, (dpresult) =>
            {
                if (dpresult != null && dpresult.Texture != null)
                {
                    userDPFromFB = dpresult.Texture;

                    // attach to network

					FVApplication.instance.m_serviceCallManager.AttachUserAvatarToProfile(dpresult.Texture.EncodeToPNG(), null);
                }
            });
        }
        else
        {
            // Without a Facebook login no picture is fetched; any pending login callback gets
            // false and is then cleared.
            QDebug.Assert(false, string.Empty);

            m_isLoggingInFB       = false;
            if (m_onLoginCompletedCallback != null)
            {
                m_onLoginCompletedCallback(Facebook.Unity.FB.IsLoggedIn);
                m_onLoginCompletedCallback = null;
            }
        }
    }

    public void LogOut()
    {
        Facebook.Unity.FB.LogOut();

        QDebug.Log("FB logged out", 10);
    }


    // INVITE

    public void Invite ()
    {
        string inviteMessage = "Try this game.";

        Facebook.Unity.FB.AppRequest(inviteMessage, null, null, null, null, string.Empty, "Check this farming game!", null);
    }

    public void CacheFBFriendsList (System.Action callbackOnComplete)
    {
        m_onFBGetFriendsCallback = callbackOnComplete;

        Facebook.Unity.FB.API("me?fields=friends", Facebook.Unity.HttpMethod.GET, OnGetFBFriendsListCompletedCallback);
    }


    // this callback is called when friends list is fetched
    void OnGetFBFriendsListCompletedCallback(Facebook.Unity.IGraphResult result)
    {
        // Expects the Graph response shape friends.data as a list of dictionaries with name and
        // id; any other shape makes a cast or key lookup throw.
        var dictionary = result.ResultDictionary;

        var friendsListDictionary = (IDictionary<string, object>)dictionary["friends"];

        // The list is rebuilt from scratch on every fetch, so friends from an earlier fetch do not
        // remain.
        m_friendsList.Clear();

        var friendsMasterList = (List<object>)friendsListDictionary["data"];

        foreach (object friendDictionaryItem in friendsMasterList)
        {
            FBFriend newFriend = new FBFriend();

            var innerDict = (Dictionary<string, object>)friendDictionaryItem;

            newFriend.Name = innerDict["name"].ToString();
            newFriend.ID = innerDict["id"].ToString();

            // Each friend's picture is fetched asynchronously, so the completion callback below
            // may run before the DP textures are filled in.
            Facebook.Unity.FB.API(newFriend.ID + "/picture?width=200&height=200", Facebook.Unity.HttpMethod.GET, (dpresult) =>
            {
                newFriend.DP = dpresult.Texture;
            });

            m_friendsList.Add(newFriend);
        }

        if (m_onFBGetFriendsCallback != null)
        {
            m_onFBGetFriendsCallback();
        }
    }
    #endregion



    #region GETTERS
    public string FacebookUserID
    {
        get
        {
            return m_facebookUserID;
        }
    }

    public string FacebookUserName
    {
        get
        {
            return m_facebookUserName;
        }
    }

    public string FacebookUserToken
    {
        get
        {
            return m_facebookToken;
        }
    }

    public List<FBFriend> CachedFriendsList
    {
        get
        {
            return m_friendsList;
        }
    }
    
    /// <summary>
    /// True while a Facebook or interactive Google login waits for its result; a silent Google
    /// re-login does not count.
    /// </summary>
    public bool IsLoggingIn
    {
        get
        {
            return m_isLoggingInFB || m_isLoggingInGoogle;
        }
    }

	/// <summary>
	/// Logged in if either the Facebook SDK or this controller's Google flag says so.
	/// </summary>
	public bool IsLoggedIn{
		get{
            return (Facebook.Unity.FB.IsLoggedIn == true || isLoggedIntoInGoogle == true);
		}
	}

    #endregion

    #region DATA_CLASSES

    /// <summary>
    /// Name and ID start empty rather than null; DP stays null until the picture request for that
    /// friend returns.
    /// </summary>
    public class FBFriend
    {
        public FBFriend()
        {
            
        }

        Texture2D m_dp = null;
        public Texture2D DP { get { return m_dp; } set { m_dp = value; } }

        string m_name = string.Empty;
        public string Name { get { return m_name; } set { m_name = value; } }

        string m_id = string.Empty;
        public string ID { get { return m_id; } set { m_id = value; } }
    }

    /// <summary>
    /// Property names match the fields of the app products Graph response, so productCallback can
    /// deserialize it with Json.NET.
    /// </summary>
    [System.Serializable]
    public class FBInAppDetails
    {
        public FBInAppDetails()
        {
            
        }

        public string title { get; set; }
        public string product_id { get; set; }
        public string product_type { get; set; }
        public string description { get; set; }
        public string price { get; set; }
        public int price_amount_cents { get; set; }
        public string price_currency_code { get; set; }
    }

    #endregion
    
    #region IN_APP_PURCHASE
    public void PurchaseProduct(string productID, System.Action<string> onSuccess, System.Action<string> onFailure)
    {
    }
	
	#endregion

    private void GetFBInAppIDs ()
    {
        Facebook.Unity.FB.API("app/products", Facebook.Unity.HttpMethod.GET, productCallback);
    }

    /// <summary>
    /// Converts the response's data entry back to JSON and deserializes it into FBInAppDetails,
    /// replacing the previous list.
    /// </summary>
    private void productCallback(Facebook.Unity.IGraphResult allIDs)
    {
        var dictionaryItem = allIDs.ResultDictionary;

        var serializedString = Newtonsoft.Json.JsonConvert.SerializeObject (dictionaryItem ["data"]);

        FbInappIds = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FBInAppDetails>> (serializedString);

        Debug.Log("ID LIST " + FbInappIds.Count);
    }
}
