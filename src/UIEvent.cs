
/// <summary>
/// UI events raised through QEventManager: UIE_OPEN is the event type, the other members are its
/// sub types. The type must not clash with the other event types.
/// </summary>
public enum UIEvent
{
    UIE_OPEN = 40,

    /// <summary>
    /// Something bought in a UI changes the game state (e.g. a market box was purchased).
    /// </summary>
    UIE_NOTIFY_GAME_STATE_FLOW = 1,
}
