// Stand-in for Unity's BaseEventData: the event system it belongs to, the used flag and the selected object.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        protected bool m_Used;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }

        public GameObject selectedObject
        {
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }
}
