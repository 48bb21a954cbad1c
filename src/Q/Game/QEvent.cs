
namespace Q.Game
{
    /// <summary>
    /// Event types of the framework's own services.
    /// </summary>
    public enum QEvent
    {
        /// <summary>
        /// A new notification arrived; the user data is the NotificationDetail. Same value as
        /// FVEventTypes.NOTIFICATIONS, which the session attaches to.
        /// </summary>
        PushNotificationHappened = FVEventTypes.NOTIFICATIONS,
    }
}
