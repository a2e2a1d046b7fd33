// Stand-in for Unity's CapsuleCollider: a capsule (center, radius, height, direction 0 x / 1 y / 2 z) in its transform's space.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Bounds WorldBounds() { return CapsuleBounds(center, radius, height, direction); }
    }
}
