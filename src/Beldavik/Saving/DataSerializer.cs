/*
 * Reads and writes save-game files, a standalone data file, and character profile folders on disk,
 * while subclasses supply the byte encoding of the state and the save header. A save-game file
 * holds the subclass's format ID bytes, one version byte, the header from WriteSaveGameHeader, and
 * then the serialized SaveState. Load checks the first two parts, reads an Int32 and skips that
 * many bytes to reach the state. Each profile lives in its own folder as CharacterProfile.xml. The
 * public methods catch exceptions, log them through Unity and report failure as false or null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;

namespace Beldavik.Saving
{
    public abstract class DataSerializer
    {
        #region MethodsToOverride

        /// <summary>
        /// Magic bytes at the start of every save-game file. CheckFileFormat reads back exactly
        /// this many bytes, so the length of this array fixes where the version byte sits.
        /// </summary>
        protected abstract byte[] FormatID { get; }
        /// <summary>
        /// Stored right after the ID. A file whose byte differs from this value is rejected by Load
        /// and left out by ScanForSaveGames.
        /// </summary>
        protected abstract byte FormatVersion { get; }

        /// <summary>
        /// For save games this is called with the stream already past the format bytes and header,
        /// so implementations write from the current position.
        /// </summary>
        protected abstract void Serialize(Stream stream, SaveState saveState);
        protected abstract void Serialize(Stream stream, DataStorage saveData);

        /// <summary>
        /// Load calls this with the stream past the header and returns the out value, so leaving it
        /// null reads as a failed load.
        /// </summary>
        protected abstract void Deserialize(Stream stream, out SaveState saveState);
        protected abstract void Deserialize(Stream stream, out DataStorage saveData);

        /// <summary>
        /// Runs right after the format bytes. Load reads an Int32 at this point and skips that many
        /// bytes to reach the state, so the header has to open with the length of what follows it.
        /// </summary>
        protected abstract void WriteSaveGameHeader(BinaryWriter writer, SaveGame saveGame);
        /// <summary>
        /// ScanForSaveGames calls this right after the format check, at the same position where the
        /// writer started. Returning null has the file skipped.
        /// </summary>
        protected abstract SaveGame ReadSaveGameHeader(BinaryReader reader);

        #endregion

        #region Public Methods

        public bool Save(SaveGame saveGame, SaveState saveState)
        {
            try
            {
                // FileMode.Create replaces any existing file at the path, truncating it before
                // anything is written.
                using (Stream stream = File.Open(saveGame.SavePath, FileMode.Create))
                {
                    BinaryWriter writer = new BinaryWriter(stream);

                    // The order is format bytes, then header, then state, which matches what Load
                    // and ScanForSaveGames read back.
                    WriteFileFormat(writer);
                    WriteSaveGameHeader(writer, saveGame);

                    this.Serialize(stream, saveState);
                }
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogError("Could not serialize SaveState at path: " + saveGame.SavePath);
            }
            return false;
        }

        /// <summary>
        /// Unlike save games, this file gets no format ID, version or header, and Load(string)
        /// reads it back without any check.
        /// </summary>
        public bool Save(string filename, DataStorage saveData)
        {
            try
            {
                using (Stream stream = File.Open(filename, FileMode.Create))
                {
                    this.Serialize(stream, saveData);
                }
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogError("Could not serialize SaveState at path: " + filename);
            }
            return false;
        }

        public SaveState Load(SaveGame saveGame)
        {
            try
            {
                SaveState saveState = null;

                // A missing file is logged as a warning and yields null, the same result as a
                // format mismatch or an exception.
                if (File.Exists(saveGame.SavePath))
                {
                    using (Stream stream = File.OpenRead(saveGame.SavePath))
                    {
                        BinaryReader reader = new BinaryReader(stream);

                        // On a mismatch nothing is deserialized and saveState stays null.
                        if (CheckFileFormat(reader))
                        {
                            // Example: with a 4-byte ID the Int32 occupies bytes 5 to 8. If it
                            // reads 120, the state begins at byte 9 + 120 = 129.
                            int headerOffset = reader.ReadInt32();

                            stream.Position += headerOffset;

                            Deserialize(stream, out saveState);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Save path doesn't exist: " + saveGame.SavePath);
                }

                return saveState;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return null;
        }

        public DataStorage Load(string filename)
        {
            try
            {
                DataStorage saveData = null;

                if (File.Exists(filename))
                {
                    using (Stream stream = File.OpenRead(filename))
                    {
                        Deserialize(stream, out saveData);
                    }
                }
                else
                {
                    Debug.LogWarning("Save path doesn't exist: " + filename);
                }

                return saveData;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return null;
        }

        /// <summary>
        /// Creates the profile folder if needed and writes CharacterProfile.xml inside it,
        /// replacing any earlier file. A null Path throws inside the try, so it is logged and
        /// returns false.
        /// </summary>
        public bool Save(CharacterProfile characterProfile)
        {
            try
            {
                if (!Directory.Exists(characterProfile.Path))
                {
                    Directory.CreateDirectory(characterProfile.Path);
                }
                
                string path = characterProfile.Path + "/" + "CharacterProfile.xml";
                WriteCharacterProfile(path, characterProfile);

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogError("Could not save character profile at path: " + characterProfile.Path);
            }
            return false;
        }

        /// <summary>
        /// Returns true for any non-null save even when neither file existed. Only a null argument
        /// or a thrown exception gives false.
        /// </summary>
        public bool Delete(SaveGame saveGame)
        {
            try
            {
                if (saveGame != null)
                {
                    if (File.Exists(saveGame.SavePath))
                    {
                        File.Delete(saveGame.SavePath);
                    }
                    // The screenshot is removed along with the save, using the path that
                    // ScanForSaveGames derived.
                    if (File.Exists(saveGame.ScreenshotPath))
                    {
                        File.Delete(saveGame.ScreenshotPath);
                    }
                    return true;
                }
                
                return false;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Deletes the whole profile folder recursively, including any saves and screenshots stored
        /// in it.
        /// </summary>
        public bool Delete(CharacterProfile characterProfile)
        {
            try
            {
                if (characterProfile != null)
                {
                    if (Directory.Exists(characterProfile.Path))
                    {
                        Directory.Delete(characterProfile.Path, true);
                    }
                    return true;
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Returns a list containing the character profiles found in the specified folder
        /// </summary>
        public List<CharacterProfile> ScanForCharacterProfiles(string folder)
        {
            // Each subfolder is treated as a candidate profile. Folders without a readable
            // CharacterProfile.xml are skipped without a log message.
            string[] characterProfileFolders = SaveSystemUtils.GetAllSubFolders(folder);

            List<CharacterProfile> localCollector = new List<CharacterProfile>();
            foreach (string characterProfileFolder in characterProfileFolders)
            {
                string path = characterProfileFolder.Replace('\\', '/') + "/" + "CharacterProfile.xml";

                if (File.Exists(path))
                {
                    CharacterProfile newCharacterProfile = ReadCharacterProfile(path);

                    if (newCharacterProfile != null)
                    {
                        // Path comes from the folder where the file was found, not from the XML,
                        // so a moved folder still resolves. Separators are normalised to forward
                        // slashes.
                        newCharacterProfile.Path = characterProfileFolder.Replace('\\', '/');
                        localCollector.Add(newCharacterProfile);
                    }
                }
            }
            return localCollector;
        }

        /// <summary>
        /// Returns a list containing the savegames found at the specified path
        /// </summary>
        public List<SaveGame> ScanForSaveGames(CharacterProfile characterProfile)
        {
            // Each file is opened in its own try, so one unreadable file is logged and the scan
            // continues.
            string[] saveFiles = SaveSystemUtils.GetAllSaveFilesInFolder(characterProfile.Path);

            List<SaveGame> localCollector = new List<SaveGame>();
            foreach (string saveFile in saveFiles)
            {
                try
                {
                    using (Stream stream = File.OpenRead(saveFile))
                    {
                        BinaryReader reader = new BinaryReader(stream);

                        // Files with another ID or version are skipped without a log message.
                        if (CheckFileFormat(reader))
                        {
                            SaveGame saveGame = ReadSaveGameHeader(reader);

                            if (saveGame != null)
                            {
                                saveGame.SavePath = saveFile.Replace('\\', '/');
                                // The screenshot path is the save path with its extension changed
                                // to png, whether or not that file exists.
                                saveGame.ScreenshotPath = SaveSystemUtils.ChangeExtension(saveGame.SavePath, "png");
                                localCollector.Add(saveGame);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
            return localCollector;
        }

        /// <summary>
        /// Writes a characterProfile to a path as xml
        /// </summary>
        private void WriteCharacterProfile(string filename, CharacterProfile characterProfile)
        {
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            // UTF8Encoding(true) writes a byte order mark, and Indent puts each element on its own
            // line.
            xmlWriterSettings.Encoding = new System.Text.UTF8Encoding(true);
            xmlWriterSettings.Indent = true;
            
            using (XmlWriter writer = XmlWriter.Create(filename, xmlWriterSettings))
            {
                // Passing true marks the document as standalone in the XML declaration.
                writer.WriteStartDocument(true);
                writer.WriteStartElement("CharacterProfile");

                writer.WriteStartElement("Title");
                writer.WriteValue(characterProfile.Title);
                writer.WriteEndElement();

                writer.WriteStartElement("UniqueID");
                writer.WriteValue(characterProfile.UniqueID);
                writer.WriteEndElement();

                writer.WriteStartElement("CreationDate");
                // The timestamp is stored as DateTime.ToString() text in the current culture's
                // format, and ReadCharacterProfile parses it back with DateTime.TryParse.
                writer.WriteValue(characterProfile.Timestamp.ToString());
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Reads a character profile from a path as xml.
        /// </summary>
        private CharacterProfile ReadCharacterProfile(string filename)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                document.XmlResolver = null;
                document.Load(filename);

                XmlNode characterProfileNode = document.SelectSingleNode("CharacterProfile");
                if (characterProfileNode != null)
                {
                    XmlNode titleNode = characterProfileNode.SelectSingleNode("Title");
                    XmlNode uniqueIDNode = characterProfileNode.SelectSingleNode("UniqueID");
                    XmlNode timestampNode = characterProfileNode.SelectSingleNode("CreationDate");

                    // Title and UniqueID are required. A missing or empty value for either makes
                    // the method return null, and no profile is built.
                    if (titleNode != null && uniqueIDNode != null)
                    {
                        string title = titleNode.InnerText;
                        string uniqueID = uniqueIDNode.InnerText;
                        string timestamp = timestampNode?.InnerText;

                        DateTime timestampValue = DateTime.Now;

                        if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(uniqueID))
                        {
                            CharacterProfile profile = new CharacterProfile();
                            profile.Title = title;
                            profile.UniqueID = uniqueID;
                            profile.Timestamp = DateTime.Now;

                            // A missing or unparseable CreationDate leaves the time of reading as
                            // the timestamp, so such a profile sorts as the newest.
                            if (DateTime.TryParse(timestamp, out timestampValue))
                            {
                                profile.Timestamp = timestampValue;
                            }
               
                            return profile;
                        }
                    }
                }
                return null;
            }
            catch
            {
                // Any load or parse error, such as malformed XML, is swallowed and treated as no
                // profile.
                return null;
            }
        }

        /// <summary>
        /// Writes the FormatID and FormatVersion to the save file.
        /// </summary>
        /// <param name="writer">A stream writer</param>
        private void WriteFileFormat(BinaryWriter writer)
        {
            writer.Write(this.FormatID);
            writer.Write(this.FormatVersion);
        }

        /// <summary>
        /// Checks the FileFormat.
        /// </summary>
        /// <param name="reader">A stream reader</param>
        private bool CheckFileFormat(BinaryReader reader)
        {
            // Example: with a 3-byte ID, bytes 0 to 2 are compared to FormatID and byte 3 is the
            // version. The version is checked first, then each ID byte.
            byte[] id = reader.ReadBytes(this.FormatID.Length);
            byte version = reader.ReadByte();

            if (version != this.FormatVersion)
            {
                return false;
            }

            for (int i = 0; i < id.Length; i++)
            {
                if (id[i] != this.FormatID[i])
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
