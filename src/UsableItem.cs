using UnityEngine;

/// <summary>
/// An item that is used up, such as a potion; the buffs it grants show its icon.
/// </summary>
[System.Serializable]
public class UsableItem
{
    public Sprite inventoryIcon;
}
