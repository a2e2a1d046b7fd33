// Stand-in for PigeonCoopToolkit's Better Trails: the base of the trail components; it keeps whether the trail emits.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class TrailRenderer_Base : MonoBehaviour
    {
        /// <summary>Whether the trail emits new segments.</summary>
        public bool Emit = true;
    }
}
