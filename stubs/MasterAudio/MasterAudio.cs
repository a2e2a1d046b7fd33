// Stand-in for DarkTonic Master Audio's MasterAudio: plays nothing. A sound group is the set of SoundGroupVariation
// objects under an object named after the group; playing a group starts its first free variation and reports it. The
// playlist set by ChangePlaylistByName is kept (read back with the stand-in-only CurrentPlaylistName).
using System.Linq;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        static MasterAudio() { Engine.Resetting += () => { CurrentPlaylistName = null; }; }

        /// <summary>Stand-in only: the name of the playlist the playlist controller plays, or null.</summary>
        public static string CurrentPlaylistName { get; private set; }

        /// <summary>Plays a sound of the group (2D).</summary>
        public static PlaySoundResult PlaySound(string sType)
        {
            return Play(sType, null);
        }

        /// <summary>Plays a sound of the group at the transform and keeps it following the transform.</summary>
        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans)
        {
            return Play(sType, sourceTrans);
        }

        /// <summary>Plays a sound of the group at the transform; returns whether it played.</summary>
        public static bool PlaySound3DAndForget(string sType, Transform sourceTrans)
        {
            PlaySoundResult result = Play(sType, sourceTrans);
            return result != null && result.SoundPlayed;
        }

        /// <summary>Changes the playlist of the playlist controller.</summary>
        public static void ChangePlaylistByName(string playlistName, bool playFirstClip = true)
        {
            if (string.IsNullOrEmpty(playlistName))
            {
                Debug.LogError("MasterAudio: no playlist name given.");
                return;
            }
            CurrentPlaylistName = playlistName;
        }

        static PlaySoundResult Play(string sType, Transform follow)
        {
            SoundGroupVariation[] variations = FindObjectsOfType<SoundGroupVariation>().Where(v => v.GroupName == sType).ToArray();
            if (variations.Length == 0)
            {
                Debug.LogWarning("MasterAudio: could not locate the sound group '" + sType + "'.");
                return null;
            }

            SoundGroupVariation free = variations.FirstOrDefault(v => !v.IsPlaying);
            if (free == null)
                return new PlaySoundResult { SoundPlayed = false };

            free.Play(follow);
            return new PlaySoundResult { SoundPlayed = true, ActingVariation = free };
        }
    }
}
