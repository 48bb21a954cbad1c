/*
 * Shows another player's name, level and avatar in a guest HUD panel, and passes back and market
 * button presses to callbacks supplied by the caller. Init or ReInit fill the labels and decide
 * whether the invite button appears. It is shown only when the current weekend group's owner id
 * matches the logged-in user's id. Pressing invite sends a group invitation for the shown user and
 * reports the result as heads-up text. A flag set by the back button lasts until LateUpdate clears
 * it, and while it is set the touch callbacks mark touches as used.
 */
using System;
using Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements ITouchReciever so Start can register it with the application's touch sender at high
/// priority.
/// </summary>
public class UiGuestHUDOptions : MonoBehaviour, ITouchReciever
{
	private bool m_isInited;
	[SerializeField]
    private GameObject inviteUserButton;
	[SerializeField]
    private Text userName;
	[SerializeField]
	private Text userLevel;
	[SerializeField]
	private Image userImage;

	private Action m_onBackBtnClicked;
	private Action m_OnMyMarketButtonClickedCallback;

	public bool IsInited
	{
		get
		{
			return this.m_isInited;
		}
	}
    Model.FVUserData userData ;

	private void Start()
	{
		FVApplication.instance.touchEventSender.Register(this, TouchPriority.HIGH);
	}
     
    public void Init(FVUserData userdata, Action onBackButtonClicked, Action OnMyMarketButtonClicked)
	{
		// Init asserts it has not run before; ReInit skips this check and is the path for
		// refreshing a panel that is already initialised.
		QDebug.Assert(!this.m_isInited, string.Empty);
		this.m_onBackBtnClicked = onBackButtonClicked;
		this.m_OnMyMarketButtonClickedCallback = OnMyMarketButtonClicked;
		m_isInited = true;
        userData = userdata;
		userName.text = userdata.Name;
		userLevel.text = userdata.Level.ToString();
        if (userdata.Avatar != null)
            userImage.sprite = Sprite.Create(userdata.Avatar, new Rect(0, 0, userdata.Avatar.width, userdata.Avatar.height), new Vector2(0.5f, 0.5f));
        // If the weekend manager, its current group or that group's details are null, the button
        // is hidden.
        if (FVApplication.instance.m_session.GameWeekendManager != null && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup != null && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.GroupDetails != null
        && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.GroupDetails.GroupDetail.OwnerId == FVApplication.instance.m_serviceCallManager.m_loginDetails.userIDCastedToInt)
        {
            inviteUserButton.SetActive(true);
        }else{
            inviteUserButton.SetActive(false);
        }
	}



    public void ReInit(FVUserData userdata, Action onBackButtonClicked, Action OnMyMarketButtonClicked)
	{
		this.m_onBackBtnClicked = onBackButtonClicked;
		this.m_OnMyMarketButtonClickedCallback = OnMyMarketButtonClicked;
		m_isInited = true;
        userData = userdata;
		userName.text = userdata.Name;
		userLevel.text = userdata.Level.ToString();
        if (userdata.Avatar != null)
            userImage.sprite = Sprite.Create(userdata.Avatar, new Rect(0, 0, userdata.Avatar.width, userdata.Avatar.height), new Vector2(0.5f, 0.5f));
        if (FVApplication.instance.m_session.GameWeekendManager != null && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup != null && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.GroupDetails != null
        && FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.GroupDetails.GroupDetail.OwnerId == FVApplication.instance.m_serviceCallManager.m_loginDetails.userIDCastedToInt)
        {
            inviteUserButton.SetActive(true);
        }else{
            inviteUserButton.SetActive(false);
        }
	}
	


	public void Update()
	{
	}

	public void LateUpdate()
	{
		// The flag set by OnBackBtnClicked stays true only until this point in the same frame, so
		// only touch callbacks that run earlier in that frame see it.
		m_anybuttonClicked = false;
	}

	public void OnBackBtnClicked()
	{
		Action onBackBtnClicked = this.m_onBackBtnClicked;
		if (onBackBtnClicked != null)
		{
			onBackBtnClicked();
		}
		// Only the back button sets this flag; the market button does not.
		m_anybuttonClicked = true;
	}

	public void OnMyMarketButtonClicked()
	{
		Action onBackBtnClicked = this.m_OnMyMarketButtonClickedCallback;
		if (onBackBtnClicked != null)
		{
			onBackBtnClicked();
		}
	}

    bool m_anybuttonClicked=false;

	public void OnInviteButtonPressed()
	{
		FVApplication.instance.EnableMiniLoadingScreen(true);
        // The loading screen stays up until the service callback below runs.
        FVApplication.instance.m_serviceCallManager.GroupsInvite(FVApplication.instance.m_session.GameWeekendManager.CurrentGroup.GroupId,userData.userIDCastedToInt,
        (object obj) =>
        {
            FVApplication.instance.EnableMiniLoadingScreen(false);
            // Only a boxed true counts as success; any other result, null included, shows the
            // already-sent message.
            if (obj != null && obj is bool && (bool)obj == true)
            {
                FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Invition sent", 3.0f, false);
            }else{
                FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Invitation was already sent before", 3.0f, false);

            }
        });

        // Hidden at once, before the service replies, and it stays hidden until Init or ReInit
        // shows it again.
        inviteUserButton.SetActive(false);
	}



	#region TouchReciever


	public void OnMousePressed(UnityEngine.Vector3 touchPosition, TouchProps touchData)
	{
		// While the back-button flag is set the touch is marked used; otherwise it is left alone.
		if (m_anybuttonClicked)
		{
			touchData.SetAsUsed();
		}
	}

	public void OnMouseMoved(UnityEngine.Vector3 touchPosition, TouchProps touchData)
	{
		if (m_anybuttonClicked)
		{
			touchData.SetAsUsed();
		}
	}

	public void OnMouseReleased(UnityEngine.Vector3 touchPosition, TouchProps touchData)
	{
		if (m_anybuttonClicked)
		{
			touchData.SetAsUsed();
		}
	}


	#endregion
}
