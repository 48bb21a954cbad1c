
/// <summary>
/// UI receivers get each touch before the receivers of the game world.
/// </summary>
public enum TouchReceiverCategory
{
    UI,
    WORLD,
}
