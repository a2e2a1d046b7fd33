/// <summary>
/// The side a character fights on.
/// </summary>
public enum Faction
{
    Neutral,
    Player,
    // Added for the combat rules (RPGUtils): the side that fights the player. Neutral and Player
    // alone could make no two characters enemies.
    Enemy
}
