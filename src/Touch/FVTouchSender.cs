
/// <summary>
/// The game's touch priorities by screen mode; lower values receive the touch first.
/// </summary>
public static class FVTouchSender
{
    public enum Mode
    {
        /// <summary>
        /// A full screen menu, like the shop.
        /// </summary>
        E_MENU = 2,
    }
}
