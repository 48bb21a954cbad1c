// Stand-in for Unity's IPointerClickHandler: a component told when a pointer is pressed and released on it.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
