using System;
using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// Saved state of a LockedDoor. It holds no field of its own until such a component exists; the
    /// subtype tag is fixed in ComponentStorage.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class LockedDoorSaveData : ComponentStorage
    {
    }
}
