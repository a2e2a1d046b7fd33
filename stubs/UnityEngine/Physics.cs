// Stand-in for Unity's Physics: ray queries against the world bounds of the scene's enabled colliders; nothing is simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Tests enabled colliders on active objects. As with Unity's defaults, triggers are hit and a ray starting
    /// inside a collider misses it.</summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = RayHits(ray, maxDistance, layerMask).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>The enabled colliders on the scene's active objects.</summary>
        internal static IEnumerable<Collider> SceneColliders()
        {
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Collider c in go.Components.OfType<Collider>().ToList())
                    if (c.enabled && !c.m_destroyed) yield return c;
            }
        }

        /// <summary>Every collider in the mask that the ray enters within maxDistance, nearest first.</summary>
        static List<RaycastHit> RayHits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero || maxDistance < 0f) return hits;
            foreach (Collider c in SceneColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float distance;
                if (b.Contains(ray.origin) || !b.IntersectRay(ray, out distance) || distance > maxDistance) continue;
                Vector3 point = ray.GetPoint(distance);
                hits.Add(new RaycastHit(c, point, distance));
            }
            return hits.OrderBy(h => h.distance).ToList();
        }
    }
}
