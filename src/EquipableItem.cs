using UnityEngine;

/// <summary>
/// An item a player class wears: a weapon, a quiver or a shield. It names the model loaded from
/// Resources, the sockets its model sits in when holstered and when in hand, and the stats it adds
/// to its wearer. Served by ItemDatabase.
/// </summary>
[System.Serializable]
public class EquipableItem
{
    public int id = -1;
    public string name;
    public string displayName;
    public string description;
    public Sprite inventoryIcon;
    public int requiredLevel;
    public string tier;
    public EquipableType type;

    /// <summary>
    /// A passive item (a mage's staff or spell book used only as a focus) is never taken in hand.
    /// </summary>
    public bool isPassive;
    public bool dualWield;
    public bool twoHanded;

    public WeaponSocket primaryHolsterSocket;
    public WeaponSocket secondaryHolsterSocket;
    public WeaponSocket primaryHandSocket;
    public WeaponSocket secondaryHandSocket;

    /// <summary>
    /// Resources path of the item's model prefab.
    /// </summary>
    public string weaponModelPath;

    /// <summary>
    /// Resources path of the projectile prefab of a ranged weapon or a quiver.
    /// </summary>
    public string projectilePrefabPath;

    /// <summary>
    /// Name of the transform on the weapon model the aim IK aims with, and its aiming axis.
    /// </summary>
    public string aimTransform;
    public Vector3 aimAxis;

    /// <summary>
    /// Stats added to the wearer's while the item is worn.
    /// </summary>
    public CharacterStats stats;

    /// <summary>
    /// A real weapon: not the empty hand (Fists), a quiver or a shield.
    /// </summary>
    public bool IsWeapon
    {
        get { return IsMeleeWeapon || IsRangedWeapon; }
    }

    public bool IsMeleeWeapon
    {
        get { return type == EquipableType.Sword; }
    }

    public bool IsRangedWeapon
    {
        get
        {
            return type == EquipableType.Bow || type == EquipableType.Rifle
                || type == EquipableType.Staff || type == EquipableType.SpellBook;
        }
    }
}
