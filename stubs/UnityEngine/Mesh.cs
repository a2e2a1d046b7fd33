// Stand-in for Unity's Mesh: art is not written, so a mesh is an empty placeholder object.
namespace UnityEngine
{
    public sealed class Mesh : Object { }
}
