// Stands for CrazyMinnow.SALSA.UMA.CM_UmaSync of the SALSA lip-sync asset: it ties SALSA to a UMA avatar. When told
// the avatar was built it links the Salsa3D on its object (the real one also maps the mouth blend shapes).
using UnityEngine;

namespace CrazyMinnow.SALSA.UMA
{
    public class CM_UmaSync : MonoBehaviour
    {
        public UMADynamicAvatar umaDynamicAvatar;

        /// <summary>Null until CharacterCreated links it, unless set.</summary>
        public Salsa3D salsa3D;

        public void CharacterCreated()
        {
            if (salsa3D == null) salsa3D = GetComponent<Salsa3D>();
        }
    }
}
