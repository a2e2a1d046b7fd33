// Stands for RootMotion.FinalIK.GrounderBipedIK of the Final IK asset: the foot-placement component; only switched on
// and off.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class GrounderBipedIK : MonoBehaviour
    {
    }
}
