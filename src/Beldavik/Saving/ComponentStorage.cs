/*
 * Base record for one component's saved state, carrying a SavePass as field 1. protobuf-net uses
 * the include numbers to write and recognise each subtype, so a number must not be reused for
 * another type.
 */
using System;
using ProtoBuf;

namespace Beldavik.Saving
{
    [Serializable]
    [ProtoContract]
    [ProtoInclude(10, typeof(TransformSaveData))]
    [ProtoInclude(20, typeof(ItemContainerSaveData))]
    [ProtoInclude(30, typeof(ItemShopSaveData))]
    [ProtoInclude(40, typeof(DynamicCharacterSpawnSaveData))]
    [ProtoInclude(50, typeof(LockedDoorSaveData))]
    [ProtoInclude(60, typeof(LootItemSaveData))]
    [ProtoInclude(70, typeof(ColliderSaveData))]
    [ProtoInclude(80, typeof(PickupLootSaveData))]
    [ProtoInclude(90, typeof(PickupPlantSaveData))]
    public class ComponentStorage
    {
        [ProtoMember(1)] public SavePass savePass;
    }
}
