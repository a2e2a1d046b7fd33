// Stand-in for Unity's SkinnedMeshRenderer: a Renderer; nothing is skinned or rendered.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer { }
}
