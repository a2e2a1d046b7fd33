// Stand-in for the Google Play saved-games client: each cloud save is a file of save data (<id>.sav), its header
// (<id>.meta) and its screenshot (<id>.png) in one folder. Every call answers at once, and fails while the player
// is not signed in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Beldavik;
using Beldavik.Saving;
using UnityEngine;

public class GoogleCloudSaveGameManager : ICloudSaveGameManager
{
    private readonly string m_folder;
    private readonly List<CloudSaveGame> m_saveGames = new List<CloudSaveGame>();

    public GoogleCloudSaveGameManager(string folder)
    {
        m_folder = folder;
    }

    public string Folder
    {
        get { return m_folder; }
    }

    public bool IsLoaded { get; private set; }

    public int SaveGameCount
    {
        get { return m_saveGames.Count; }
    }

    public AsyncTask<bool> Load()
    {
        if (!CanReachCloud("list the cloud saves"))
        {
            return Finished(false);
        }

        m_saveGames.Clear();
        try
        {
            if (Directory.Exists(m_folder))
            {
                foreach (string metaPath in Directory.GetFiles(m_folder, "*.meta"))
                {
                    m_saveGames.Add(ReadMeta(metaPath));
                }
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
            m_saveGames.Clear();
            return Finished(false);
        }

        SortByDate();
        IsLoaded = true;
        return Finished(true);
    }

    public void Unload()
    {
        m_saveGames.Clear();
        IsLoaded = false;
    }

    public CloudSaveGame GetSaveGame(int index)
    {
        return m_saveGames[index];
    }

    public CloudSaveGame GetSaveGame(string uniqueID)
    {
        return m_saveGames.Find(s => s.UniqueID == uniqueID);
    }

    public AsyncTask<bool> AddSaveGame(CloudSaveGame saveGame, byte[] data)
    {
        if (!CanReachCloud("upload " + saveGame.UniqueID))
        {
            return Finished(false);
        }

        try
        {
            Directory.CreateDirectory(m_folder);
            File.WriteAllBytes(PathOf(saveGame.UniqueID, "sav"), data);
            WriteMeta(saveGame);
            string screenshotPath = PathOf(saveGame.UniqueID, "png");
            if (saveGame.Screenshot != null)
            {
                File.WriteAllBytes(screenshotPath, saveGame.Screenshot);
            }
            else if (File.Exists(screenshotPath))
            {
                File.Delete(screenshotPath);
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
            return Finished(false);
        }

        m_saveGames.RemoveAll(s => s.UniqueID == saveGame.UniqueID);
        m_saveGames.Add(saveGame);
        return Finished(true);
    }

    public AsyncTask<byte[]> LoadSaveGame(CloudSaveGame saveGame)
    {
        if (!CanReachCloud("download " + saveGame.UniqueID))
        {
            return Finished<byte[]>(null);
        }

        try
        {
            return Finished(File.ReadAllBytes(PathOf(saveGame.UniqueID, "sav")));
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
            return Finished<byte[]>(null);
        }
    }

    public AsyncTask<bool> DeleteSaveGame(int index)
    {
        if (index < 0 || index >= m_saveGames.Count || !CanReachCloud("delete a cloud save"))
        {
            return Finished(false);
        }

        string uniqueID = m_saveGames[index].UniqueID;
        try
        {
            foreach (string extension in new[] { "sav", "meta", "png" })
            {
                if (File.Exists(PathOf(uniqueID, extension)))
                {
                    File.Delete(PathOf(uniqueID, extension));
                }
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
            return Finished(false);
        }

        m_saveGames.RemoveAt(index);
        return Finished(true);
    }

    public void SortByDate()
    {
        m_saveGames.Sort((a, b) => b.Timestamp.CompareTo(a.Timestamp));
    }

    private bool CanReachCloud(string what)
    {
        if (!GooglePlayService.IsConnected)
        {
            Debug.LogWarning("Google Play: cannot " + what + ", not signed in.");
        }
        return GooglePlayService.IsConnected;
    }

    private string PathOf(string uniqueID, string extension)
    {
        return m_folder + "/" + uniqueID + "." + extension;
    }

    private void WriteMeta(CloudSaveGame saveGame)
    {
        using (BinaryWriter writer = new BinaryWriter(File.Open(PathOf(saveGame.UniqueID, "meta"), FileMode.Create), Encoding.UTF8))
        {
            writer.Write(saveGame.UniqueID);
            writer.Write(saveGame.Title ?? string.Empty);
            writer.Write(saveGame.Timestamp.ToBinary());
            writer.Write((int)saveGame.Type);
            writer.Write(saveGame.Version ?? string.Empty);
        }
    }

    private CloudSaveGame ReadMeta(string metaPath)
    {
        using (BinaryReader reader = new BinaryReader(File.OpenRead(metaPath), Encoding.UTF8))
        {
            CloudSaveGame saveGame = new CloudSaveGame();
            saveGame.UniqueID = reader.ReadString();
            saveGame.Title = reader.ReadString();
            saveGame.Timestamp = DateTime.FromBinary(reader.ReadInt64());
            saveGame.Type = (SaveGameType)reader.ReadInt32();
            saveGame.Version = reader.ReadString();
            string screenshotPath = PathOf(saveGame.UniqueID, "png");
            saveGame.Screenshot = File.Exists(screenshotPath) ? File.ReadAllBytes(screenshotPath) : null;
            return saveGame;
        }
    }

    /// <summary>
    /// The Google Play saved-games service replies through callbacks after a network round trip.
    /// This helper instead returns a task that is already finished, so code that reacts to a reply
    /// arriving after the call has returned is not exercised by this stub.
    /// </summary>
    private static AsyncTask<T> Finished<T>(T value)
    {
        AsyncTask<T> task = new AsyncTask<T>();
        task.Finish(value);
        return task;
    }
}
