// Stand-in for Unity's ScrollRect: holds its content and horizontal scroll position, kept the same as its horizontal scrollbar's value.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        private float m_HorizontalNormalizedPosition;

        public RectTransform content
        {
            get
            {
                if (m_Content == null)
                {
                    m_Content = PlaceholderParts.Part<RectTransform>(this, "Viewport/Content");
                }
                return m_Content;
            }
        }

        public Scrollbar horizontalScrollbar
        {
            get
            {
                if (m_HorizontalScrollbar == null)
                {
                    m_HorizontalScrollbar = PlaceholderParts.Part<Scrollbar>(this, "Scrollbar Horizontal");
                }
                return m_HorizontalScrollbar;
            }
        }

        // 0 is the left edge of the content, 1 the right edge.
        public float horizontalNormalizedPosition
        {
            get { return horizontalScrollbar != null ? horizontalScrollbar.value : m_HorizontalNormalizedPosition; }
            set
            {
                m_HorizontalNormalizedPosition = value;
                if (horizontalScrollbar != null)
                {
                    horizontalScrollbar.value = value;
                }
            }
        }
    }
}
