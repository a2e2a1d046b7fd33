// Stand-in for Unity's Texture: art is not written, so a texture is an empty placeholder object with a size.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture() { }

        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
