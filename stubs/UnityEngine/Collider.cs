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
    }
}
