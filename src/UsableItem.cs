using UnityEngine;

/// <summary>
/// An item that is used up, such as a potion; the buffs it grants show its icon. Usables stack in
/// the inventory up to maxStackSize. Served by ItemDatabase.
/// </summary>
[System.Serializable]
public class UsableItem
{
    public int id = -1;
    public string name;
    public string displayName;
    public string description;
    public Sprite inventoryIcon;
    public int requiredLevel;
    public int maxStackSize = 1;
    /// <summary>
    /// Quest items stay in the inventory: they can't be put in a container.
    /// </summary>
    public bool isQuestItem;

    /// <summary>
    /// True when the item asks for a character level above the first, so the level is worth
    /// showing.
    /// </summary>
    public bool CanRequireLevel { get { return requiredLevel > 1; } }

    public bool CanBeStoredInContainer { get { return !isQuestItem; } }
}
