
namespace Q.Game
{
    /// <summary>
    /// Event types of the HUD. Like FVEventTypes, the values must not clash with the other event
    /// types raised through QEventManager.
    /// </summary>
    public static class QEventType
    {
        /// <summary>
        /// Sub types: UIUpdateSubtype.
        /// </summary>
        public const int UIUpdate = 20;

        /// <summary>
        /// Sub types: UIAnimationSubtype.
        /// </summary>
        public const int UIAnimation = 21;
    }
}
