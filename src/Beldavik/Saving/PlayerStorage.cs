using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// What the game keeps of the player: the class to start in, the class manager's data, the look
    /// of each class, the level and experience, the inventory's gold and slots in page order, and where the player was and whether it was swimming.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class PlayerStorage
    {
        /// <summary>
        /// Why the data was collected. Position and swim state are put back only for a save game.
        /// </summary>
        [ProtoMember(1)] public SavePass savePass;
        [ProtoMember(2)] public PlayerClassType startClass;
        [ProtoMember(3)] public PlayerClassManagerSaveData playerClassManagerSaveData;
        [ProtoMember(4)] public Dictionary<PlayerClassType, CustomizationSaveData> customizations = new Dictionary<PlayerClassType, CustomizationSaveData>();
        [ProtoMember(5)] public Vector3 position;
        [ProtoMember(6)] public Quaternion rotation;
        [ProtoMember(7)] public PlayerSwimmingSaveData swimmingSaveData;
        [ProtoMember(8)] public int level;
        [ProtoMember(9)] public int experience;
        [ProtoMember(10)] public int gold;
        [ProtoMember(11)] public List<ItemStack> usableItems = new List<ItemStack>();
        [ProtoMember(12)] public List<ItemStack> equipableItems = new List<ItemStack>();
    }
}
