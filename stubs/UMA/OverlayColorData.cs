// Stands for UMA.OverlayColorData of the UMA avatar builder: the colour an overlay is tinted with.
using UnityEngine;

namespace UMA
{
    public class OverlayColorData
    {
        public Color color = Color.white;
    }
}
