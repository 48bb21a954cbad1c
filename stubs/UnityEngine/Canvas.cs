// Stand-in for Unity's Canvas, CanvasGroup and RectTransformUtility: a root canvas covers the screen in pixels, so UI positions are screen points.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        // the root canvas spans the screen; its origin is at the screen's centre
        internal bool CoversScreen
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent(typeof(Canvas)) == null; }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        /// UI lives in screen pixels (the root canvas covers the screen), so the screen point is a point of the UI's world space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}
