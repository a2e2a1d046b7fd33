// Stand-in for DarkTonic Master Audio's PlaySoundResult: what a play call reports back.
namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        /// <summary>Whether a variation started playing.</summary>
        public bool SoundPlayed { get; set; }

        /// <summary>The variation that plays the sound.</summary>
        public SoundGroupVariation ActingVariation { get; set; }
    }
}
