// Stand-in for Unity's SphereCollider: a sphere (center, radius) in its transform's space, scaled by the largest scale axis.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
        }
    }
}
