
/// <summary>
/// Touch priorities for TouchEventSender.Register; lower values receive the touch first.
/// </summary>
public static class TouchPriority
{
    public const int HIGH = 1;
}
