// Stand-in for Unity's AudioSource: keeps clip, volume, pitch, loop and whether it is playing; nothing is heard, no clip ends.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [System.NonSerialized] bool m_playing;
        float m_volume = 1f;
        float m_pitch = 1f;

        public AudioClip clip { get; set; }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_pitch; } set { m_pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }

        /// <summary>True after Play with a clip, until Stop, and only while the source is enabled on an active object.</summary>
        public bool isPlaying { get { return m_playing && isActiveAndEnabled; } }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            m_playing = clip != null;
        }

        public void Stop() { m_playing = false; }
    }
}
