// Stand-in for Unity's Sprite: art is not written, so a sprite is an empty placeholder object.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; set; }
    }
}
