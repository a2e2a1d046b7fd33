// Stand-in for Unity's RaycastHit: what a Physics query found (point, distance, collider).
namespace UnityEngine
{
    public struct RaycastHit
    {
        Vector3 m_Point;
        float m_Distance;
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Distance = distance;
        }

        public Vector3 point { get { return m_Point; } }
        public float distance { get { return m_Distance; } }
        public Collider collider { get { return m_Collider; } }
    }
}
