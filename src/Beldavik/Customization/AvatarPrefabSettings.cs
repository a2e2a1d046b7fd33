using UnityEngine;

namespace Beldavik.Customization
{
    /// <summary>
    /// Sits on a class's avatar model and names its attachment points: the bones that weapons and
    /// shields are parented to, and the mouth (where the breath bubbles come out).
    /// </summary>
    public class AvatarPrefabSettings : MonoBehaviour
    {
        public Transform[] weaponSockets;
        public Transform mouthSocket;
    }
}
