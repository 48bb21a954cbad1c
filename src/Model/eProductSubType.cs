/*
 * Splits products into raw items and made products, with NONE at zero.
 */
namespace Model{
	public enum eProductSubType{

        NONE = 0,
		RAW_ITEM = 1,
		PRODUCT = 2
	}
	
}
