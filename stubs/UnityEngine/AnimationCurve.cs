// Stand-in for Unity's AnimationCurve: real maths, only what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This stub has no preWrapMode or postWrapMode, so Evaluate always clamps outside the keys,
    /// whereas Unity lets either end loop or ping-pong.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = value != null ? new List<Keyframe>(value) : new List<Keyframe>();
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        // Clamped outside the keys; Hermite between keys with the keys' tangents, as Unity does.
        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0) return 0f;
            if (count == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[count - 1].time) return m_Keys[count - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0
                + (t3 - t2) * m1 + (-2f * t3 + 3f * t2) * k1.value;
        }
    }
}
