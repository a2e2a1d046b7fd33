using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// The game state in a save game: the player's storage, the scene the player was in, the state of
    /// every saved scene object and the global key/value state.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class SaveState
    {
        [ProtoMember(1)] public PlayerStorage playerStorage;
        [ProtoMember(2)] public string sceneName;

        /// <summary>
        /// The state of each saved scene object, keyed by "scene name/unique ID".
        /// </summary>
        [ProtoMember(3)] public Dictionary<string, GameObjectStorage> objects = new Dictionary<string, GameObjectStorage>();

        [ProtoMember(4)] public DataStorage globalState;
    }
}
