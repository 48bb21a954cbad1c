/*
 * Behavior categories for placed units, numbered from 1, so zero has no name.
 */
using UnityEngine;
namespace Model
{
    public enum ePlacableUnitBehaviorClassication
    {
	BUILDING = 1,
	FARM,
	ANIMAL,
	TREES,
	STATIC_BUILDINGS,
	MOVING_ANIMALS

    }

}
