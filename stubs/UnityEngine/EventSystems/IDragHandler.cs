// Stand-in for Unity's IDragHandler: a component told each time a pointer is dragged on it.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
