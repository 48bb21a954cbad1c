/// <summary>
/// Task status codes with explicit values, PENDING at 6 and COMPLETED at 12.
/// </summary>
public enum eTaskStatus
{
    ACTIVE = 1,
    COMPLETED = 12,
    PENDING = 6
}
