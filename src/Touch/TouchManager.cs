
/// <summary>
/// Touch priorities of receivers that follow the touch for the others (e.g. the map, which finds
/// the grid cell under the touch before the units are picked).
/// </summary>
public static class TouchManager
{
    /// <summary>
    /// Before every other priority.
    /// </summary>
    public const int EventTypeCallback = 0;
}
