// Stand-in for Unity's Animator: a store of parameters; Play plays nothing.
// No clip runs: the root motion deltas are set by the host's part (their setters are stand-in only).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1f;
        public Vector3 deltaPosition { get; set; }
        public Quaternion deltaRotation { get; set; } = Quaternion.identity;

        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        /// <summary>
        /// Unity logs a warning when a parameter does not exist. Here the getters silently return
        /// false, 0 or 0f for a missing or wrongly typed name. A trigger stays set until
        /// ResetTrigger, because no transition consumes it.
        /// </summary>
        public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }
        public int GetInteger(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }
        public float GetFloat(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetTrigger(string name) { m_parameters[name] = Trigger.Set; }
        public void ResetTrigger(string name) { m_parameters.Remove(name); }
        /// <summary>
        /// Not a Unity member: it lets the host or a test see whether a trigger is still pending.
        /// </summary>
        public bool IsTriggerSet(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is Trigger; }

        public void Play(string stateName) { }

        enum Trigger { Set }
    }

    public class RuntimeAnimatorController : Object { }
}
