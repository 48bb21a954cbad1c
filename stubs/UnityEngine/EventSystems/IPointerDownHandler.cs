// Stand-in for Unity's IPointerDownHandler: a component told when a pointer goes down on it.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
