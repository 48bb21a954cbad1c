
namespace Q.Game
{
    /// <summary>
    /// One event for QEventManager: the type picks the subscribers (attach), the sub type and the
    /// user data tell them what happened.
    /// </summary>
    public class QIEvent
    {
        public readonly int type;
        public readonly int subType;
        public readonly object userData;

        public QIEvent(int type, int subType, object userData = null)
        {
            this.type = type;
            this.subType = subType;
            this.userData = userData;
        }

        /// <summary>
        /// For sub types kept in an enum, e.g. UIAnimationSubtype.
        /// </summary>
        public QIEvent(int type, System.Enum subType, object userData = null)
            : this(type, System.Convert.ToInt32(subType), userData)
        {
        }

        public int GetTypeInInt()
        {
            return type;
        }
    }
}
