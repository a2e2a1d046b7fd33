// Stand-in for Unity's UI ScrollRect: content, scrollbars and the normalized scroll position, kept in step with
// the scrollbars' values; raises onValueChanged when the position changes. No layout or inertia is computed.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set { Unhook(); m_HorizontalScrollbar = value; if (isActiveAndEnabled) Hook(); }
        }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { Unhook(); m_VerticalScrollbar = value; if (isActiveAndEnabled) Hook(); }
        }

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { Move(value); } }
        public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { Move(new Vector2(value, m_NormalizedPosition.y)); } }
        public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { Move(new Vector2(m_NormalizedPosition.x, value)); } }

        void Move(Vector2 position)
        {
            if (position.x == m_NormalizedPosition.x && position.y == m_NormalizedPosition.y) return;
            m_NormalizedPosition = position;
            UpdateScrollbars();
            m_OnValueChanged.Invoke(m_NormalizedPosition);
        }

        void UpdateScrollbars()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(m_NormalizedPosition.x);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(m_NormalizedPosition.y);
        }

        void SetHorizontalNormalizedPosition(float value) { horizontalNormalizedPosition = value; }
        void SetVerticalNormalizedPosition(float value) { verticalNormalizedPosition = value; }

        void Hook()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            UpdateScrollbars();
        }

        void Unhook()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
        }

        protected override void OnEnable() { base.OnEnable(); Hook(); }
        protected override void OnDisable() { Unhook(); base.OnDisable(); }
    }
}
