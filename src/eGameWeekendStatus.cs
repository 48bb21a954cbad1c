/// <summary>
/// Status codes for a game weekend, with explicit values and COMPLETED at 12.
/// </summary>
public enum eGameWeekendStatus
{
    UNKNOWN = 0,
    ACTIVE = 1,
    NEVER_STARTED = 2,
    COMPLETED = 12
}
