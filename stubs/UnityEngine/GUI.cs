// Stand-in for Unity's immediate-mode GUI: OnGUI is never called because nothing is drawn, so a GUI button is never pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }
}
