using UnityEngine;

/// <summary>
/// The mount a player class can summon: the Resources path of the horse prefab that
/// HorseManager.SummonHorse loads. A class without a mount has none assigned.
/// </summary>
public class PlayerMount : ScriptableObject
{
    /// <summary>
    /// Path of the mount's prefab under Resources.
    /// </summary>
    public string mountPrefabPath;
}
