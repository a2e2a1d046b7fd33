// Stands for UMA.OverlayDataAsset of the UMA avatar builder: an overlay asset (one texture layer on a slot).
using UnityEngine;

namespace UMA
{
    public class OverlayDataAsset : ScriptableObject
    {
    }
}
