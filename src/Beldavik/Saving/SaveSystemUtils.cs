using System;
using System.IO;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// File helpers of the save system: where save files live and how their bytes are read and written.
    /// </summary>
    public static class SaveSystemUtils
    {
        /// <summary>
        /// The extension of save files.
        /// </summary>
        public const string SaveFileExtension = "sav";

        /// <summary>
        /// Returns the folders directly inside a folder, or none if it does not exist.
        /// </summary>
        public static string[] GetAllSubFolders(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetDirectories(folder);
        }

        /// <summary>
        /// Returns the save files directly inside a folder, or none if it does not exist.
        /// </summary>
        public static string[] GetAllSaveFilesInFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetFiles(folder, "*." + SaveFileExtension);
        }

        /// <summary>
        /// Returns the path with its extension replaced by ext (given without the dot).
        /// </summary>
        public static string ChangeExtension(string path, string ext)
        {
            return Path.ChangeExtension(path, ext).Replace('\\', '/');
        }

        /// <summary>
        /// Returns the path of the save file of that type and unique ID in a character profile.
        /// </summary>
        public static string GetSavePath(CharacterProfile profile, SaveGameType type, string uniqueID)
        {
            return profile.Path + "/" + type + "_" + uniqueID + "." + SaveFileExtension;
        }

        /// <summary>
        /// Reads the bytes of a save file and of its screenshot; the screenshot is null when there is none.
        /// </summary>
        public static bool ReadSaveFileBytes(SaveGame saveGame, out byte[] binaryData, out byte[] screenshotData)
        {
            binaryData = null;
            screenshotData = null;
            try
            {
                binaryData = File.ReadAllBytes(saveGame.SavePath);
                if (!string.IsNullOrEmpty(saveGame.ScreenshotPath) && File.Exists(saveGame.ScreenshotPath))
                {
                    screenshotData = File.ReadAllBytes(saveGame.ScreenshotPath);
                }
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogError("Could not read save file: " + saveGame.SavePath);
            }
            return false;
        }

        /// <summary>
        /// Writes the bytes of a save game's file, and its screenshot when there is one.
        /// </summary>
        public static bool WriteSaveFileBytes(SaveGame saveGame, byte[] data, byte[] screenshot)
        {
            return WriteSaveFileBytes(saveGame.SavePath, data, screenshot);
        }

        /// <summary>
        /// Writes the bytes of a save file, and its screenshot beside it as a png when there is one.
        /// </summary>
        public static bool WriteSaveFileBytes(string filename, byte[] data, byte[] screenshot)
        {
            try
            {
                string folder = Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                File.WriteAllBytes(filename, data);
                if (screenshot != null)
                {
                    File.WriteAllBytes(ChangeExtension(filename, "png"), screenshot);
                }
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogError("Could not write save file: " + filename);
            }
            return false;
        }
    }
}
