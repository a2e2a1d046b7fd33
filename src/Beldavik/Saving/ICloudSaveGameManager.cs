namespace Beldavik.Saving
{
    /// <summary>
    /// The save games of a cloud save service. The list is fetched with Load and kept until Unload;
    /// every call that reaches the cloud returns a task that finishes with its result.
    /// </summary>
    public interface ICloudSaveGameManager
    {
        /// <summary>
        /// True once Load has fetched the list, until Unload.
        /// </summary>
        bool IsLoaded { get; }

        int SaveGameCount { get; }

        /// <summary>
        /// Fetches the list of cloud saves; finishes with false when the cloud cannot be reached.
        /// </summary>
        AsyncTask<bool> Load();

        /// <summary>
        /// Forgets the fetched list.
        /// </summary>
        void Unload();

        CloudSaveGame GetSaveGame(int index);

        /// <summary>
        /// Returns the cloud save with that unique ID, or null if there is none.
        /// </summary>
        CloudSaveGame GetSaveGame(string uniqueID);

        /// <summary>
        /// Uploads a save with its data, replacing the cloud save of the same unique ID.
        /// </summary>
        AsyncTask<bool> AddSaveGame(CloudSaveGame saveGame, byte[] data);

        /// <summary>
        /// Downloads the data of a cloud save; finishes with null on failure.
        /// </summary>
        AsyncTask<byte[]> LoadSaveGame(CloudSaveGame saveGame);

        AsyncTask<bool> DeleteSaveGame(int index);

        /// <summary>
        /// Orders the list newest first.
        /// </summary>
        void SortByDate();
    }
}
