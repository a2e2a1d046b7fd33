// Stand-in for Unity's Texture: art is not written, so a texture is an empty placeholder object.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture() { }
    }
}
