/// <summary>
/// What an equipable item is: a weapon kind, a quiver or a shield. Fists stand for an empty hand.
/// </summary>
public enum EquipableType
{
    Fists,
    Sword,
    Bow,
    Rifle,
    Staff,
    SpellBook,
    Quiver,
    Shield
}
