/*
 * Forwards pointer down and up on a shop item's image to its UiShopItem, which starts and cancels
 * the press-and-hold purchase.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiShopItemEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{


    public UiShopItem shopItem;
    

    public void OnPointerDown(PointerEventData AxisEventData)
    {
        shopItem.OnItemImageClick();
        
    }

    public void OnPointerUp(PointerEventData AxisEventData)
    {
        shopItem.OnItemDroped();
    }
}
