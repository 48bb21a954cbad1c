// Stand-in helper (not a Unity API): on a blank placeholder (a prefab that is not written), gives a UI control the part its prefab would have wired in.
namespace UnityEngine.UI
{
    internal static class PlaceholderParts
    {
        // The part of type T at the child path (null: the control's own object), made the way the
        // placeholder's Transform.Find and GetComponent make missing parts; null on a written object.
        internal static T Part<T>(Component owner, string path) where T : Component
        {
            if (!owner.gameObject.m_placeholder)
            {
                return null;
            }
            Transform part = path == null ? owner.transform : owner.transform.Find(path);
            return part == null ? null : part.GetComponent<T>();
        }
    }
}
