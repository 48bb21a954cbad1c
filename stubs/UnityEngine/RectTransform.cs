// Stand-in for Unity's RectTransform: anchors, pivot, sizeDelta and the anchored position, giving the rect inside the parent's rect; a root canvas covers the screen in pixels.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>
        /// Unity exposes anchorMin, anchorMax, pivot and anchoredPosition as public properties;
        /// this stub keeps them as internal fields, with Unity's defaults of centred anchors and
        /// pivot and a 100 by 100 size.
        /// </summary>
        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_anchoredPosition;

        // a root canvas spans the screen, centred on it, in pixels
        bool CoversScreen
        {
            get
            {
                if (m_gameObject == null) return false;
                foreach (var c in m_gameObject.m_components)
                {
                    var canvas = c as Canvas;
                    if (canvas != null && canvas.CoversScreen) return true;
                }
                return false;
            }
        }

        Rect ParentRect
        {
            get
            {
                var p = m_parent as RectTransform;
                return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        // The point (in the parent's local space) that the anchored position is measured from.
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
                float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
                return new Vector2(pr.x + ax * pr.width, pr.y + ay * pr.height);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (CoversScreen)
                {
                    var centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                    return m_parent == null ? centre : m_parent.InverseTransformPoint(centre);
                }
                var r = AnchorReference;
                return new Vector3(r.x + m_anchoredPosition.x, r.y + m_anchoredPosition.y, m_localPosition.z);
            }
            set
            {
                var r = AnchorReference;
                m_anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
                m_localPosition.z = value.z;
            }
        }

        public Vector2 sizeDelta
        {
            get { return CoversScreen ? new Vector2(Screen.width, Screen.height) : m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                var sd = sizeDelta;
                float w = CoversScreen ? sd.x : (m_anchorMax.x - m_anchorMin.x) * pr.width + sd.x;
                float h = CoversScreen ? sd.y : (m_anchorMax.y - m_anchorMin.y) * pr.height + sd.y;
                return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
            }
        }

        /// <summary>
        /// Not Unity API: besides the base transform state, it carries over the anchors, pivot,
        /// size and anchored position when the other transform is a RectTransform.
        /// </summary>
        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            var rt = other as RectTransform;
            if (rt == null) return;
            m_anchorMin = rt.m_anchorMin; m_anchorMax = rt.m_anchorMax; m_pivot = rt.m_pivot;
            m_sizeDelta = rt.m_sizeDelta; m_anchoredPosition = rt.m_anchoredPosition;
        }
    }
}
