/*
 * Drives a HUD panel for social login and friends. Init stores the SocialController, sets the
 * greeting and chooses which of the login, connect, friends and logout buttons show. The button
 * handlers do no work themselves: each raises a synchronous event on the application event
 * manager. Opening the friends tab builds one item per cached friend under friendsParent, and
 * closing it deletes those children. Init must run before OnFriendsButtonClicked, because that
 * handler reads the controller reference Init stores.
 */
using Q.Game;
using UnityEngine;
using UnityEngine.UI;

public class UiHUDFriends : UIBase
{
    [SerializeField]
    private UiUserHUDOptions.UIGroup m_group;
    bool m_isInited;
    SocialController m_socialController;

    public Transform LoginBtn, ConnectToFBBtn,
        friendsTab, friendsParent, friendsBtn, LogOutBtn;
    public Text nameTxt;
    public GameObject friendsUiItem;

    public class UIFriend
    {
        public SocialController.FBFriend friend;
        public GameObject gameobject;

    }
    #region PublicMethods

    public bool IsInited { get { return m_isInited; } }

    /// <summary>
    /// A positive userID counts as a logged-in player, and Facebook state then picks the buttons:
    /// userID 5 without a Facebook login shows only the connect button, while 0 shows only the
    /// login button.
    /// </summary>
    public void Init(long userID, SocialController socialController)
    {
        m_socialController = socialController;

        if (m_socialController.IsLoggedIn)
            nameTxt.text = "Hi " + m_socialController.FacebookUserName;
        else
            nameTxt.text = "Hi ";

        if (userID > 0)
        {
            // Passes the negation, so a connection is requested exactly when the controller
            // reports no Facebook login.
            DoActionPlayerLoggedIn(!m_socialController.IsLoggedIn);
        }
        else
        {
            DoActionPlayerDidNotLogin();
        }

        // Whatever branch ran, the friends tab starts hidden until the friends button opens it.
        friendsTab.gameObject.SetActive(false);
	}
    public void DoActionPlayerDidNotLogin()
    {
        LoginBtn.gameObject.SetActive(true);
        friendsBtn.gameObject.SetActive(false);
        ConnectToFBBtn.gameObject.SetActive(false);
        LogOutBtn.gameObject.SetActive(false);
        
    }
    /// <summary>
    /// Login is always hidden here; the flag chooses between showing only the connect button or
    /// showing friends and logout together.
    /// </summary>
    public void DoActionPlayerLoggedIn(bool connectionToFBNeeded)
    {
        LoginBtn.gameObject.SetActive(false);
        if (connectionToFBNeeded)
        {
            ConnectToFBBtn.gameObject.SetActive(true);
            LogOutBtn.gameObject.SetActive(false);
            friendsBtn.gameObject.SetActive(false);
        }          
        else
        {
            friendsBtn.gameObject.SetActive(true);
            LogOutBtn.gameObject.SetActive(true);
            ConnectToFBBtn.gameObject.SetActive(false);
        }       
    }
    public void Fade(bool toDestination)
    {
        if (toDestination)
        {
            // Both directions use the same 0.5 value, so showing and hiding take equal time.
            m_group.GoToDestination(0.5f);
        }
        else
        {
            m_group.GoToSource(0.5f);
        }
    }

    public void OnLoginButtonClicked()
    {
        FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.FB_AND_GOOGLE, FVEventSubTypes.FB_ON_LOGIN_CLICKED, null));
    }

    public void ConnectToFacebook()
    {
        FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.FB_AND_GOOGLE, FVEventSubTypes.FB_CONNECT_CLICKED, null));
    }

    public void OnLogOutButtonClicked()
    {
        FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.FB_AND_GOOGLE, FVEventSubTypes.FB_ON_LOGOUT_CLICKED, null));
    }

    public void OnFriendInviteButtonClicked()
    {        
        FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.FB_AND_GOOGLE, FVEventSubTypes.FB_INVITE_CLICKED, null));
    }

    public void OnFriendsButtonClicked()
    {        
        // Each cached friend gets a new item whose sprite is cut from a fixed 200 by 200 region at
        // the texture's corner, pivoted at its centre.
        for (int i = 0; i < m_socialController.CachedFriendsList.Count; i++)
        {
            GameObject g = GameObject.Instantiate(friendsUiItem);
            g.transform.SetParent(friendsParent, false);

            var btn = g.GetComponent<UiBuddyButton>();
            btn.Init(Sprite.Create(m_socialController.CachedFriendsList[i].DP,
                new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f)), m_socialController.CachedFriendsList[i].Name, null);
        }
        friendsTab.gameObject.SetActive(true);

    }

    public void OnFriendsPageCloseBtnPressed()
    {
        // Removes the items built by OnFriendsButtonClicked before hiding the tab.
        FVUtilities.DeleteAllChildren(friendsParent);
    friendsTab.gameObject.SetActive(false);
    }
    #endregion
}
