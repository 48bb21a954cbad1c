/*
 * Defines the sound identifiers as one nested enum split into numeric bands: the main background
 * music at 10, effects counting up from 100 and voice lines from 400.
 */
using UnityEngine;

//Sound Name 열거 값입니다. 
public class AudioConstants
{
	public enum SoundName
	{
		NONE,

		MUSIC_MAIN_BACKGROUND = 10,

		//----------------------- sfx
		SFX_START = 100,

		/// <summary>
		/// Values after a marker count up by one, so SFX_BOARD_TAP is 101 and SFX_GOOSE_HUNGRY ends
		/// this run at 150; inserting a name shifts every later value in the band.
		/// </summary>
		SFX_BOARD_TAP,
		SFX_BUILDING_PLACED,
		SFX_CARNIVAL_TAP,
		SFX_COIN_SAPPHIRE_XP,
		SFX_CROP_TAP,
		SFX_DRAG_DROP,
		SFX_GAME_START,
		SFX_LEVEL_UP,
		SFX_LOCKED_AREA_TAP,
		SFX_NOTIFICATIONS,
		SFX_PRODUCT_COLLECTION,
		SFX_PRODUCT_READY,
		SFX_SEEDING,
		SFX_TREE_TAP,
		SFX_TRUCK,
		SFX_TRUCK_COIN_COLLECT,
		SFX_UI_BUTTON_TAP,

		SFX_BAKERY,
		SFX_BARN,
		SFX_BUFFALO_SHED,
		SFX_COW_SHED,
		SFX_DAIRY,
		SFX_DUCK_CAGE,
		SFX_FARMHOUSE,
		SFX_FEED_MILL,
		SFX_GOAT_PEN,
		SFX_GOOSE_COOP,
		SFX_HEN_COOP,
		SFX_KITCHEN,
		SFX_LOOM,
		SFX_MILL,
		SFX_PERFUMERY,
		SFX_SHEEP_PEN,

		MUSIC_CATERPILLAR_BG,
		SFX_CATERPILLAR_SPAWN,
		SFX_CATERPILLAR_ATTACK,
		SFX_CATERPILLAR_DEAD,

		SFX_QUIZ_POPUP,
		SFX_QUIZ_RIGHT_ANSWER,
		SFX_QUIZ_WRONG_ANSWER,

		SFX_HORSE_WALKING,
		SFX_HORSE_TAP,

		SFX_COW_HUNGRY,
		SFX_HEN_HUNGRY,
		SFX_GOAT_HUNGRY,
		SFX_BUFFALO_HUNGRY,
		SFX_DUCK_HUNGRY,
		SFX_CATERPILLAR_END,
		SFX_SHEEP_HUNGRY,
		SFX_GOOSE_HUNGRY,

		//----------------------- vo
		VO_START = 400,
		/// <summary>
		/// VO_BEE_TALK1 is 401, so SFX_TRUCK_HONK takes 405 inside the voice band.
		/// </summary>
		VO_BEE_TALK1,
		VO_BEE_TALK2,
		VO_BEE_TALK3,
		VO_BEE_TALK4,
		SFX_TRUCK_HONK,

	}
}
