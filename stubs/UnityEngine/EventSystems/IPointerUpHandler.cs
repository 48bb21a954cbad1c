// Stand-in for Unity's IPointerUpHandler: a component told when a pointer that went down on it is released.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
