// Stand-in for Unity's ControllerColliderHit: the contact that OnControllerColliderHit receives. The stand-in
// simulates no contacts, so nothing sends one.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        public Collider collider { get; }
    }
}
