using UnityEngine;

/// <summary>
/// The device's local notifications. There is no notification service on this platform, so the
/// controller only logs what it does.
/// </summary>
public class NotificationController
{
    /// <summary>
    /// Called once when the application starts.
    /// </summary>
    public void Init()
    {
        Debug.Log("NotificationController: local notifications initialised");
    }
}
