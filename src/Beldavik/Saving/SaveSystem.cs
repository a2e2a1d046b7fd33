using System;
using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// The game's save system. Quick saves, checkpoints and auto saves are written into the current
    /// character profile, one save game of each kind, under Application.persistentDataPath/Saves.
    /// Loading one restores the global state, loads the saved scene, and lets the scene's data
    /// collectors and the player's PlayerDataCollector put their objects back. PreserveData and
    /// RestoreData carry the player and the scene objects across a scene load in memory.
    /// </summary>
    public static class SaveSystem
    {
        #region Variables

        private static readonly DataSerializer m_serializer = new ProtobufDataSerializer();
        private static SaveGameManager m_saveGameManager;
        private static readonly CloudStorage m_cloudStorage = new CloudStorage();
        private static readonly SaveSession m_session = new SaveSession();
        private static DataStorage m_globalState = new DataStorage();
        private static readonly DataStorage m_tempState = new DataStorage();

        #endregion

        #region Public Properties

        /// <summary>
        /// The character profiles and save games in the save folder, scanned on first use.
        /// </summary>
        public static SaveGameManager SaveGameManager
        {
            get
            {
                string folder = SaveFolder;
                if (m_saveGameManager == null || m_saveGameManager.Folder != folder)
                {
                    m_saveGameManager = new SaveGameManager(m_serializer, folder);
                    m_saveGameManager.ScanForCharacterProfiles();
                }
                return m_saveGameManager;
            }
        }

        public static CloudStorage CloudStorage
        {
            get { return m_cloudStorage; }
        }

        /// <summary>
        /// Set when the game state changed in a way that must not be lost (e.g. a purchase); cleared
        /// when the next auto save has been written.
        /// </summary>
        public static bool IsAutoSaveRequired
        { get; set; }

        public static SaveSession Session
        {
            get { return m_session; }
        }

        /// <summary>
        /// Key/value state that is written into save games and comes back when one is loaded.
        /// </summary>
        public static IDataStorage GlobalState
        {
            get { return m_globalState; }
        }

        /// <summary>
        /// Key/value state kept in memory only, across scene loads (e.g. where to spawn after fast travel).
        /// </summary>
        public static IDataStorage TempState
        {
            get { return m_tempState; }
        }

        #endregion

        #region Public Methods

        public static void QuickSave()
        {
            WriteSaveGame(SaveGameType.QuickSave);
        }

        public static void QuickLoad()
        {
            SaveGame saveGame = FindSaveGame(SaveGameType.QuickSave);
            if (saveGame == null)
            {
                Debug.LogWarning("There is no quick save to load.");
                return;
            }
            LoadSaveGame(saveGame);
        }

        public static void SaveCheckpoint()
        {
            WriteSaveGame(SaveGameType.Checkpoint);
        }

        /// <summary>
        /// Keeps the player and the objects of the current scene in memory before another scene is
        /// loaded.
        /// </summary>
        public static void PreserveData()
        {
            PlayerStorage playerStorage = CollectPlayer(SavePass.SceneTransition);
            if (playerStorage != null)
            {
                m_session.playerStorage = playerStorage;
            }
            CollectSceneObjects(SavePass.SceneTransition);
        }

        /// <summary>
        /// Gives a player that has just been created what the session keeps of the player. Position
        /// and swim state come back only from a loaded save game, and only once.
        /// </summary>
        public static void RestoreData(PlayerDataCollector playerDataCollector)
        {
            if (playerDataCollector == null)
            {
                return;
            }

            PlayerStorage playerStorage = m_session.playerStorage;
            playerDataCollector.RestoreData(playerStorage);

            if (playerStorage != null)
            {
                playerStorage.savePass = SavePass.SceneTransition;
            }
        }

        /// <summary>
        /// Puts back the state the session holds for a serializer of the current scene, if any.
        /// Called by the data collectors.
        /// </summary>
        internal static void LoadObjectState(GameObjectSerializer serializer)
        {
            GameObjectStorage storage = null;
            if (m_session.Objects.TryGetValue(GetObjectKey(CurrentSceneName, serializer.ID), out storage))
            {
                serializer.Load(storage);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the save game of that type in the current profile, or null.
        /// </summary>
        internal static SaveGame FindSaveGame(SaveGameType type)
        {
            SaveGameManager manager = SaveGameManager;
            for (int i = 0; i < manager.SaveGameCount; i++)
            {
                if (manager.GetSaveGame(i).Type == type)
                {
                    return manager.GetSaveGame(i);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the current game state into the current profile's save game of that type,
        /// creating a default profile if there is none.
        /// </summary>
        internal static bool WriteSaveGame(SaveGameType type)
        {
            SaveGameManager manager = SaveGameManager;
            if (manager.CurrentProfile == null)
            {
                manager.CreateDefaultCharacterProfile();
                if (manager.CurrentProfile == null)
                {
                    Debug.LogError("Could not create a character profile to save the game into.");
                    return false;
                }
            }

            SaveGame saveGame = FindSaveGame(type);
            if (saveGame == null)
            {
                saveGame = new SaveGame();
                saveGame.Type = type;
                saveGame.UniqueID = Guid.NewGuid().ToString("N");
                saveGame.SavePath = SaveSystemUtils.GetSavePath(manager.CurrentProfile, type, saveGame.UniqueID);
                saveGame.ScreenshotPath = SaveSystemUtils.ChangeExtension(saveGame.SavePath, "png");
            }
            saveGame.Title = GetTitle(type) + " - " + CurrentSceneName;
            saveGame.Timestamp = DateTime.Now;
            saveGame.Version = Application.version;

            if (!m_serializer.Save(saveGame, CaptureSaveState()))
            {
                return false;
            }

            if (type == SaveGameType.AutoSave)
            {
                IsAutoSaveRequired = false;
            }

            manager.ScanForSaveGames();
            Debug.Log("Game saved: " + saveGame.Title);
            return true;
        }

        #endregion

        #region Private Methods

        private static string SaveFolder
        {
            get { return Application.persistentDataPath.Replace('\\', '/') + "/Saves"; }
        }

        private static string CurrentSceneName
        {
            get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
        }

        private static string GetObjectKey(string sceneName, string id)
        {
            return sceneName + "/" + id;
        }

        private static string GetTitle(SaveGameType type)
        {
            switch (type)
            {
                case SaveGameType.QuickSave: return "Quick Save";
                case SaveGameType.Checkpoint: return "Checkpoint";
                default: return "Auto Save";
            }
        }

        private static SaveState CaptureSaveState()
        {
            SaveState saveState = new SaveState();
            saveState.sceneName = CurrentSceneName;
            saveState.playerStorage = CollectPlayer(SavePass.SaveGame) ?? m_session.playerStorage;

            CollectSceneObjects(SavePass.SaveGame);
            saveState.objects = new Dictionary<string, GameObjectStorage>(m_session.Objects);
            saveState.globalState = m_globalState;
            return saveState;
        }

        /// <summary>
        /// Returns a new storage of the scene's player, keeping the looks the session holds, or null
        /// when there is no player.
        /// </summary>
        private static PlayerStorage CollectPlayer(SavePass savePass)
        {
            PlayerDataCollector playerDataCollector = UnityEngine.Object.FindObjectOfType<PlayerDataCollector>();
            if (playerDataCollector == null)
            {
                return null;
            }

            PlayerStorage playerStorage = new PlayerStorage();
            if (m_session.playerStorage != null)
            {
                playerStorage.customizations = new Dictionary<PlayerClassType, CustomizationSaveData>(m_session.playerStorage.customizations);
            }
            playerDataCollector.Save(playerStorage, savePass);
            return playerStorage;
        }

        /// <summary>
        /// Stores the state of every registered serializer of the current scene in the session.
        /// </summary>
        private static void CollectSceneObjects(SavePass savePass)
        {
            string sceneName = CurrentSceneName;
            List<GameObjectSerializer> serializers = new List<GameObjectSerializer>();

            foreach (SceneDataCollector collector in UnityEngine.Object.FindObjectsOfType<SceneDataCollector>())
            {
                serializers.AddRange(collector.Serializers);
            }
            foreach (RuntimeDataCollector collector in UnityEngine.Object.FindObjectsOfType<RuntimeDataCollector>())
            {
                serializers.AddRange(collector.Serializers);
            }

            foreach (GameObjectSerializer serializer in serializers)
            {
                if (serializer != null)
                {
                    m_session.Objects[GetObjectKey(sceneName, serializer.ID)] = serializer.Save(savePass);
                }
            }
        }

        /// <summary>
        /// Reads a save game and loads its scene; the state comes back as the scene starts.
        /// </summary>
        private static bool LoadSaveGame(SaveGame saveGame)
        {
            SaveState saveState = m_serializer.Load(saveGame);
            if (saveState == null || string.IsNullOrEmpty(saveState.sceneName))
            {
                Debug.LogError("Could not load the save game: " + saveGame.SavePath);
                return false;
            }

            m_session.playerStorage = saveState.playerStorage;
            m_session.Objects = saveState.objects;
            m_globalState = saveState.globalState ?? new DataStorage();
            if (m_session.playerStorage != null)
            {
                m_session.playerStorage.savePass = SavePass.SaveGame;
            }

            Debug.Log("Loading game: " + saveGame.Title);
            return Beldavik.SceneManagement.SceneManager.LoadSceneAsync(saveState.sceneName) != null;
        }

        #endregion
    }
}
