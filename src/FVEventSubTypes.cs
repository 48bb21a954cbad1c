/// <summary>
/// Holds integer sub-type codes for events, grouped by feature area into numeric ranges; the class
/// declares only public constants, with no methods or state, so code elsewhere compares event
/// sub-types by these values.
/// </summary>
public class FVEventSubTypes {
    /**
     * Social
     */
    public const int FB_ON_LOGIN_CLICKED = 1;
    public const int FB_ON_LOGOUT_CLICKED = 2;
    public const int FB_CONNECT_CLICKED = 3;
    public const int FB_INVITE_CLICKED = 4;
    public const int GOOGLE_ON_LOGIN_CLICKED = 5;
    public const int GOOGLE_ON_LOGOUT_CLICKED = 6;

    /**
     * Barn
     */
    public const int BARN_REFRESH = 5;
    public const int BARN_FULL = 6;
    public const int BARN_ITEMS_ADDED = 7;

    /**
     * Gamestate
     */
    public const int XP_READY_TO_UPDATE = 17;
    public const int LEVEL_READY_TO_UPDATE = 18;
    public const int SC_READY_TO_UPDATE = 19;
    public const int HC_READY_TO_UPDATE = 20;
    public const int XP_UPDATED = 21;
    public const int LEVEL_UPDATED = 22;
    public const int SC_UPDATED = 23;
    public const int HC_UPDATED = 24;

    /**
     * GuildWars
     */
    public const int GW_TRY_TO_CREATE_CLAN = 50;
    public const int GW_TRY_TO_SEND_REQUEST_TO_JOIN_CLAN = 51;
    public const int GW_TRY_TO_LEAVE_CLAN = 52;
    public const int GW_TRY_TO_CLAIM_REWARD_FOR_PREVIOUS_TASK = 53;
    public const int GW_TRY_TO_CONTRIBUTE = 54;

    public const int GW_ON_CLAN_JOIN_REQUEST_SENT = 75;
    public const int GW_ON_CLAN_CREATED = 76;
    public const int GW_ON_CLAN_LEFT = 77;
    public const int GW_ON_PREVIOUS_REWARD_CLAIMED = 78;
    public const int GW_ON_CONTRIBUTION_COMPLETE = 79;
    public const int GW_ON_WEEKEND_DATA_REFRESHED = 80;

    public const int GW_ON_WEEKEND_NEW_GROUP_LOADED = 81;
    /// <summary>
    /// Failure codes begin at 85, so 82 to 84 are left unassigned.
    /// </summary>
    public const int GW_ON_CLAN_CREATE_FAILED = 85;
    public const int GW_ON_CLAN_CREATE_FAILED_USER_DID_NOT_HAVE_ENOUGH_COINS = 86;
    public const int GW_ON_CLAN_CREATE_FAILED_USER_DECLINED_COSTS = 87;
    public const int GW_ON_CLAN_JOIN_FAILED = 88;

    /// <summary>
    /// The cool-down create failure takes 89, after the join failure at 88 rather than next to the
    /// other create failures.
    /// </summary>
    public const int GW_ON_CLAN_CREATE_FAILED_COOL_DOWN_TIMER = 89;


}
