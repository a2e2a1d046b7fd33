// Stand-in for Unity's Animator: a store of parameters, layer weights and the state it was told to play.
// No clip runs: the root motion deltas are set by the host's part (their setters are stand-in only).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        readonly Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();

        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1f;
        public Vector3 deltaPosition { get; set; }
        public Quaternion deltaRotation { get; set; } = Quaternion.identity;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public bool isHuman { get { return avatar != null; } }
        public string CurrentState { get; private set; }

        public static int StringToHash(string name) { return name.GetHashCode(); }

        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }
        public int GetInteger(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { m_parameters[name] = value; }
        public float GetFloat(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetTrigger(string name) { m_parameters[name] = Trigger.Set; }
        public void ResetTrigger(string name) { m_parameters.Remove(name); }
        public bool IsTriggerSet(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is Trigger; }

        public void SetLayerWeight(int layerIndex, float weight) { m_layerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { float w; return m_layerWeights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1f : 0f; }

        public void Play(string stateName) { CurrentState = stateName; }
        public void Play(string stateName, int layer) { CurrentState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { CurrentState = stateName; }
        public void CrossFade(string stateName, float transitionDuration) { CurrentState = stateName; }
        public void CrossFade(string stateName, float transitionDuration, int layer) { CurrentState = stateName; }
        public void Rebind() { m_parameters.Clear(); }

        enum Trigger { Set }
    }

    public class RuntimeAnimatorController : Object { }

    public class Avatar : Object { }
}
