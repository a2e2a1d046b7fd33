// Stand-in for DarkTonic Master Audio's SoundGroupVariation: one playable variation of a sound group (the group is the
// variation's parent object, named after the group). Nothing is heard; it keeps whether it plays, follows the transform
// it was played on, fades and stops, and raises SoundFinished when it stops. Placeholder clips have no length, so the
// stand-in-only field m_clipLength gives a one-shot sound its length (0: it plays until stopped).
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundGroupVariation : MonoBehaviour
    {
        public delegate void SoundFinishedEventHandler();

        /// <summary>Raised when the variation stops playing, by itself or when stopped.</summary>
        public event SoundFinishedEventHandler SoundFinished;

        [SerializeField] private float m_clipLength;

        private bool m_isPlaying;
        private float m_elapsed;
        private Transform m_followTransform;
        private float m_fadeTime;
        private float m_fadeElapsed;
        private float m_startVolume;

        /// <summary>The AudioSource of the variation.</summary>
        public AudioSource VarAudio { get { return GetComponent<AudioSource>(); } }

        /// <summary>Whether the variation loops.</summary>
        public bool AudioLoops { get { return VarAudio.loop; } }

        /// <summary>Whether the variation is playing.</summary>
        public bool IsPlaying { get { return m_isPlaying; } }

        /// <summary>The name of the sound group (the parent object).</summary>
        public string GroupName { get { return transform.parent != null ? transform.parent.name : name; } }

        internal void Play(Transform followTransform)
        {
            m_isPlaying = true;
            m_elapsed = 0f;
            m_fadeTime = 0f;
            m_followTransform = followTransform;
            m_startVolume = VarAudio.volume;
            if (followTransform != null)
                transform.position = followTransform.position;
            VarAudio.Play();
        }

        /// <summary>Stops the variation at once.</summary>
        public void Stop()
        {
            if (!m_isPlaying)
                return;

            m_isPlaying = false;
            m_followTransform = null;
            m_fadeTime = 0f;
            VarAudio.Stop();
            VarAudio.volume = m_startVolume;
            if (SoundFinished != null)
                SoundFinished();
        }

        /// <summary>Fades the volume to zero over fadeTime seconds, then stops.</summary>
        public void FadeOutNow(float fadeTime)
        {
            if (!m_isPlaying)
                return;
            if (fadeTime <= 0f)
            {
                Stop();
                return;
            }
            m_fadeTime = fadeTime;
            m_fadeElapsed = 0f;
        }

        private void Update()
        {
            if (!m_isPlaying)
                return;

            if (m_followTransform != null)
                transform.position = m_followTransform.position;

            m_elapsed += Time.deltaTime;
            if (m_fadeTime > 0f)
            {
                m_fadeElapsed += Time.deltaTime;
                VarAudio.volume = m_startVolume * Mathf.Clamp01(1f - m_fadeElapsed / m_fadeTime);
                if (m_fadeElapsed >= m_fadeTime)
                {
                    Stop();
                    return;
                }
            }

            if (!AudioLoops && m_clipLength > 0f && m_elapsed >= m_clipLength)
                Stop();
        }
    }
}
