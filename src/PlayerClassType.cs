/// <summary>
/// The three classes the player can play as.
/// </summary>
public enum PlayerClassType
{
    Warrior,
    Ranger,
    Mage
}
