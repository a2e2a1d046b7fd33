// Stand-in for Unity's Texture2D: an empty placeholder texture; nothing reads its size, so it keeps none.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Texture2D() { }

        public Texture2D(int width, int height) { }
    }
}
