/*
 * Presents the login screen and signs the player in through Facebook, Google, a device-based guest
 * ID or a typed login ID, or stores a manually entered user ID and token. Each sign-in route turns
 * on the app's loading screen and sends a Login request through FVApplication's service call
 * manager, with its credential in a route-specific argument. On a non-null response the route
 * stores user_id and access_token under the PlayerPrefs keys USER_ID and TOT. OnTaskCompleted then
 * destroys this UI and invokes the callback given to Init. The SocialController is created on the
 * first social login and is pumped from Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiLoginUI : MonoBehaviour
{
    public InputField loginID;
    public InputField accessTokenTxt;
    public InputField userIDTxt;
    public GameObject Root;

    /// <summary>
    /// Callback from Init. It runs only after a successful login has been saved.
    /// </summary>
    private Action m_onLoggedIn;

    private SocialController m_socialController;
    [SerializeField]
    private GameObject developmentButton;
    public void Init(Action onLoggedIn)
    {
        // Init expects that USER_ID and TOT are not both saved already, meaning no complete stored
        // login exists.
        QDebug.Assert(!PlayerPrefs.HasKey("TOT") || !PlayerPrefs.HasKey("USER_ID"), string.Empty);
        m_onLoggedIn = onLoggedIn;
        // The first sibling is drawn first, so this UI sits behind its sibling UI elements.
        gameObject.transform.SetAsFirstSibling();
        if (developmentButton != null)
        {
            developmentButton.SetActive(false);
        }
    }

    private void Start() 
    {
        // Hides the loading screen so the login buttons can be used. Each login route turns it
        // back on.
        FVApplication.instance.EnableLoadingScreen(false);
    }
    private void Update()
    {
        // The social controller is created with new rather than found on a GameObject, so its
        // Update runs only because it is forwarded here. The controller stays null until a social
        // login button is pressed.
        if (m_socialController != null)
        {
            m_socialController.Update();
        }
    }


    private void OnTaskCompleted()
    {
        // Object.Destroy takes effect at the end of the frame, so the callback below still runs.
        GameObject.Destroy(gameObject);
        if (m_onLoggedIn != null)
        {
            m_onLoggedIn();
        }
    }

    private void OnTaskFailed()
    {
        FVApplication.instance.EnableLoadingScreen(false);
    }

    public void OnLoginUsingFB()
    {
        FVApplication.instance.EnableLoadingScreen(true);
        if (m_socialController == null)
        {
            // The controller is kept after the first press, so repeated attempts reuse the same
            // one.
            m_socialController = new SocialController();
        }
        
        m_socialController.InitializeWithFB(() => 
        {
            m_socialController.LoginIntoFB((success) => 
            {
                Debug.Log("facebook_access_token 2>>>>> " + (string.IsNullOrEmpty(m_socialController.FacebookUserToken) ? "missing" : "received"));

                // The Facebook token goes in the third Login argument, and the other three
                // arguments are empty strings.
                FVApplication.instance.m_serviceCallManager.Login(string.Empty, string.Empty, m_socialController.FacebookUserToken, string.Empty, (response) =>
                {
                    if (response != null)
                    {
                        // A non-null response is treated as a LoginServiceCall.ResponseObject. Its
                        // user_id and access_token are saved under the same keys that Init's
                        // assertion checks.
                        m_socialController.SaveFBDP();
                        LoginServiceCall.ResponseObject res = response as LoginServiceCall.ResponseObject;
                        PlayerPrefs.SetString("USER_ID", res.user_id);
                        PlayerPrefs.SetString("TOT", res.access_token);
                        PlayerPrefs.Save();
                        OnTaskCompleted();
                    }
                    else
                    {
                        // A null server response shows an error text and fails the debug
                        // assertion.
                        OnError();
                    }
                });
            });
        });
    }

    public void OnLoginIntoGoogle()
    {
        FVApplication.instance.EnableLoadingScreen(true);
        if (m_socialController == null)
        {
            m_socialController = new SocialController();
        }
        QDebug.Log("GoogleLogin: OnLoginIntoGoogle", 0);
        m_socialController.InitializeWithGoogle(() =>
        {
            QDebug.Log("GoogleLogin: OnLoginIntoGoogle:Initialized", 0);
            m_socialController.LoginIntoGoogle((success) =>
            {
                QDebug.Log("GoogleLogin: OnLoginIntoGoogle:LoginIntoGoogle:Success:" + success.ToString(), 0);
                if (success)
                {
                    string login_id = m_socialController.GoogleID;
                    string login_email = m_socialController.GoogleEmailID;
                    QDebug.Log("GoogleLogin: OnLoginIntoGoogle:LoginIntoGoogle:GoogleID:" + login_id, 0);

                    // The Google email goes in the first Login argument and the Google ID in the
                    // fourth.
                    FVApplication.instance.m_serviceCallManager.Login(login_email, string.Empty, string.Empty, login_id, (response) =>
                    {
                        QDebug.Log("GoogleLogin: OnLoginIntoGoogle:LoginIntoGoogle:ServerManager.Login:Response:" + (response != null ? "Success" : "failed"), 0);
                        if (response != null)
                        {
                            // The email is attached with no callback, so saving the login below
                            // does not wait for that call.
                            FVApplication.instance.m_serviceCallManager.AttachEmailAddressToProfile(m_socialController.GoogleEmailID, null);
                            LoginServiceCall.ResponseObject res = response as LoginServiceCall.ResponseObject;
                            PlayerPrefs.SetString("USER_ID", res.user_id);
                            PlayerPrefs.SetString("TOT", res.access_token);
                            PlayerPrefs.Save();
                            OnTaskCompleted();
                        }
                        else
                        {
                            // DeleteAll removes every PlayerPrefs key, not only the login keys.
                            // Values such as the saved message index or the ad counters used
                            // elsewhere are reset as well.
                            PlayerPrefs.DeleteAll();
                            PlayerPrefs.Save();
                            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Login Failed", 2, false);
                        }
                        // This runs after both branches, so the loading screen is also hidden
                        // after a successful login.
                        FVApplication.instance.EnableLoadingScreen(false);
                    });

                    // These analytics calls run as soon as the request is sent, before any
                    // response arrives.
                    FVApplication.instance.analyticsController.OnLogin("Guest");
                    FireBaseAnalyticController.GetInstance().OnLogin("Guest");
                }
                else
                {
                    FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Registration Failed due to internal error !", 10, false);
                    FVApplication.instance.EnableLoadingScreen(false);
                }
            });
        }, false);
    }



    public void OnGuestLoginPressed()
    {
        // The guest login ID is the device identifier with "_Guest" appended. It is sent as the
        // second Login argument.
        string login_id = SystemInfo.deviceUniqueIdentifier + "_Guest";
        if (string.IsNullOrEmpty(login_id))
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Registration Failed : consult developer", 10, false);
            return;
        }
        Debug.Log("deviceID:" + login_id);

        FVApplication.instance.m_serviceCallManager.Login(string.Empty, login_id, string.Empty, string.Empty, OnGuestLoginCallback);

        // The loading screen is turned on after the request is sent. The result arrives later in
        // OnGuestLoginCallback.
        FVApplication.instance.EnableLoadingScreen(true);
        FVApplication.instance.analyticsController.OnLogin("Guest");
        FireBaseAnalyticController.GetInstance().OnLogin("Guest");
        
    }

    public void OnSaveTokenPressed()
    {
        if (string.IsNullOrEmpty(accessTokenTxt.text) || string.IsNullOrEmpty(userIDTxt.text))
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Access Token or userID shouldnt be empty", 10, false);
            return;
        }
        // The pair is only stored: there is no server call and no Init callback. The change takes
        // effect when the game next starts, as the message below says.
        PlayerPrefs.SetString("USER_ID", userIDTxt.text);
        PlayerPrefs.SetString("TOT", accessTokenTxt.text);
        PlayerPrefs.Save();

        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Kindly Restart the game for changes to be saved ..", 10, false);
    }
    public void OnLoginPressed()
    {
        if (string.IsNullOrEmpty(loginID.text))
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Login ID shouldnt be empty", 10, false);
            return;
        }

        // The typed ID goes in the first Login argument, and OnManualLoginCallback handles the
        // result.
        FVApplication.instance.m_serviceCallManager.Login(loginID.text, string.Empty, string.Empty, string.Empty, OnManualLoginCallback);
        FVApplication.instance.EnableLoadingScreen(true);
    }

    public void OnRegisterPressed()
    {
        if (string.IsNullOrEmpty(loginID.text))
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Login ID shouldnt be empty", 10, false);
            return;
        }
        // Registration does not log in or show the loading screen. Its callback only reports the
        // outcome.
        FVApplication.instance.m_serviceCallManager.Register(loginID.text, OnRegisterCallback);
    }

    private void OnRegisterCallback(System.Object response)
    {
        if (response != null)
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Registration Success", 1, false);
        }
        else
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Registration Failed", 2, false);
        }
    }

    private void OnManualLoginCallback(System.Object response)
    {
        // Same handling as the guest callback: on success the login is saved and completed. A null
        // response wipes all PlayerPrefs, hides the loading screen and reports the failure.
        if (response != null)
        {
            LoginServiceCall.ResponseObject res = response as LoginServiceCall.ResponseObject;
            PlayerPrefs.SetString("USER_ID", res.user_id);
            PlayerPrefs.SetString("TOT", res.access_token);
            PlayerPrefs.Save();
            OnTaskCompleted();

        }
        else
        {
            // On failure every saved pref is cleared, so no partial login data is left behind.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            FVApplication.instance.EnableLoadingScreen(false);
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Login Failed", 2, false);
        }
    }

    private void OnGuestLoginCallback(System.Object response)
    {
        if (response != null)
        {
            LoginServiceCall.ResponseObject res = response as LoginServiceCall.ResponseObject;
            PlayerPrefs.SetString("USER_ID", res.user_id);
            PlayerPrefs.SetString("TOT", res.access_token);
            PlayerPrefs.Save();
            OnTaskCompleted();

        }
        else
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            FVApplication.instance.EnableLoadingScreen(false);
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Login Failed", 2, false);
        }
    }

    private void OnError()
    {
        // Used only on the Facebook route when the server response is null.
        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("ERROR occurred : consult developer", 10, false);
        QDebug.Assert(false, string.Empty);
    }

    public void ToggleRootVisibility(bool isActive)
    {
        Root.SetActive(isActive);
    }
}
