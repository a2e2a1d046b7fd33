/// <summary>
/// The two kinds of items: usables stack and are used up, equipables are worn one per slot.
/// </summary>
public enum ItemType
{
    Usable,
    Equipable
}
