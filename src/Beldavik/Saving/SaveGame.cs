using System;

namespace Beldavik.Saving
{
    /// <summary>
    /// A save game on the device: the header of a save file (title, unique ID, time, type and the
    /// game version that wrote it) and where the file and its screenshot are.
    /// </summary>
    public class SaveGame : ISaveGame
    {
        public string Title { get; set; }
        public string UniqueID { get; set; }
        public DateTime Timestamp { get; set; }
        public SaveGameType Type { get; set; }
        public string Version { get; set; }

        public string SavePath { get; set; }
        public string ScreenshotPath { get; set; }
    }
}
