/*
 * Groups integer event type identifiers, numbered 10 through 15, as compile-time constants; each
 * value is distinct.
 */
using UnityEngine;

public class FVEventTypes {

    public const int FB_AND_GOOGLE                  = 10;
    public const int BARN                           = 11;

    public const int LEVEL_XP_HC_SC_READY_TO_UPDATE = 12;
    public const int LEVEL_XP_HC_SC_UPDATED         = 13;

	public const int GAME_WEEKEND         			= 14;

    public const int NOTIFICATIONS                  = 15;
    
}
