/*
 * Fills a notification panel from a NotificationGetRoutine and remembers, in PlayerPrefs, the
 * notification ID the user was last shown. Init must run first: it stores the routine and the
 * close callback, reads the saved ID, builds one message per visible notification and marks them
 * seen. Message clicks that ask for deletion remove the notification on the server and locally,
 * then update the routine's count.
 */
using System;
using UnityEngine;

public class UiNotificationPanel : MonoBehaviour
{
    private int lastNotificationIDWhichUserSaw;

    [SerializeField]
    private Transform parentOfNotifications;

    [SerializeField]
    private GameObject notificationTemplate;

    private NotificationGetRoutine m_routine;
    public GameObject noNotificationTxt;

    private System.Action OnNotificationCloseDelegate;
    public string FloatUnit = "float-2468";
    public void Init(NotificationGetRoutine routine, System.Action onNotificationCloseCallback)
    {
        OnNotificationCloseDelegate = onNotificationCloseCallback;
        this.m_routine = routine  ;
        // Defaults to 0 when nothing is saved, so every notification with a positive ID shows as
        // new.
        lastNotificationIDWhichUserSaw = PlayerPrefs.GetInt("Last_seen_notification", 0);
        Show();
        FVApplication.instance.m_session.Uimanager.ShowFloatUnit(FloatUnit);
    }

    void MarkAsNotificationAsSeen()
    {
        // Stores the routine's LastNotificationID, so the next Init treats every ID up to it as
        // seen.
        PlayerPrefs.SetInt("Last_seen_notification", m_routine.LastNotificationID);
        PlayerPrefs.Save();
    }

    void Show()
    {
        if (m_routine == null || m_routine.Notifications.Count == 0)
        {
            noNotificationTxt.SetActive(true);
            return;
        }

        if (m_routine.Notifications.Count > 0)
        {
            noNotificationTxt.SetActive(false);
        }
        else
        {
            noNotificationTxt.SetActive(true) ;
        }

        foreach (NotificationGetService.NotificationDetail notificationDetail in m_routine.Notifications)
        {
            if (notificationDetail.isRemoved_dirty)
                continue;

            if (notificationDetail.isDeveloperNotification)
                continue;

            GameObject obj  = null;

            obj = Instantiate(notificationTemplate);
            obj.transform.SetParent(parentOfNotifications, false);
            // A message is flagged new when its ID exceeds the saved one; for example, with 40
            // saved, ID 42 is new and ID 40 is not.
            obj.GetComponent<UiNotificationMessage>().Init(notificationDetail, notificationDetail.notificationID > lastNotificationIDWhichUserSaw,  this.OnButtonClickedCallback);
        }

        MarkAsNotificationAsSeen();

    }

    void OnButtonClickedCallback(UiNotificationMessage from, bool closeUI, bool destroy)
    {
        Debug.LogWarning("InDestroy");
        // Clicks without the destroy flag do nothing here.
        if (destroy)
        {
            FVApplication.instance.m_serviceCallManager.DeleteNotifications(from.Notification.notificationID);
            // Marked removed locally, so RefreshNotificationCount and later Show calls skip it.
            from.Notification.isRemoved_dirty = true;

            if (closeUI && OnNotificationCloseDelegate != null)
            {
                OnNotificationCloseDelegate();
            }

            m_routine.RefreshNotificationCount();

            Destroy(from.gameObject);
        }
    }

    public void OnCloseButtonClicked()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);

        // The panel itself is not destroyed here; closing is left to the callback.
        if (OnNotificationCloseDelegate != null)
        {
            OnNotificationCloseDelegate();
        }
    }
}
