
/// <summary>
/// Application-wide settings of the Q framework.
/// </summary>
public static class QAppContext
{
    /// <summary>
    /// Touch priorities for TouchEventSender.Register; lower values receive the touch first.
    /// </summary>
    public enum TouchEventsPriority
    {
        HIGH = 1,
    }
}
