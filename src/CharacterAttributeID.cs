/// <summary>
/// The attributes a player class spends its attribute points on; each raises some stats
/// (see PlayerClass.CalculateStats).
/// </summary>
public enum CharacterAttributeID
{
    Strength,
    Dexterity,
    Intelligence,
    Vitality,
    Wisdom
}
