/*
 * Generic dialog with three layouts: a single OK button, yes/no, or show/later. Each Init sets the
 * text, stores the callbacks and optional user data, shows the matching buttons and brings the
 * popup to the front. Clicks are ignored until the popup has been active for more than 0.25
 * seconds. An accepted click first destroys or deactivates the popup and then calls the stored
 * callback with the user data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiNormalPopup : UiPopupBase , ITouchReciever
{
	public Text titleTxt;
	public Text messageTxt;
	public GameObject okBtn;
	public GameObject yesBtn;
	public GameObject noBtn;
    public GameObject showBtn;
    public GameObject laterBtn;

    private Action<object> OnOkClick;
	private Action<object> OnYesClick;
	private Action<object> OnNoClick;

    private object m_userdata;
    /// <summary>
    /// Cleared by MarkAsDontDestroy, after which clicks only deactivate the popup so it can be
    /// shown again.
    /// </summary>
    private bool m_destroySelf = true;
    /// <summary>
    /// Seconds the popup has been active since it was last enabled, not a timestamp.
    /// </summary>
    private float m_startTime ;
    void Awake()
    {
        // Registered in Awake and unregistered only in OnDestroy, so a deactivated popup stays
        // registered.
        FVApplication.instance.touchEventSender.Register(this, TouchEventSender.ePriority.NormalPopUp);
        gameObject.transform.SetAsLastSibling();
    }

    public void MarkAsDontDestroy()
    {
        m_destroySelf = false;
    }

    public void InitNonChoice(string pTitle, string pMessage, Action<object> OnOk , object userdata = null)
	{
		titleTxt.text = pTitle;
		messageTxt.text = pMessage;
		OnOkClick = OnOk;

        m_userdata = userdata;

        okBtn.SetActive (true);
		yesBtn.SetActive (false);
		noBtn.SetActive (false);
        showBtn.SetActive (false);
        laterBtn.SetActive (false);

        gameObject.transform.SetAsLastSibling();
    }

	public void InitChoice(string pTitle,string pMessage, Action<object> OnYes, Action<object> OnNo , object userdata = null)
	{
		titleTxt.text = pTitle;
		messageTxt.text = pMessage;
		OnYesClick = OnYes;
		OnNoClick = OnNo;

		m_userdata = userdata;

        okBtn.SetActive (false);
		yesBtn.SetActive (true);
		noBtn.SetActive (true);
        showBtn.SetActive (false);
        laterBtn.SetActive (false);

        gameObject.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Stores into the same yes and no callbacks as InitChoice, but shows the show and later
    /// buttons instead.
    /// </summary>
    public void InitOkCancelPopUp(string pTitle, string pMessage, Action<object> OnYes, Action<object> OnNo, object userdata=null)
    {
        titleTxt.text = pTitle;
        messageTxt.text = pMessage;
        OnYesClick = OnYes;
        OnNoClick = OnNo;

        m_userdata = userdata;

        okBtn.SetActive(false);
        yesBtn.SetActive(false);
        noBtn.SetActive(false);
        showBtn.SetActive(true);
        laterBtn.SetActive(true);

        gameObject.transform.SetAsLastSibling();
    }

    void Update()
    {
        UpdateStartTime();
    }

    public void OnEnable()
    {
        ResetStartTime();
    }

    public void OnOkClicked()
	{
        Debug.Log(" On Ok Clicked ");
         
        if(!IsClickAllowed())
        {
            return;
        }
            // Closing happens before the callback runs, and it happens even when no callback was
            // set.
            if (m_destroySelf)
        {
            DestroyPopup();
        }
        else
        {
            DeActivatePopup();
        }
        if (OnOkClick != null)
        {
            OnOkClick(m_userdata);
        }
	}

	public void OnYesClicked()
	{
        if (!IsClickAllowed())
        {
            return;
        }
        if (m_destroySelf)
        {
            DestroyPopup();
        }
        else
        {
            DeActivatePopup();
        }
        if (OnYesClick != null)
		{
			OnYesClick(m_userdata);
		}
	}

	public void OnNoClicked()
	{
        if (!IsClickAllowed())
        {
            return;
        }
        if (m_destroySelf)
        {
            DestroyPopup();
        }
        else
        {
            DeActivatePopup();
        }

        if (OnNoClick != null)
		{
			OnNoClick (m_userdata);
		}
	}

    void DestroyPopup()
    {
        Debug.Log("Destroy PopUp");
        Destroy(gameObject);
    }


    void DeActivatePopup()
    {
        Debug.Log("Deactivate PopUp");
        gameObject.SetActive(false);
    }

    #region Interface ITouchReciever

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
        // A deactivated popup is still registered, so it claims moves only while active.
        if (gameObject.activeSelf)
        {
            touchData.SetAsUsed();
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    #endregion

    void OnDestroy()
    {
        FVApplication.instance.touchEventSender.UnRegister(this);
    }

    private bool IsClickAllowed()
    {
        // A popup enabled this frame has 0 here and drops the click; after 0.3 seconds active, the
        // click is accepted.
        return m_startTime > 0.25f;
    }

    private void UpdateStartTime()
    {
        if (gameObject.activeSelf)
        {
            m_startTime += Time.deltaTime;
        }
    }

    private void ResetStartTime()
    {
        m_startTime = 0;
    }
}
