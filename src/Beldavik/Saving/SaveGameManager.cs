using System;
using System.Collections.Generic;
using System.IO;

namespace Beldavik.Saving
{
    /// <summary>
    /// The character profiles in the save folder and the save games of the current profile. Profiles
    /// are listed oldest first, save games newest first.
    /// </summary>
    public class SaveGameManager
    {
        private readonly DataSerializer m_serializer;
        private readonly string m_folder;
        private readonly List<CharacterProfile> m_characterProfiles = new List<CharacterProfile>();
        private readonly List<SaveGame> m_saveGames = new List<SaveGame>();
        private CharacterProfile m_currentProfile;

        public SaveGameManager(DataSerializer serializer, string folder)
        {
            m_serializer = serializer;
            m_folder = folder.Replace('\\', '/');
        }

        /// <summary>
        /// The folder holding one sub-folder per character profile.
        /// </summary>
        public string Folder
        {
            get { return m_folder; }
        }

        public int CharacterProfileCount
        {
            get { return m_characterProfiles.Count; }
        }

        /// <summary>
        /// The profile the game saves into. Setting it lists that profile's save games.
        /// </summary>
        public CharacterProfile CurrentProfile
        {
            get { return m_currentProfile; }
            set
            {
                m_currentProfile = value;
                ScanForSaveGames();
            }
        }

        public int SaveGameCount
        {
            get { return m_saveGames.Count; }
        }

        public CharacterProfile GetCharacterProfile(int index)
        {
            return m_characterProfiles[index];
        }

        /// <summary>
        /// Reads the profiles from the save folder. The current profile stays current if it still
        /// exists; otherwise the newest profile becomes current.
        /// </summary>
        public void ScanForCharacterProfiles()
        {
            m_characterProfiles.Clear();
            m_characterProfiles.AddRange(m_serializer.ScanForCharacterProfiles(m_folder));
            m_characterProfiles.Sort();

            CharacterProfile current = null;
            if (m_currentProfile != null)
            {
                current = m_characterProfiles.Find(p => p.UniqueID == m_currentProfile.UniqueID);
            }
            if (current == null && m_characterProfiles.Count > 0)
            {
                current = m_characterProfiles[m_characterProfiles.Count - 1];
            }
            CurrentProfile = current;
        }

        /// <summary>
        /// Creates a profile named "Default" in its own folder and makes it current.
        /// </summary>
        public void CreateDefaultCharacterProfile()
        {
            CharacterProfile profile = new CharacterProfile();
            profile.Title = "Default";
            profile.UniqueID = Guid.NewGuid().ToString("N");
            profile.Path = m_folder + "/" + profile.UniqueID;

            if (m_serializer.Save(profile))
            {
                m_characterProfiles.Add(profile);
                CurrentProfile = profile;
            }
        }

        /// <summary>
        /// Deletes a profile with its folder and every save game in it.
        /// </summary>
        public bool DeleteCharacterProfile(int index)
        {
            CharacterProfile profile = m_characterProfiles[index];
            if (!m_serializer.Delete(profile))
            {
                return false;
            }

            m_characterProfiles.RemoveAt(index);
            if (profile == m_currentProfile)
            {
                CurrentProfile = m_characterProfiles.Count > 0 ? m_characterProfiles[m_characterProfiles.Count - 1] : null;
            }
            return true;
        }

        /// <summary>
        /// Reads the save games of the current profile, newest first.
        /// </summary>
        public void ScanForSaveGames()
        {
            m_saveGames.Clear();
            if (m_currentProfile != null && Directory.Exists(m_currentProfile.Path))
            {
                m_saveGames.AddRange(m_serializer.ScanForSaveGames(m_currentProfile));
                m_saveGames.Sort((a, b) => b.Timestamp.CompareTo(a.Timestamp));
            }
        }

        public SaveGame GetSaveGame(int index)
        {
            return m_saveGames[index];
        }

        /// <summary>
        /// Returns the save game with that unique ID, or null if the current profile has none.
        /// </summary>
        public SaveGame GetSaveGame(string uniqueID)
        {
            return m_saveGames.Find(s => s.UniqueID == uniqueID);
        }

        /// <summary>
        /// Deletes a save game with its screenshot.
        /// </summary>
        public bool DeleteSaveGame(int index)
        {
            SaveGame saveGame = m_saveGames[index];
            if (!m_serializer.Delete(saveGame))
            {
                return false;
            }

            m_saveGames.RemoveAt(index);
            return true;
        }
    }
}
