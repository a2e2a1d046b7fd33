// Stands for RootMotion.FinalIK.BipedIK of the Final IK asset: the biped limb IK component; only switched on and off.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class BipedIK : MonoBehaviour
    {
    }
}
