// Stand-in for Unity's UI InputField: text (onValueChanged when it changes), focus taken on select and given up
// on deselect or disable, which raises onEndEdit. Typing is the host's part: it sets text.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] bool m_AllowInput;

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public bool isFocused { get { return m_AllowInput; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public void SetTextWithoutNotify(string input) { SetText(input, false); }

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_Text == value) return;
            m_Text = value;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (IsInteractable()) m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }

        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }

        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }
    }
}
