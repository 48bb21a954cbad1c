/// <summary>
/// Codes of the web service. eMethodReturnCodes holds the responseCode values that handlers compare
/// with WWWResponseBase.responseCode, so they are plain ints.
/// </summary>
public static class WebServicesEnum
{
    public static class eMethodReturnCodes
    {
        /// <summary>
        /// The user has to wait (cooldown) before doing this again; the create, join and invite
        /// calls all check for it.
        /// </summary>
        public const int WAIT_BEFORE_PERFORMING_AN_ACTION = 252;
        /// <summary>
        /// The name asked for (a user or group title) is already taken.
        /// </summary>
        public const int USER_OR_GROUP_EXISTS = 246;
    }
}
