// Stand-in for Unity's ParticleSystem: Play and Stop set whether it (and by default its children) is playing; nothing simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [System.NonSerialized] bool m_playing;

        public bool isPlaying { get { return m_playing; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { SetPlaying(true, withChildren); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { SetPlaying(false, withChildren); }

        void SetPlaying(bool playing, bool withChildren)
        {
            m_playing = playing;
            if (withChildren)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true)) child.m_playing = playing;
        }
    }
}
