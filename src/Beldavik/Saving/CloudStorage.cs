using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// The save game that is kept in step with the cloud: the auto save of the current profile.
    /// Save writes it from the current game state; the cloud save menu matches cloud copies with it
    /// by SaveID.
    /// </summary>
    public class CloudStorage
    {
        /// <summary>
        /// The unique ID of the synced save game, or null while the current profile has none.
        /// </summary>
        public string SaveID
        {
            get
            {
                SaveGame saveGame = SaveSystem.FindSaveGame(SaveGameType.AutoSave);
                return saveGame != null ? saveGame.UniqueID : null;
            }
        }

        /// <summary>
        /// True while the synced save game is being written.
        /// </summary>
        public bool IsSyncing
        { get; private set; }

        /// <summary>
        /// Writes the current game state into the synced save game.
        /// </summary>
        public void Save()
        {
            if (IsSyncing)
            {
                Debug.LogWarning("The cloud save game is already being written.");
                return;
            }

            IsSyncing = true;
            try
            {
                SaveSystem.WriteSaveGame(SaveGameType.AutoSave);
            }
            finally
            {
                IsSyncing = false;
            }
        }
    }
}
