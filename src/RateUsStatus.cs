
/// <summary>
/// The "RateUsStatus" player pref as the rate-us prompt reads it. The values are the ones
/// UiRateUsPopup.RateUsState saves: NONE (never asked), LATER, RATED, NO_THANKS.
/// </summary>
public enum RateUsStatus
{
    /// <summary>
    /// Not asked yet (RateUsState.NONE).
    /// </summary>
    NEVER_AND_SKIP = 0,

    /// <summary>
    /// Asked once and put off until AppOpenCount runs down to 0 (RateUsState.LATER).
    /// </summary>
    FIRST_TIME_AND_SKIP = 1,

    RATED = 2,

    /// <summary>
    /// Never ask again (RateUsState.NO_THANKS).
    /// </summary>
    NEVER = 3,
}
