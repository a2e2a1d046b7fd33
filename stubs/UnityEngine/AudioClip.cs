// Stand-in for Unity's AudioClip: art is not written, so a clip is an empty placeholder object.
namespace UnityEngine
{
    public sealed class AudioClip : Object { }
}
