// Stand-in for Unity's UI ScrollRect: content, scrollbars and the normalized scroll position, kept as they are set.
// No layout or inertia is computed, and nothing reads the scrollbars' values, so the position does not move them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }

        public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { m_NormalizedPosition = value; } }
        public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { m_NormalizedPosition.y = value; } }
    }
}
