// Stands for RootMotion.FinalIK.IKSolverAim of the Final IK asset: the aim solver's settings, stored and read back;
// nothing is solved here.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolverAim
    {
        /// <summary>How strongly the solver pulls toward its target, 0..1.</summary>
        public float IKPositionWeight = 1f;

        /// <summary>What to aim at.</summary>
        public Transform target;

        /// <summary>The bone that aims.</summary>
        public Transform transform;

        /// <summary>The local axis of that bone that points at the target.</summary>
        public Vector3 axis = Vector3.forward;
    }
}
