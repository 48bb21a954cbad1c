// Stand-in for Unity's PointerEventData: what a pointer (touch or mouse) event hands to the handlers.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
