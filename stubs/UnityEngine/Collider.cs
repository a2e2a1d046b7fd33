// Stand-in for Unity's Collider: world bounds from its shape and transform; no physics is simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the shape; empty while the collider is disabled or its object inactive, as in Unity.</summary>
        public Bounds bounds
        {
            get { return enabled && gameObject.activeInHierarchy ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
        }

        /// <summary>The shape's world box. A bare Collider (one added for a RequireComponent) has no shape: a point at its transform.</summary>
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>The world box of a capsule along a local axis (0 x, 1 y, 2 z), scaled as Unity scales capsules.</summary>
        internal Bounds CapsuleBounds(Vector3 center, float radius, float height, int direction)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float sx = Mathf.Abs(s.x), sy = Mathf.Abs(s.y), sz = Mathf.Abs(s.z);
            float axisScale = direction == 0 ? sx : direction == 2 ? sz : sy;
            float radiusScale = direction == 0 ? Mathf.Max(sy, sz) : direction == 2 ? Mathf.Max(sx, sy) : Mathf.Max(sx, sz);
            float r = Mathf.Abs(radius) * radiusScale;
            float half = Mathf.Max(0f, Mathf.Abs(height) * axisScale * 0.5f - r);
            Vector3 axis = t.rotation * (direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up);
            Vector3 c = t.TransformPoint(center);
            var b = new Bounds(c + axis * half, Vector3.one * (2f * r));
            b.Encapsulate(new Bounds(c - axis * half, Vector3.one * (2f * r)));
            return b;
        }
    }
}
