// Stands for UMA.RaceData of the UMA avatar builder: a race asset (the base body a recipe is built on).
using UnityEngine;

namespace UMA
{
    public class RaceData : ScriptableObject
    {
    }
}
