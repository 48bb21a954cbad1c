using UnityEngine;

public class FVConstants
{
	/// <summary>
	/// Resolved once, when the class is first used. NameToLayer gives -1 if no layer named
	/// "Particles" exists in the project.
	/// </summary>
	public static readonly int PARTICLE_LAYER = LayerMask.NameToLayer("Particles");
	// For testing on any server, please make your entry here.
	// Reason being, we dont want to disturb the current codebase, and every dev will have diff final value for each of these parameters.

	public static readonly int DEALS_REFRESH_TIME = 60;

	public static readonly int MAX_MARKET_SLOTS = 10;

	/// <summary>
	/// Values are in seconds, so the attack starts between 7*60 = 420 and 10*60 = 600 seconds.
	/// </summary>
	public static readonly int CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MIN = 7 * 60; // 1 min is 60. so 10 mins is 600
	public static readonly int CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MAX = 10 * 60; // 1 min is 60. so 10 mins is 600

	public static readonly int CATERPILLAR_MINI_SMALL_CATERPILLAR_MIN_COUNT = 6;
	public static readonly int CATERPILLAR_MINI_SMALL_CATERPILLAR_MAX_COUNT = 8;
	public static readonly int CATERPILLAR_MINI_MEDIUM_CATERPILLAR_MIN_COUNT = 6;
	public static readonly int CATERPILLAR_MINI_MEDIUM_CATERPILLAR_MAX_COUNT = 8;
	public static readonly int CATERPILLAR_MINI_BIG_CATERPILLAR_MIN_COUNT = 6;
	public static readonly int CATERPILLAR_MINI_BIG_CATERPILLAR_MAX_COUNT = 8;
	public static readonly int PLAYER_BARN_COINS_LOCK_LEVEL = 35;

	/// <summary>
	/// A whole-number percentage. 5 means at most 5% of barn items are consumed.
	/// </summary>
	public static readonly int CATERPILLAR_MINI_MAX_PERCENTAGE_OF_BARN_ITEMS_CONSUMED_ON_LOST = 5;
	public static readonly int CATERPILLAR_ATTACK_HOLD_HOURS = 1;

	public static readonly int GAME_VERSION = 1;

	public static readonly int GAME_WEEKEND_ACTIVATE_AT_LEVEL = 5;
}
