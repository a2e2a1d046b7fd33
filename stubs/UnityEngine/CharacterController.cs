// Stand-in for Unity's CharacterController: Move displaces its transform, stands it on a collider under its feet and reports isGrounded.
namespace UnityEngine
{
    /// <summary>A capsule collider. Contacts are not simulated, except that a downward or level Move stands on the top of a
    /// non-trigger collider under its feet (stepping up at most stepOffset, never falling through a top it was above).</summary>
    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public bool isGrounded { get; private set; }

        /// <summary>The world box of the capsule along the local y axis, scaled as Unity scales capsules.</summary>
        internal override Bounds WorldBounds()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            float half = Mathf.Max(0f, Mathf.Abs(height) * Mathf.Abs(s.y) * 0.5f - r);
            Vector3 axis = t.rotation * Vector3.up;
            Vector3 c = t.TransformPoint(center);
            var b = new Bounds(c + axis * half, Vector3.one * (2f * r));
            b.Encapsulate(new Bounds(c - axis * half, Vector3.one * (2f * r)));
            return b;
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            Vector3 start = transform.position;
            float feetBefore = WorldBounds().min.y;
            transform.position = start + motion;
            Bounds after = WorldBounds();
            float feet = after.min.y;
            CollisionFlags flags = CollisionFlags.None;
            bool grounded = false;
            if (motion.y <= 0f)
            {
                // The highest top under the footprint that the feet stand on, passed through, or can step onto (a walker
                // steps up at most stepOffset above its feet before the move).
                float contact = skinWidth + 0.02f, reach = isGrounded ? feetBefore + stepOffset : Mathf.Max(feetBefore + 1e-4f, feet + stepOffset);
                float? ground = null;
                foreach (Collider c in Physics.SceneColliders())
                {
                    if (c.isTrigger || c.transform.IsChildOf(transform)) continue;
                    Bounds b = c.bounds;
                    float top = b.max.y;
                    if (b.min.x > after.max.x || b.max.x < after.min.x || b.min.z > after.max.z || b.max.z < after.min.z) continue;
                    if (top < feet - contact || top > reach) continue;
                    if (ground == null || top > ground.Value) ground = top;
                }
                if (ground.HasValue)
                {
                    grounded = true;
                    flags |= CollisionFlags.Below;
                    if (ground.Value > feet) transform.position += Vector3.up * (ground.Value - feet);
                }
            }
            isGrounded = grounded;
            return flags;
        }
    }

    [System.Flags]
    public enum CollisionFlags { None = 0, Below = 4 }
}
