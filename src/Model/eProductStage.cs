/*
 * Numbers product growth stages from zero, with -1 marking an undefined stage.
 */
namespace Model{
	public enum eProductStage 
	{	STAGE_UNDEFINED = -1,
		STAGE_1 = 0,
		STAGE_2 = 1,
		STAGE_3 = 2,
		STAGE_4 = 3,
		STAGE_5 = 4,
	}
}
