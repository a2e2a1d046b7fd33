// Stand-in for Unity's ICanvasRaycastFilter: a component's say on whether a UI raycast may hit it.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
