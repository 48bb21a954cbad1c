/*
 * Forwards the event system's pointer down, pointer up and drag events on this object to the
 * linked soil drag item, whose OnClickDown, OnClickUp and OnDrag do the work.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiOptions_SoilDragAndDropItemEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public UiOptions_SoilDragAndDropItem soilDragAndDropItem;

    #region IPointerDownHandler implementation
    public void OnPointerDown(PointerEventData AxisEventData)
    {
        soilDragAndDropItem.OnClickDown();
    }
    #endregion

    #region IPointerUpHandler implementation
    public void OnPointerUp(PointerEventData AxisEventData)
    {
            soilDragAndDropItem.OnClickUp();
        }
        #endregion

    #region IDragHandler implementation
    public void OnDrag(PointerEventData AxisEventData)
    {
        soilDragAndDropItem.OnDrag();
    }
    #endregion
}
