// Stand-in for Unity's Component: the object it sits on, and the look-ups and messages forwarded to it.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] GameObject m_gameObject;
        [NonSerialized] internal bool m_awoken;

        /// <summary>
        /// Attach is not a Unity member. It sets the object that every property, look-up and
        /// message below forwards to, so any of them called before Attach throws
        /// NullReferenceException.
        /// </summary>
        internal void Attach(GameObject go) { m_gameObject = go; }

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessageUpwards(methodName, value, options); }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (m_gameObject.activeInHierarchy) Engine.Deactivate(this);
            if (m_awoken) Engine.Call(this, "OnDestroy");
            Engine.StopAll(this);
            m_destroyed = true;
            m_gameObject.Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_enabled = true;
        [NonSerialized] internal bool m_enableCalled;
        [NonSerialized] internal bool m_started;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (value == m_enabled) return;
                m_enabled = value;
                if (!gameObject.activeInHierarchy || !m_awoken) return;
                if (value) Engine.Enable(this);
                else Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; } }
    }
}
