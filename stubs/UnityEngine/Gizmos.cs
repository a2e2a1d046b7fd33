// Stand-in for Unity's Gizmos: keeps the colour and matrix set on it (reset by Engine.Reset); drawing does nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        static Gizmos() { Engine.Resetting += () => { color = Color.white; matrix = Matrix4x4.identity; }; }

        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
