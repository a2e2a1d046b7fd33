// Stands for RootMotion.FinalIK.AimIK of the Final IK asset: the component that holds an aim solver.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class AimIK : MonoBehaviour
    {
        public IKSolverAim solver = new IKSolverAim();
    }
}
