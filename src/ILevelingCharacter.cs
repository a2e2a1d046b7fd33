using UnityEngine.Events;

/// <summary>
/// A character that gains experience and levels; the XP bar and the level-up prompt listen to it.
/// </summary>
public interface ILevelingCharacter
{
    event UnityAction<ILevelingCharacter> LeveledUp;
    event UnityAction<ILevelingCharacter> XPChanged;

    int Experience { get; }

    /// <summary>
    /// Total experience at which the current level was reached.
    /// </summary>
    int PreviousLevelExperience { get; }

    /// <summary>
    /// Total experience needed for the next level.
    /// </summary>
    int NextLevelExperience { get; }
}
