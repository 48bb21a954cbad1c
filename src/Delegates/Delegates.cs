/*
 * Declares delegate signatures for passing callbacks that collect products, query grid positions,
 * handle clicks on placed units and look up product data.
 */
using UnityEngine;
using Model;

namespace Delegates
{
    public delegate void CollectItem(eProductType type, int quantity);
    public delegate bool ReturnBoolDelegate();
    public delegate int ReturnIntDelegate();
    public delegate void OnPlacedUnitClicked(FVUnitOnMap unit);
    public delegate Vector3 GetGlobalPositionDelegate(IntVector2 gridPos);
    public delegate IntVector2 GetRandomEmptyGridPositionDelegate(bool inRegion1Only);
    public delegate FVProductData GetProductData(eProductType type);
}
