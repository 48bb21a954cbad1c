
/// <summary>
/// Ids of game items that are named in events.
/// </summary>
public static class FVMeta
{
    public enum InventoryItems
    {
        WHEAT,
    }
}
