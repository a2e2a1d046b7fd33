// Stand-in for Unity's events: listeners kept in a list and called in order. What a scene would wire in the
// inspector is added by the host's part with AddListener.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<Delegate> m_Calls = new List<Delegate>();

        protected void Add(Delegate call) { m_Calls.Add(call); }
        protected void RemoveCall(Delegate call) { int i = m_Calls.LastIndexOf(call); if (i >= 0) m_Calls.RemoveAt(i); }
        protected IEnumerable<T> Calls<T>() where T : class { return m_Calls.ToList().Cast<T>(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (var c in Calls<UnityAction>()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (var c in Calls<UnityAction<T0>>()) c(arg0); }
    }
}
