/*
 * Store categories for placeable units, with NONE at zero and the rest numbered 1 to 6.
 */
namespace Model
{
    public enum ePlacableUnitClassificationInStore
    {
        NONE = 0,
        BUILDING,
        FARM,
        ANIMAL,
        TREES,
        DECORATION,
        DEFENCE,
    }
}
