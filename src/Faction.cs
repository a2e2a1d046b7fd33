/// <summary>
/// The side a character fights on.
/// </summary>
public enum Faction
{
    Neutral,
    Player
}
