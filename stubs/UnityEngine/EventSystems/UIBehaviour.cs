// Stand-in for Unity's UIBehaviour: the MonoBehaviour base of every UI component.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Unity's IsActive: the component is enabled and its GameObject is active in the hierarchy.
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
