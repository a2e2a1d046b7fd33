// Stand-in for Unity's ControllerColliderHit: the contact that OnControllerColliderHit receives. The stand-in
// simulates no contacts: the host's part builds one with the stand-in-only constructor and sends it.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        public ControllerColliderHit(Collider collider) { this.collider = collider; }

        public Collider collider { get; }
    }
}
