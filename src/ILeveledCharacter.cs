/// <summary>
/// A character with a level.
/// </summary>
public interface ILeveledCharacter
{
    int Level { get; }
}
