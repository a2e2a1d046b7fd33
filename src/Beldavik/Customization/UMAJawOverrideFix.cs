/*
 * In every LateUpdate, sets the jaw bone's local position and rotation to fixed values,
 * overwriting whatever animation set that frame.
 */
using UnityEngine;

namespace Beldavik.Customization
{
    public class UMAJawOverrideFix : MonoBehaviour
    {
        public Transform jawBone;
        public Vector3 localPosition;
        public Vector3 eulerAngles;

        void LateUpdate()
        {
            jawBone.localPosition = localPosition;
            jawBone.localRotation = Quaternion.Euler(eulerAngles);
        }
    }
}
