using System;
using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// Saved state of a PickupLoot. It holds no field of its own until such a component exists; the
    /// subtype tag is fixed in ComponentStorage.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class PickupLootSaveData : ComponentStorage
    {
    }
}
