// Stand-in for Google Play saved games: the cloud saves of the signed-in account, kept in the folder CloudSaves
// under Application.persistentDataPath.
using Beldavik.Saving;
using UnityEngine;

public class GoogleCloudSave
{
    private GoogleCloudSaveGameManager m_saveGameManager;

    /// <summary>
    /// The cloud saves of the current data folder.
    /// </summary>
    public ICloudSaveGameManager SaveGameManager
    {
        get
        {
            string folder = Application.persistentDataPath.Replace('\\', '/') + "/CloudSaves";
            if (m_saveGameManager == null || m_saveGameManager.Folder != folder)
            {
                m_saveGameManager = new GoogleCloudSaveGameManager(folder);
            }
            return m_saveGameManager;
        }
    }
}
