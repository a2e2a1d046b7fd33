using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// What the class manager saves: which classes are unlocked and, per class, its health, energy,
/// attribute points and attributes, worn items, running buffs and skill ranks. Tags may not
/// change.
/// </summary>
[ProtoContract]
public class PlayerClassManagerSaveData
{
    [ProtoMember(1)] public bool isWarriorUnlocked;
    [ProtoMember(2)] public bool isRangerUnlocked;
    [ProtoMember(3)] public bool isMageUnlocked;
    [ProtoMember(4)] public ClassData warrior;
    [ProtoMember(5)] public ClassData ranger;
    [ProtoMember(6)] public ClassData mage;

    /// <summary>
    /// One class's saved state. Item IDs are ItemDatabase IDs, -1 for none; attributes are in
    /// CharacterAttributeID order and skill ranks in the order of the class's skills.
    /// </summary>
    [ProtoContract]
    public class ClassData
    {
        [ProtoMember(1)] public int health;
        [ProtoMember(2)] public int energy;
        [ProtoMember(3)] public int attributePoints;
        [ProtoMember(4)] public List<int> attributes = new List<int>();
        [ProtoMember(5, IsRequired = true)] public int weaponItemID = -1;
        [ProtoMember(6, IsRequired = true)] public int quickSwapWeaponItemID = -1;
        [ProtoMember(7, IsRequired = true)] public int shieldItemID = -1;
        [ProtoMember(8)] public List<Buff> buffs = new List<Buff>();
        [ProtoMember(9)] public List<int> skillRanks = new List<int>();
    }
}
