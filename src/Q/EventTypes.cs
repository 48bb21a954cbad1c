
namespace Q
{
    /// <summary>
    /// Event types raised after a server call; the values must not clash with the other event
    /// types raised through QEventManager.
    /// </summary>
    public enum EventTypes
    {
        GameServiceCall = 30,
    }

    /// <summary>
    /// Sub types of EventTypes.GameServiceCall.
    /// </summary>
    public enum ValueTypes
    {
        /// <summary>
        /// Joining a club was started while a cool down timer was still running.
        /// </summary>
        GroupsInitClubJoin = 1,
    }
}
