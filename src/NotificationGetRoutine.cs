/*
 * Polls a notification service on a timer and keeps every notification received so far in one
 * growing list. Update must be called each frame. When no request is pending, it counts down the
 * refresh interval and sends a request paged from the last notification ID. While a request is
 * pending, it counts down a timeout. Either callback clears the pending flag. The success path
 * appends the batch, raises a push event per item after the first batch, and recomputes the
 * visible count.
 */
using System.Collections.Generic;
using UnityEngine;
using Q.Game;

public class NotificationGetRoutine
{
    private bool b_isLoading;
    private float currentRetryTime;
    readonly float maxRetryTime = 20;

    public float maxRefreshTime;
    private float currentRefreshTime;
    private List<NotificationGetService.NotificationDetail> notifications = new List<NotificationGetService.NotificationDetail>();
    private NotificationGetService.NotificationGetResponse notificationResponse;
    private int notificationCount;
    /// <summary>
    /// -1 means no successful response yet. Update then sends offset 0, and the callback uses it to
    /// tell the first batch from later ones.
    /// </summary>
    private int lastNotificationID = -1;
    readonly int limitCount = 15;

    //API properties 
    public int LastNotificationID { get { return lastNotificationID; } }
    public List<NotificationGetService.NotificationDetail> Notifications { get { return notifications; } }

    public NotificationGetRoutine()
    {
        lastNotificationID = -1;
    }

    public int GetNotificationCount()
    {
        return notificationCount;
    }

    public void RefreshNotificationCount()
    {
        // Counts notifications that are neither removed locally nor developer notifications.
        // GetNotificationCount returns this cached value until the next recount.
        notificationCount = 0;

        if(notifications.Count== 0)
        {
            notificationCount = 0;
            return;
        }

        for (int i = 0; i < notifications.Count; ++i)
        {
            if (notifications[i].isRemoved_dirty ||  notifications[i].isDeveloperNotification)
                continue;
            
            notificationCount++;
        }
    }

    public void Update()
    {
        if (b_isLoading == false)
        {
            // currentRefreshTime starts at 0, so the first Update with no pending request sends
            // one immediately.
            currentRefreshTime -= Time.deltaTime;

            if (currentRefreshTime <= 0)
            {
                if (FVApplication.instance.m_serviceCallManager)
                {
                    // Example: before any response the offset is 0. After a response reporting
                    // LastNotificationID 42, the next poll asks for up to 15 items from 42.
                    FVApplication.instance.m_serviceCallManager.GetNotifications(LastNotificationID == -1 ? 0 : LastNotificationID, limitCount, this.OnNotificationGetCallback, this.OnNotificationGetNoResponse);
                    currentRetryTime = maxRetryTime;
                    b_isLoading = true;
                }
              
                // reset time
                currentRefreshTime = maxRefreshTime;
            }
        }
        else
        {
            currentRetryTime -= Time.deltaTime;

            // If neither callback arrives within about 20 seconds, the flag clears. Because the
            // refresh timer was reset when sending, another full interval passes before the next
            // request.
            if (currentRetryTime < 0)
                b_isLoading = false;
        }
    }

    public void OnNotificationGetNoResponse()
    {
        b_isLoading = false;
    }

    public void OnNotificationGetCallback(object response)
    {
        if (response != null)
        {
            // Read before the ID is overwritten, so the first batch only fills the list and raises
            // no PushNotificationHappened events.
            bool _isFirstTime = lastNotificationID == -1;
            lastNotificationID = (response as NotificationGetService.NotificationGetResponse).LastNotificationID;
            notificationResponse = response as NotificationGetService.NotificationGetResponse;

            if (notificationResponse != null && notificationResponse.Notifications != null)
            {
                notifications.AddRange(notificationResponse.Notifications);
            }

            b_isLoading = false;
            
            if (notificationResponse != null && notificationResponse.Notifications != null && notificationResponse.Notifications.Length > 0)
            {
                for (int i = 0; i < notificationResponse.Notifications.Length; ++i)
                {
                    if (_isFirstTime == false)
                    {
                        FVApplication.instance.EventManager.raiseSync(new QIEvent((int)QEvent.PushNotificationHappened, -1, notificationResponse.Notifications[i]));
                    }
                }
            }
        }

        // Runs even for a null response.
        RefreshNotificationCount();
    }
}
