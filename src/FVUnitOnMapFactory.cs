/*
 * Declares a class whose only member is an empty constructor.
 */
using Model;
using UnityEngine;
using Delegates;


class FVUnitOnMapFactory
{
    public FVUnitOnMapFactory()
    {

    }

}
