
/// <summary>
/// Decides whether the touch still reaches a receiver: not once a receiver before it has used the
/// touch, and for receivers of the game world not while the touch is on the UI.
/// </summary>
public class TouchBlockResolver
{
    /// <summary>
    /// Touch priorities for TouchEventSender.Register; lower values receive the touch first.
    /// LEVEL_2 comes after the objects and unit placement (9, 10) and before the camera (15).
    /// </summary>
    public enum TOUCH_PRIORITY
    {
        LEVEL_2 = 12,
    }

    public bool IsBlocked(TouchProps touchProps, TouchReceiverCategory category)
    {
        if (touchProps.isUsed)
        {
            return true;
        }

        return touchProps.isUIPressed && category == TouchReceiverCategory.WORLD;
    }
}
