// Stand-in for Unity's Texture2D: an empty placeholder texture of the size it was made with.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
