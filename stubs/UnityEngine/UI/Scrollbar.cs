// Stand-in for Unity's UI Scrollbar: value and size (both 0..1), raising onValueChanged when the value changes.
// No layout runs here: the host's part sets size as the content would.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value { get { return m_Value; } set { Set(Mathf.Clamp01(value), true); } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual void SetValueWithoutNotify(float input) { Set(Mathf.Clamp01(input), false); }

        void Set(float input, bool sendCallback)
        {
            if (m_Value == input) return;
            m_Value = input;
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }
    }
}
