// Stands for RAIN.Navigation.Targets.NavigationTarget of the RAIN AI engine: a named place an AI can move to. Plain data.
using UnityEngine;

namespace RAIN.Navigation.Targets
{
    public class NavigationTarget
    {
        public Vector3 Position { get; set; }
    }
}
