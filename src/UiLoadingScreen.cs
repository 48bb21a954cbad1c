/*
 * Drives the loading screen's progress bar, status text and popup, and slides in one of several
 * rotating messages. Start publishes the component through the static insta field so other code
 * can reach it. ShowRtfMessage picks a message, starts the iMoveToPosition coroutine to slide the
 * message panel into place, and saves the next message index in PlayerPrefs. DisableRtfMessages
 * lets ShowRtfMessage run again, and HideRtfMessage hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UiLoadingScreen : MonoBehaviour
{
    // UI POPUP PANEL
    [SerializeField]
    private UiNormalPopup popup;

    /// <summary>
    /// Set by Init, which asserts that it runs only once per instance.
    /// </summary>
    private bool m_isInited;

    public GameObject m_noInternetGO;

    public CustomSlider loadingSlider;

    public float smoothness;

    public Text statusTxt;

    public Text debugStatusTxt;

    public GameObject[] rtfMessages;

    public GameObject rtfMessagesParent;

    public Transform initialPosition;

    public Transform finalPosition;

    private bool rtfMessageShown;

    public Text gStat;

    public static UiLoadingScreen insta;

    public UiNormalPopup Popup { get { return popup; } }

    public bool IsInited { get { return m_isInited; } }


    private bool isShowingRtfMessage = false;


    private void Start()
    {
        // Other code reaches this screen through insta, which stays null until Start has run.
        insta = this;

        gStat.text = "test";
    }

    public void Init(Action onShopButtonClickedCallback, Action<string> onGuestUserLoadButtonClicked)
    {
        QDebug.Assert(!m_isInited, string.Empty);
        m_isInited = true;
    }

    public void SetProgressMessage(string text)
    {
        statusTxt.text = text;
    }

    public void SetProgressAndMessage(string text, float value)
    {
        SetProgressMessage(text);
        SetProgress(value);
    }

    public void SetDebugMessage(string text)
    {
    }



    public void SetProgress(float value)
    {
        // The fill is written and logged only when the value changes, so calling this every frame
        // with the same progress logs nothing.
        if (loadingSlider.fillBar.fillAmount != value)
        {
            loadingSlider.fillBar.fillAmount = value;
            Debug.Log("Progress is " + value.ToString());
        }
    }

    public void ShowPopupOnLoadingScreen(string message)
    {
        Popup.InitNonChoice(string.Empty, message, null, null);
        Popup.MarkAsDontDestroy();
        Popup.gameObject.SetActive(true);
    }

    public void ShowRtfMessage()
    {
        // ShowRtfMessage runs at most once until DisableRtfMessages clears the flag.
        // HideRtfMessage alone does not clear it.
        if (rtfMessageShown)
        {
            return;
        }
        rtfMessageShown = true;

        Debug.Log("<color=blue> Show RTF message</color>");
        // Random.Range with int bounds excludes the upper bound, so the random pick is 0 to 3.
        // Once a saved index exists it replaces the random pick, so later calls cycle through the
        // messages in order.
        int rand = UnityEngine.Random.Range(0, 4);

        if (PlayerPrefs.HasKey("rtfMessageCount"))
        {
            rand = PlayerPrefs.GetInt("rtfMessageCount");
        }

        for (int i = 0; i < rtfMessages.Length; i++)
        {
            rtfMessages[i].SetActive(false);
        }
        rtfMessages[rand].SetActive(true);
        rtfMessagesParent.SetActive(true);
        StartCoroutine(iMoveToPosition(rtfMessagesParent, initialPosition.localPosition, finalPosition.localPosition, 500));

        // Stores the index to show next and wraps it to 0. With four messages, showing index 3
        // saves 0.
        rand += 1;

        if (rand >= rtfMessages.Length)
        {
            rand = 0;
        }

        PlayerPrefs.SetInt("rtfMessageCount", rand);

        PlayerPrefs.Save();
    }

    System.Collections.IEnumerator iMoveToPosition(GameObject obj, Vector3 startPosition, Vector3 finalPosition, float speed)
    {
        if (isShowingRtfMessage)
        {
            yield return null;
        }
        isShowingRtfMessage = true;

        obj.transform.localPosition = startPosition;

        // Each frame the panel moves at most speed*deltaTime units (500 per second from
        // ShowRtfMessage) until it is within 0.05 of the target. After the loop it snaps exactly
        // onto the target.
        while (Vector3.Distance(obj.transform.localPosition, finalPosition) > 0.05f)
        {
            obj.transform.localPosition = Vector3.MoveTowards(obj.transform.localPosition, finalPosition, speed * Time.deltaTime);
            yield return null;
        }

        isShowingRtfMessage = false;
        obj.transform.localPosition = finalPosition;
    }

    public void DisableRtfMessages()
    {
        rtfMessageShown = false;
    }

    public void HideRtfMessage()
    {
        rtfMessagesParent.SetActive(false);
    }


    public void Update()
    {
    }
}
