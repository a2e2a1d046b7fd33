using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// The save game that is kept in step with the cloud: the auto save of the current profile.
    /// Save writes it from the current game state and uploads it; the cloud save menu matches cloud
    /// copies with it by SaveID.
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
        /// True while the synced save game is being written or uploaded.
        /// </summary>
        public bool IsSyncing
        { get; private set; }

        /// <summary>
        /// Writes the current game state into the synced save game and, while signed in, uploads it
        /// with its screenshot to the cloud.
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

            SaveGame saveGame = SaveSystem.FindSaveGame(SaveGameType.AutoSave);
            byte[] data;
            byte[] screenshot;
            if (saveGame != null && GooglePlayService.IsConnected
                && SaveSystemUtils.ReadSaveFileBytes(saveGame, out data, out screenshot))
            {
                var cloudSave = new CloudSaveGame
                {
                    UniqueID = saveGame.UniqueID,
                    Type = saveGame.Type,
                    Title = saveGame.Title,
                    Timestamp = saveGame.Timestamp,
                    Version = saveGame.Version,
                    Screenshot = screenshot
                };
                IsSyncing = true;
                AsyncTask<bool> upload = GooglePlayService.CloudSave.SaveGameManager.AddSaveGame(cloudSave, data);
                if (upload.IsRunning)
                    upload.Finished += task => IsSyncing = false;
                else
                    IsSyncing = false;
            }
        }
    }
}
