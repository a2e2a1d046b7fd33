using ProtoBuf;

/// <summary>
/// One inventory or container slot: the item's database ID (-1 for an empty slot), its kind and
/// how many there are.
/// </summary>
[System.Serializable]
[ProtoContract]
public struct ItemStack
{
    [ProtoMember(1)] public int id;
    [ProtoMember(2)] public ItemType itemType;
    [ProtoMember(3)] public int stackSize;

    public static readonly ItemStack Empty = new ItemStack { id = -1, itemType = ItemType.Usable, stackSize = 0 };

    public bool IsEmpty { get { return id == -1; } }
}
