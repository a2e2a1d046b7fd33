using System;

namespace Beldavik.Saving
{
    /// <summary>
    /// A save game in the cloud: the header of the uploaded save file and its screenshot. The save
    /// data itself stays in the cloud until it is downloaded.
    /// </summary>
    public class CloudSaveGame : ISaveGame
    {
        public string Title { get; set; }
        public string UniqueID { get; set; }
        public DateTime Timestamp { get; set; }
        public SaveGameType Type { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// The png bytes of the save's screenshot, or null when it has none.
        /// </summary>
        public byte[] Screenshot { get; set; }
    }
}
