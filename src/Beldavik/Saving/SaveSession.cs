using System.Collections.Generic;

namespace Beldavik.Saving
{
    /// <summary>
    /// The game being played: the player's storage (from character creation, a loaded save game or
    /// the scene the player left) and the last known state of the objects of every visited scene.
    /// </summary>
    public class SaveSession
    {
        /// <summary>
        /// What the next player that wakes up takes over, or null for a new player.
        /// </summary>
        public PlayerStorage playerStorage;

        private Dictionary<string, GameObjectStorage> m_objects = new Dictionary<string, GameObjectStorage>();

        /// <summary>
        /// Keeps the look chosen for a class; a new player storage is made if there is none.
        /// </summary>
        public void SetCustomization(PlayerClassType playerClass, CustomizationSaveData customization)
        {
            if (playerStorage == null)
            {
                playerStorage = new PlayerStorage();
            }
            playerStorage.customizations[playerClass] = customization;
        }

        /// <summary>
        /// The state of the scene objects, keyed by scene name and unique ID.
        /// </summary>
        internal Dictionary<string, GameObjectStorage> Objects
        {
            get { return m_objects; }
            set { m_objects = value ?? new Dictionary<string, GameObjectStorage>(); }
        }
    }
}
