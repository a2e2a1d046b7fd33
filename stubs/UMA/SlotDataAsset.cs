// Stands for UMA.SlotDataAsset of the UMA avatar builder: a slot asset (one mesh part of a body).
using UnityEngine;

namespace UMA
{
    public class SlotDataAsset : ScriptableObject
    {
    }
}
