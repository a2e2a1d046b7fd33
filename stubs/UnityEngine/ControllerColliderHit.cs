// Stand-in for Unity's ControllerColliderHit: a contact that the host's part builds (stand-in-only constructor) and sends.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        public ControllerColliderHit(CharacterController controller, Collider collider, Vector3 point = default, Vector3 normal = default, Vector3 moveDirection = default, float moveLength = 0f)
        {
            this.controller = controller;
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.moveDirection = moveDirection;
            this.moveLength = moveLength;
        }

        public CharacterController controller { get; }
        public Collider collider { get; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Vector3 moveDirection { get; }
        public float moveLength { get; }
    }
}
