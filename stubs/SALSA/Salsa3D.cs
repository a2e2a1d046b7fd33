// Stands for CrazyMinnow.SALSA.Salsa3D of the SALSA lip-sync asset: the component that moves a 3D mouth to the sound
// of its AudioSource. Nothing is animated; it keeps the AudioSource, the clip set on it and plays it.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    [RequireComponent(typeof(AudioSource))]
    public class Salsa3D : MonoBehaviour
    {
        /// <summary>The source SALSA listens to; the one on this object unless set.</summary>
        public AudioSource audioSrc;

        void Awake()
        {
            if (audioSrc == null) audioSrc = GetComponent<AudioSource>();
        }

        public void SetAudioClip(AudioClip clip)
        {
            audioSrc.clip = clip;
        }

        public void Play()
        {
            audioSrc.Play();
        }
    }
}
