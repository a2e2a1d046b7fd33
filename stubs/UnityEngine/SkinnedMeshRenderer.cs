// Stand-in for Unity's SkinnedMeshRenderer: a Renderer that keeps the mesh set on it; nothing is skinned or rendered.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
}
