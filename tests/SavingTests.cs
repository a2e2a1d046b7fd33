/*
 * Exercises the save system end to end against a fresh engine per test. Each test gets its own
 * temp data folder, published through GAME_DATA_PATH, and a list of every log message the engine
 * raises. Dispose empties the static session and key/value stores and deletes the folder, because
 * the save system is static. Some tests call ProtobufDataSerializer and SaveGameManager directly
 * on files. Others build scenes whose GameObjectSerializer and PlayerDataCollector components feed
 * QuickSave, QuickLoad, PreserveData and RestoreData. The rest check checkpoints, scene-loading
 * actions, loading tips and retired components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Beldavik.Saving;
using Beldavik.Tests;
using UnityEngine;
using Xunit;
using static ControllerTests;

public class SavingTests : IDisposable
{
    /// <summary>
    /// A per-test folder under the system temp path, named by a fresh GUID so that two tests never
    /// share files. It is set as GAME_DATA_PATH in the constructor and deleted recursively in
    /// Dispose.
    /// </summary>
    readonly string m_dataPath;
    /// <summary>
    /// Holds each log message as "&lt;type&gt;: &lt;message&gt;", for example "Error: The component
    /// PersistentContainer is no longer supported.". The checkpoint and retired-component tests
    /// search this list.
    /// </summary>
    readonly List<string> m_log = new List<string>();

    public SavingTests()
    {
        // Engine.Reset runs before the folder and log are set up, so everything this test builds
        // starts from the reset state.
        Engine.Reset();
        m_dataPath = Path.Combine(Path.GetTempPath(), "saving-tests", Guid.NewGuid().ToString("N"));
        // GAME_DATA_PATH points at the temp folder before any save is made, and Dispose clears it
        // again.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_dataPath);
        // The "type: message" form built here is the exact text the m_log assertions match.
        Application.logMessageReceived += (message, stack, type) => m_log.Add(type + ": " + message);
    }

    /// <summary>The save system is static: what a test loaded into it must not reach the next test's player.</summary>
    public void Dispose()
    {
        SaveSystem.Session.playerStorage = null;
        // After both key/value stores are emptied, a key such as AutoAim set in one test reads
        // back as its default in the next.
        SaveSystem.GlobalState.DeleteAll();
        SaveSystem.TempState.DeleteAll();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        // Recursive delete also removes profile folders and screenshots. The existence check
        // covers tests that never wrote a file.
        if (Directory.Exists(m_dataPath)) Directory.Delete(m_dataPath, true);
    }

    /// <summary>A scene object whose Transform a GameObjectSerializer saves, registered at the collector.</summary>
    static GameObjectSerializer SavedObject(string id, SceneDataCollector collector)
    {
        var go = new GameObject(id);
        // The object stays inactive while Inspector writes the private id, collector and component
        // list, so all of them are in place when it is activated below.
        go.SetActive(false);
        var serializer = go.AddComponent<GameObjectSerializer>();
        Inspector.Set(serializer, "m_id", id);
        Inspector.Set(serializer, "m_sceneDataCollector", collector);
        Inspector.Set(serializer, "m_serializableComponents", new List<GameObjectSerializer.SerializableComponent>
        {
            new GameObjectSerializer.SerializableComponent(go.transform, true)
        });
        // Only after this activation does the GameObjectSerializer test expect the serializer to
        // appear in collector.Serializers.
        go.SetActive(true);
        return serializer;
    }

    /// <summary>Registers a scene with a data collector, a saved crate and a player, as the scene file would hold.</summary>
    static void RegisterTown()
    {
        // The builder runs on every load of Town, so each load creates a fresh crate at (1, 0, 1)
        // and a player at the origin. Saved or preserved data must then override these values.
        UnityEngine.SceneManagement.SceneManager.Register("Town", () =>
        {
            var collector = new GameObject("collector").AddComponent<SceneDataCollector>();
            SavedObject("crate", collector).transform.position = new Vector3(1f, 0f, 1f);
            var player = new GameObject("player");
            player.tag = "Player";
            player.AddComponent<PlayerCharacter>();
            player.AddComponent<Inventory>();
            // PlayerDataCollector is the component the tests pass to SaveSystem.RestoreData to put
            // the player's position, level and inventory back.
            player.AddComponent<PlayerDataCollector>();
        });
    }

    [Fact]
    public void SaveGameIsScannedLoadedBackAndDeletedWithItsScreenshot()
    {
        var serializer = new ProtobufDataSerializer();
        var manager = new SaveGameManager(serializer, m_dataPath + "/Saves");
        // The default profile gives CurrentProfile a folder, which GetSavePath uses to place the
        // save file.
        manager.CreateDefaultCharacterProfile();
        var saveGame = new SaveGame { Title = "Quick Save - Town", UniqueID = "abc", Type = SaveGameType.QuickSave, Timestamp = new DateTime(2020, 5, 1, 12, 0, 0), Version = "1.0" };
        saveGame.SavePath = SaveSystemUtils.GetSavePath(manager.CurrentProfile, saveGame.Type, saveGame.UniqueID);
        // Values of several kinds are stored: an enum, a Vector3, a bool, an int, a Color and a
        // zero float. The load below checks that each one comes back.
        var state = new SaveState { sceneName = "Town", playerStorage = new PlayerStorage { startClass = PlayerClassType.Mage, position = new Vector3(1f, 2f, 3f) }, globalState = new DataStorage() };
        state.globalState.Set("AutoAim", false);
        state.globalState.Set("Gold", 250);
        state.globalState.Set("LastClass", PlayerClassType.Ranger);
        state.playerStorage.customizations[PlayerClassType.Mage] = new CustomizationSaveData { hairColor = Color.red, height = 0f };

        Assert.True(serializer.Save(saveGame, state));
        // A file at the save path with a png extension counts as the save's screenshot. The
        // ScreenshotPath check after deletion expects it to be gone.
        File.WriteAllBytes(SaveSystemUtils.ChangeExtension(saveGame.SavePath, "png"), new byte[] { 1 });
        // The count of 1 after scanning shows the screenshot beside the save is not listed as a
        // second save.
        manager.ScanForSaveGames();

        Assert.Equal(1, manager.SaveGameCount);
        SaveGame found = manager.GetSaveGame("abc");
        Assert.Equal("Quick Save - Town", found.Title);
        Assert.Equal(saveGame.Timestamp, found.Timestamp);
        Assert.Equal(SaveGameType.QuickSave, found.Type);
        SaveState loaded = serializer.Load(found);
        Assert.Equal("Town", loaded.sceneName);
        Assert.Equal(PlayerClassType.Mage, loaded.playerStorage.startClass);
        Assert.Equal(new Vector3(1f, 2f, 3f), loaded.playerStorage.position);
        Assert.Equal(Color.red, loaded.playerStorage.customizations[PlayerClassType.Mage].hairColor);
        Assert.Equal(0f, loaded.playerStorage.customizations[PlayerClassType.Mage].height);
        // Each Get passes a default that differs from the stored value, for example true for
        // AutoAim, so a lost key would fail the assertion.
        Assert.False(loaded.globalState.Get<bool>("AutoAim", true));
        Assert.Equal(250, loaded.globalState.Get<int>("Gold", 0));
        Assert.Equal(PlayerClassType.Ranger, loaded.globalState.Get("LastClass", PlayerClassType.Warrior));

        // Index 0 is the only entry. found keeps its paths, so the checks after deletion still
        // know where the files were.
        Assert.True(manager.DeleteSaveGame(0));
        Assert.False(File.Exists(found.SavePath));
        Assert.False(File.Exists(found.ScreenshotPath));
        Assert.Equal(0, manager.SaveGameCount);
    }

    [Fact]
    public void FileOfAnotherFormatOrVersionIsNotLoaded()
    {
        var serializer = new ProtobufDataSerializer();
        // The save path is set directly, with no manager or profile, so the folder has to be
        // created first.
        var saveGame = new SaveGame { Title = "t", UniqueID = "x", SavePath = m_dataPath + "/x.sav" };
        Directory.CreateDirectory(m_dataPath);
        Assert.True(serializer.Save(saveGame, new SaveState { sceneName = "Town" }));
        byte[] bytes = File.ReadAllBytes(saveGame.SavePath);

        bytes[4] = 99; // the version byte after the 4-byte ID
        File.WriteAllBytes(saveGame.SavePath, bytes);
        Assert.Null(serializer.Load(saveGame));

        // With the version byte set back to 1, the first byte of the ID is changed instead, and
        // the load must still return null.
        bytes[4] = 1;
        bytes[0] = (byte)'X';
        File.WriteAllBytes(saveGame.SavePath, bytes);
        Assert.Null(serializer.Load(saveGame));
        // A profile whose Path is the data folder makes the scan look at the corrupted file. It
        // yields no entries, and nothing is thrown.
        Assert.Empty(serializer.ScanForSaveGames(new CharacterProfile { Path = m_dataPath }));
    }

    [Fact]
    public void CharacterProfilesAreFoldersScannedOldestFirstAndDeletedWithTheirFolder()
    {
        var serializer = new ProtobufDataSerializer();
        string folder = m_dataPath + "/Saves";
        // Newer is written first, so the oldest-first order seen after scanning comes from the
        // timestamps and not from write order.
        foreach (var (title, year) in new[] { ("Newer", 2022), ("Older", 2019) })
        {
            Assert.True(serializer.Save(new CharacterProfile { Title = title, UniqueID = title.ToLower(), Path = folder + "/" + title, Timestamp = new DateTime(year, 1, 1) }));
        }
        // Each profile is written as CharacterProfile.xml inside its own folder, with its fields
        // as XML elements.
        Assert.Contains("<Title>Older</Title>", File.ReadAllText(folder + "/Older/CharacterProfile.xml"));
        // A folder without that file is skipped, which keeps the count at 2.
        Directory.CreateDirectory(folder + "/NotAProfile");

        var manager = new SaveGameManager(serializer, folder);
        manager.ScanForCharacterProfiles();
        Assert.Equal(2, manager.CharacterProfileCount);
        Assert.Equal("Older", manager.GetCharacterProfile(0).Title);
        Assert.Equal("Newer", manager.GetCharacterProfile(1).Title);
        // After the scan, CurrentProfile is the newest profile, which sits at the last index.
        Assert.Equal("Newer", manager.CurrentProfile.Title);

        // Deleting index 0 (Older) removes its folder from disk and its entry from the list.
        Assert.True(manager.DeleteCharacterProfile(0));
        Assert.False(Directory.Exists(folder + "/Older"));
        Assert.Equal(1, manager.CharacterProfileCount);
    }

    [Fact]
    public void GameObjectSerializerRegistersAndPutsSavedComponentsBack()
    {
        var collector = new GameObject("collector").AddComponent<SceneDataCollector>();
        var serializer = SavedObject("door", collector);
        Assert.Contains(serializer, collector.Serializers);

        serializer.transform.position = new Vector3(4f, 5f, 6f);
        // Save returns the stored component data. The position is then zeroed and loaded back,
        // which must restore (4, 5, 6).
        GameObjectStorage storage = serializer.Save(SavePass.SaveGame);
        serializer.transform.position = Vector3.zero;
        serializer.Load(storage);
        Assert.Equal(new Vector3(4f, 5f, 6f), serializer.transform.position);

        // Destroying the object takes its serializer out of the collector's list.
        UnityEngine.Object.DestroyImmediate(serializer.gameObject);
        Assert.Empty(collector.Serializers);
    }

    [Fact]
    public void PlayerEnteringACheckpointWritesACheckpointSave()
    {
        var checkpoint = new GameObject("checkpoint").AddComponent<Checkpoint>();
        var enemy = new GameObject("enemy").AddComponent<BoxCollider>();
        var player = new GameObject("player").AddComponent<BoxCollider>();
        player.gameObject.tag = "Player";

        // OnTriggerEnter is sent by name, as the physics engine would send it. A collider without
        // the Player tag makes no save.
        checkpoint.SendMessage("OnTriggerEnter", enemy);
        Assert.Equal(0, SaveSystem.SaveGameManager.SaveGameCount);

        checkpoint.SendMessage("OnTriggerEnter", player);
        Assert.Equal(1, SaveSystem.SaveGameManager.SaveGameCount);
        Assert.Equal(SaveGameType.Checkpoint, SaveSystem.SaveGameManager.GetSaveGame(0).Type);
        Assert.True(File.Exists(SaveSystem.SaveGameManager.GetSaveGame(0).SavePath));
        // After saving, the checkpoint turns its own collider off, so no further contact reaches
        // it until the cooldown re-enables it.
        Assert.False(checkpoint.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void CheckpointSavesAgainAfterItsCooldown()
    {
        var checkpoint = new GameObject("checkpoint").AddComponent<Checkpoint>();
        // The one-second cooldown is set before the first contact.
        Inspector.Set(checkpoint, "m_cooldown", 1f);
        var player = new GameObject("player").AddComponent<BoxCollider>();
        player.gameObject.tag = "Player";
        checkpoint.SendMessage("OnTriggerEnter", player);

        // These steps let the one-second cooldown run out, after which the collider must be
        // enabled again.
        Steps(45);
        // The physics engine reports a contact only to an enabled trigger on an active object.
        Assert.True(checkpoint.gameObject.activeInHierarchy && checkpoint.GetComponent<Collider>().enabled);
        checkpoint.SendMessage("OnTriggerEnter", player);
        // Each of the two saves logs a line containing "Game saved".
        Assert.Equal(2, m_log.FindAll(line => line.Contains("Game saved")).Count);
    }

    [Fact]
    public void QuickLoadGivesBackTheQuickSavedGameState()
    {
        RegisterTown();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Town");
        // Two steps let the loaded scene's objects start before the test changes them.
        Steps(2);
        GameObject.Find("crate").transform.position = new Vector3(7f, 0f, 7f);
        GameObject.Find("player").transform.position = new Vector3(3f, 1f, 2f);
        GameObject.Find("player").GetComponent<PlayerCharacter>().Level = 4;
        var inventory = GameObject.Find("player").GetComponent<Inventory>();
        inventory.Gold = 40;
        inventory.EquipableItemPages[0][1] = new ItemStack { id = 2, itemType = ItemType.Equipable, stackSize = 1 };
        SaveSystem.GlobalState.Set("AutoAim", false);
        // QuickSave captures the crate, the player and global state as they are at this point.
        SaveSystem.QuickSave();

        // These changes made after the save are what the load has to undo.
        GameObject.Find("crate").transform.position = Vector3.zero;
        SaveSystem.GlobalState.Set("AutoAim", true);
        SaveSystem.QuickLoad();
        // The load runs over several frames. The objects are then looked up again with
        // GameObject.Find instead of reusing the references above.
        Steps(4);

        Assert.Equal(new Vector3(7f, 0f, 7f), GameObject.Find("crate").transform.position);
        Assert.False(SaveSystem.GlobalState.Get<bool>("AutoAim", true));
        var player = GameObject.Find("player").GetComponent<PlayerDataCollector>();
        // The player's data waits for RestoreData, so IsFullyLoaded is false until that call.
        Assert.False(player.IsFullyLoaded);
        SaveSystem.RestoreData(player); // as PlayerController does once its classes are ready
        Assert.True(player.IsFullyLoaded);
        Assert.Equal(new Vector3(3f, 1f, 2f), player.transform.position);
        Assert.Equal(4, player.GetComponent<PlayerCharacter>().Level);
        Assert.Equal(40, player.GetComponent<Inventory>().Gold);
        Assert.Equal(2, player.GetComponent<Inventory>().GetSlotID(ItemType.Equipable, 0, 1));
    }

    [Fact]
    public void GlobalAndTemporaryStateAreReadWithDefaults()
    {
        // A key that was never set returns the default passed in.
        Assert.True(SaveSystem.GlobalState.Get<bool>("MissingKey", true));
        SaveSystem.TempState.Set("DesiredSpawnLocation", "Harbour");
        Assert.Equal("Harbour", SaveSystem.TempState.Get<string>("DesiredSpawnLocation", null));
        // A value stored as a string and read as an int returns the default 0.
        Assert.Equal(0, SaveSystem.TempState.Get<int>("DesiredSpawnLocation", 0));
        SaveSystem.TempState.Delete("DesiredSpawnLocation");
        Assert.False(SaveSystem.TempState.Has("DesiredSpawnLocation"));

        // A key/value file holds only the values, each read back as the kind it was stored as.
        var serializer = new ProtobufDataSerializer();
        // The storage holds a float and a Vector3, and both must come back as those kinds.
        var storage = new DataStorage();
        storage.Set("Volume", 0.25f);
        storage.Set("Spawn", new Vector3(1f, 2f, 3f));
        Directory.CreateDirectory(m_dataPath);
        Assert.True(serializer.Save(m_dataPath + "/settings.dat", storage));
        DataStorage loaded = serializer.Load(m_dataPath + "/settings.dat");
        Assert.Equal(0.25f, loaded.Get<float>("Volume", 1f));
        Assert.Equal(new Vector3(1f, 2f, 3f), loaded.Get<Vector3>("Spawn", Vector3.zero));
        // A file that does not exist loads as null, not as an empty storage.
        Assert.Null(serializer.Load(m_dataPath + "/missing.dat"));
    }

    [Fact]
    public void PreservedDataCarriesSceneObjectsAcrossASceneLoad()
    {
        RegisterTown();
        UnityEngine.SceneManagement.SceneManager.Register("Harbour", () => new GameObject("harbour"));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Town");
        Steps(2);
        GameObject.Find("crate").transform.position = new Vector3(2f, 0f, 9f);
        GameObject.Find("player").transform.position = new Vector3(5f, 0f, 5f);

        // PreserveData is hooked to AboutToStart after LoadSceneAsync returns and still runs. So
        // the operation starts during the following steps, and Town's objects are captured as the
        // game leaves it.
        var operation = Beldavik.SceneManagement.SceneManager.LoadSceneAsync("Harbour");
        operation.AboutToStart += op => SaveSystem.PreserveData();
        Steps(3);
        Assert.NotNull(GameObject.Find("harbour"));

        // Returning to Town with no hook: the crate's position still comes from the data preserved
        // when the game left Town.
        Beldavik.SceneManagement.SceneManager.LoadSceneAsync("Town");
        Steps(4);
        Assert.Equal(new Vector3(2f, 0f, 9f), GameObject.Find("crate").transform.position);
        var player = GameObject.Find("player").GetComponent<PlayerDataCollector>();
        SaveSystem.RestoreData(player);
        Assert.Equal(Vector3.zero, player.transform.position); // a scene transition does not move the player
    }

    [Fact]
    public void LoadSceneActionLoadsTheNamedSceneAndTipsComeFromTheList()
    {
        // Dungeon builds no objects, because only the active scene's name is checked.
        UnityEngine.SceneManagement.SceneManager.Register("Dungeon", () => { });
        var action = new GameObject("button").AddComponent<LoadSceneAction>();
        action.sceneName = "Dungeon";

        action.LoadScene();
        Steps(3);
        Assert.Equal("Dungeon", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        var tips = ScriptableObject.CreateInstance<SceneLoaderTips>();
        tips.Tips = new List<string>();
        // With an empty list, GetRandomTip returns the empty string.
        Assert.Equal(string.Empty, tips.GetRandomTip());
        tips.Tips.AddRange(new[] { "Block with the shield.", "Swim to find secrets." });
        Assert.Contains(tips.GetRandomTip(), tips.Tips);
    }

    [Fact]
    public void RetiredComponentsLogThatTheyAreNoLongerSupported()
    {
        // Adding each retired component is enough to log its error. The third expected message has
        // no final period, because Contains must match a whole log line.
        var go = new GameObject("old");
        go.AddComponent<LoadProfilePrefsOnStart>();
        go.AddComponent<PersistentContainer>();
        go.AddComponent<PersistentEnemyDeath>();
        Assert.Contains("Error: The component LoadProfilePrefsOnStart is no longer supported.", m_log);
        Assert.Contains("Error: The component PersistentContainer is no longer supported.", m_log);
        Assert.Contains("Error: The component PersistentEnemyDeath is no longer supported", m_log);
    }
}
