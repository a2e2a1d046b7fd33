// Stand-in for Unity's MeshRenderer: a Renderer; nothing renders.
namespace UnityEngine
{
    public class MeshRenderer : Renderer { }
}
