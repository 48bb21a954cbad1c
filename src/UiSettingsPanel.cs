/*
 * Drives the settings screen. Init restores the audio toggle knobs from PlayerPrefs, shows a float
 * unit, and lays out the Facebook and Google account buttons from the player's registration state.
 * Each account button reads its own label text to choose between raising a synchronous
 * FB_AND_GOOGLE login event and offering sign-out, so Init must run before either is clicked.
 * Sign-out wipes PlayerPrefs, disconnects the social controller if there is one and asks for a
 * restart. Music and sound clicks flip the audio flags through FVApplication and slide the
 * matching knob with LeanTween.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Q;
using Q.Game;

public class UiSettingsPanel : MonoBehaviour, ITouchReciever
{
    public GameObject facebookConnectGrp;
    public Text facebookTxt;
    public GameObject googleConnectGrp;
    public Text googleTxt;

    public GameObject centerRefGO;

    public ToggleButtons musicBtn;
    public ToggleButtons sfxBtn;

    public GameObject RatePopupBtn;

    private bool m_isInited;
    private Action m_onbackButtonClicked;

    /// <summary>
    /// Identifier passed to Uimanager.ShowFloatUnit each time Init runs; it can be changed in the
    /// inspector.
    /// </summary>
    public string FloatUnit = "float-2467";

    public bool IsInited
    {
        get { return m_isInited; }
    }

    public void Init(Action onBackButtonClicked)
    {
        m_onbackButtonClicked = onBackButtonClicked;
        m_isInited = true;

        //Init Music
        if (PlayerPrefs.GetInt("Is_Music_Off") != 0)
        {
            // A nonzero stored off flag moves the knob to OnPosition at once (zero duration). A
            // zero or missing key, for which GetInt returns 0, leaves the knob where the scene
            // placed it.
            DoButtonTransaction(true, musicBtn, 0);
        }
        if (PlayerPrefs.GetInt("Is_Sound_Off") != 0)
        {
            DoButtonTransaction(true, sfxBtn, 0);
        }

        FVApplication.instance.m_session.Uimanager.ShowFloatUnit(FloatUnit);

        //Init facebook connection buttons
        if (FVApplication.instance.m_session.m_myPlayerDataAdapter.m_userData.IsRegisteredUser())
        {
            // Facebook wins: with both IDs valid, only the Facebook group is shown, centred on
            // centerRefGO. A registered user with neither ID valid keeps the scene's labels and
            // layout.
            if (FVApplication.instance.m_session.m_myPlayerDataAdapter.m_userData.IsFacebookIDValid())
            {
                facebookTxt.text = "Connected";
                googleConnectGrp.SetActive(false);
                facebookConnectGrp.transform.position = centerRefGO.transform.position;                
                return;
            }
            else if (FVApplication.instance.m_session.m_myPlayerDataAdapter.m_userData.IsGoogleIDValid())
            {
                googleTxt.text = "Connected";
                facebookConnectGrp.SetActive(false);
                googleConnectGrp.transform.position = centerRefGO.transform.position;
            }
        }
        else
        {
            // Unregistered players see both groups with the "Connect" label, which the click
            // handlers test for.
            googleConnectGrp.SetActive(true);
            facebookConnectGrp.SetActive(true);

            googleTxt.text = "Connect";
            facebookTxt.text = "Connect";
        }
    }

    public void OnFacebookBtnClick()
    {
        // The label text is the state. "Connected" offers sign-out, "Connect" raises the login
        // event, and any other text, such as a label Init never set, hits the assert.
        if (facebookTxt.text == "Connected")
        {
			// Yes deletes every PlayerPrefs key, including the audio flags Init reads. It then
			// disconnects and shows an OK popup whose callback calls RestartGame. The no callback
			// is null.
			FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Do you really want to sign out from this account?", (obj) =>
			{
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();

				if (FVApplication.instance.m_session.SocialController != null)
				{
					FVApplication.instance.m_session.SocialController.Disconnect();
				}

				FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Disconnected successfully. Need to restart the game.", ((object obj1) =>
				{
					FVApplication.instance.RestartGame();
				}));

            }, null);
			            
        }
        else if (facebookTxt.text == "Connect")
        {
            FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.FB_AND_GOOGLE, FVEventSubTypes.FB_ON_LOGIN_CLICKED, null));
        }
        else
        {
            QDebug.Assert(false, "we should not be here");
        }
    }

    public void OnGoogleButtonClick()
    {
        // Mirrors OnFacebookBtnClick, using the Google label and GOOGLE_ON_LOGIN_CLICKED.
        if (googleTxt.text == "Connected")
        {
            FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Do you really want to sign out from this account?", (obj) =>
            {
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();

                if (FVApplication.instance.m_session.SocialController != null)
                {
                    FVApplication.instance.m_session.SocialController.Disconnect();
                }

                FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Disconnected successfully. Need to restart the game.", ((object obj1) =>
                {
                    FVApplication.instance.RestartGame();
                }));

            }, null);

        }
        else if (googleTxt.text == "Connect")
        {
            FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.FB_AND_GOOGLE, FVEventSubTypes.GOOGLE_ON_LOGIN_CLICKED, null));
        }
        else
        {
            QDebug.Assert(false, "we should not be here");
        }
    }

    public void OnEditNameBtnClick()
    {
        FVApplication.instance.m_session.Uimanager.ShowNamePanel(null);
    }

    public void OnMusicBtnClick()
    {
        // Passes the negation of the current music-off flag along with the unchanged sound flag,
        // then refreshes the audio manager. The knob moves over 0.2 seconds to OnPosition when
        // that negated value is true, the same side Init uses when the stored off flag is set.
        var isMusicEnabled = !FVApplication.instance.m_audioManager.IsMusicOff;
        FVApplication.instance.ToggleAudioSettings(FVApplication.instance.m_audioManager.IsSoundOff, isMusicEnabled);
        FVApplication.instance.RefreshAudioManager();

        DoButtonTransaction(isMusicEnabled, musicBtn, 0.2f);
    }

    public void OnSoundBtnClick()
    {
        // Same as the music toggle with the roles swapped: the negated sound flag goes first and
        // the current music flag second.
        var isSoundEnabled = !FVApplication.instance.m_audioManager.IsSoundOff;
        FVApplication.instance.ToggleAudioSettings(isSoundEnabled, FVApplication.instance.m_audioManager.IsMusicOff);
        FVApplication.instance.RefreshAudioManager();

        DoButtonTransaction(isSoundEnabled, sfxBtn, 0.2f);
    }

    public void OnRateGameBtnClick()
    {
        FVApplication.instance.m_session.Uimanager.LoadRateUsPopup();
    }

    public void OnCloseBtnClick()
    {
        if (m_onbackButtonClicked != null)
        {
            m_onbackButtonClicked();
        }
    }

    /// <summary>
    /// Tweens only the local X of Btn to the chosen anchor's local X. Init passes a withinTime of 0
    /// for an instant jump.
    /// </summary>
    private void DoButtonTransaction(bool isOn, ToggleButtons buttonType, float withinTime)
    {
        if (isOn)
        {
            LeanTween.moveLocalX(buttonType.Btn, buttonType.OnPosition.localPosition.x, withinTime);
           
        }
        else
        {
            LeanTween.moveLocalX(buttonType.Btn, buttonType.OffPosition.localPosition.x, withinTime);
        }
    }

    #region Touch events

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }

        // While the panel object is active, every valid drag is marked used, so receivers that
        // check isUsed, such as the shop controller, skip it. Presses and releases are never
        // marked.
        if ((gameObject.activeSelf))
        {
            touchData.SetAsUsed();
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
        {
            return;
        }
    }

    #endregion

    /// <summary>
    /// Inspector-serialised pair of anchor transforms and the knob object that DoButtonTransaction
    /// moves between them.
    /// </summary>
    [System.Serializable]
    public class ToggleButtons
    {
        public Transform OnPosition;
        public Transform OffPosition;
        public GameObject Btn;
    }
}
