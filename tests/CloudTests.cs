/*
 * Drives the cloud save sync menu and the cash shop by building their UI in code. Menu wires a
 * MenuStateMachine holding one state, a dialog box with OK, Accept and Decline, and a loading box;
 * the tests press buttons through their onClick events and step frames. GooglePlayService provides
 * the connection, cloud saves and billing, and is reset before and after each test. Each test
 * instance saves under its own temporary folder, passed through GAME_DATA_PATH and deleted in
 * Dispose, which xUnit calls after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Beldavik.Saving;
using Beldavik.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Beldavik.Saving.SaveGameType;
using static GooglePlayService;
using static HudTests;
using static ControllerTests;

/// <summary>Issue 11: the cloud save sync menu and the gem shop.</summary>
public class CloudTests : IDisposable
{
    /// <summary>
    /// A new folder name for every instance, so tests never share save files.
    /// </summary>
    readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "cloud-tests", Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Buttons by name, for On and Click. Adding a name again replaces its entry, which happens
    /// because every Menu call adds OK, Accept and Decline.
    /// </summary>
    readonly Dictionary<string, Button> m_buttons = new Dictionary<string, Button>();
    MenuStateMachine m_menus;
    UILoadingDialogBox m_loading;
    Text m_message, m_name;
    Transform m_local, m_cloud, m_slots;

    public CloudTests()
    {
        Engine.Reset();
        GooglePlayService.Reset();
        // Set in the constructor, before the test makes any save.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_dataPath);
    }

    public void Dispose()
    {
        // Clears the shared static save state so the next test starts without this test's session
        // or global data.
        SaveSystem.Session.playerStorage = null;
        SaveSystem.GlobalState.DeleteAll();
        GooglePlayService.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        if (Directory.Exists(m_dataPath)) Directory.Delete(m_dataPath, true);
    }

    Button Add(string name, Component parent, UnityAction action = null)
    {
        var button = m_buttons[name] = Ui<Button>(name, parent);
        if (action != null) button.onClick.AddListener(action);
        return button;
    }

    bool On(string button) { return m_buttons[button].interactable; }

    /// <summary>
    /// Fails the test, naming the button, if the button is not interactable, instead of invoking
    /// it; two frames then run so the dialog or menu can react.
    /// </summary>
    void Click(string name) { Assert.True(On(name), name); m_buttons[name].onClick.Invoke(); Steps(2); }

    /// <summary>
    /// Entries are the children of a list root and are clicked through their Button.
    /// </summary>
    static void ClickEntry(Transform root, int index) { root.GetChild(index).GetComponent<Button>().onClick.Invoke(); }

    T Menu<T>(string id) where T : MenuState
    {
        m_menus = Ui<MenuStateMachine>("Menus", null, false);
        var dialog = Ui<UIDialogBox>("Dialog", null, false);
        Inspector.Set(dialog, "m_message", m_message = Ui<Text>("Message", dialog));
        // Dialog fields follow the button names: OK becomes m_okButton, Accept m_acceptButton and
        // Decline m_declineButton.
        foreach (string b in new[] { "OK", "Accept", "Decline" }) Inspector.Set(dialog, "m_" + b.ToLower() + "Button", Add(b, dialog));
        m_loading = Ui<UILoadingDialogBox>("Loading", null, false);
        Inspector.Set(m_loading, "m_message", Ui<Text>("Message", m_loading));
        T menu = Ui<T>(id, m_menus);
        menu.ID = id;
        // The menu is the machine's only state, and its back event pops it.
        Inspector.Set(m_menus, "m_states", new MenuState[] { menu });
        var back = new UnityEvent();
        back.AddListener(m_menus.PopState);
        Inspector.Set(menu, "m_onGoBack", back);
        // The sync menu names its loading box field m_loadingDialogBox, while the shop uses
        // m_loadingBox.
        Inspector.Set(menu, menu is UISaveSyncMenu ? "m_loadingDialogBox" : "m_loadingBox", m_loading);
        Inspector.Set(menu, "m_dialogBox", dialog);
        return menu;
    }

    /// <summary>
    /// The machine is switched on and given a frame before the state is pushed, then two frames let
    /// the state open.
    /// </summary>
    void Open(string id) { m_menus.gameObject.SetActive(true); Steps(1); m_menus.PushState(id); Steps(2); }

    void OpenSyncMenu()
    {
        var menu = Menu<UISaveSyncMenu>("UISaveSyncMenu");
        // Each button is stored as m_<name>Button and calls its menu method.
        foreach (var b in new (string, UnityAction)[] { ("upload", menu.UploadSave), ("uploadAll", menu.UploadAllSaves),
            ("download", menu.DownloadSave), ("downloadAll", menu.DownloadAllSaves), ("delete", menu.DeleteCloudSave) })
            Inspector.Set(menu, "m_" + b.Item1 + "Button", Add(b.Item1, menu, b.Item2));
        // The entry template: its Button calls OnClick, and its highlight starts off.
        var entry = Ui<UISyncSaveGameEntry>("Entry", menu);
        Inspector.Set(entry, "m_title", Ui<Text>("Title", entry));
        Inspector.Set(entry, "m_date", Ui<Text>("Date", entry));
        Inspector.Set(entry, "m_selectionHighlight", Ui<RectTransform>("Highlight", entry, false).gameObject);
        entry.gameObject.AddComponent<Button>().onClick.AddListener(entry.OnClick);
        Inspector.Set(menu, "m_saveEntryTemplate", entry.gameObject);
        Inspector.Set(menu, "m_localSaveEntryRoot", m_local = Ui<RectTransform>("Local", menu));
        Inspector.Set(menu, "m_cloudSaveEntryRoot", m_cloud = Ui<RectTransform>("Cloud", menu));
        Open("UISaveSyncMenu");
    }

    static ICloudSaveGameManager Cloud { get { return CloudSave.SaveGameManager; } }

    static SaveGame Local(SaveGameType type)
    {
        var device = SaveSystem.SaveGameManager;
        // The first device save of the given type, or null if there is none.
        for (int i = 0; i < device.SaveGameCount; i++) if (device.GetSaveGame(i).Type == type) return device.GetSaveGame(i);
        return null;
    }

    static void Upload(SaveGame save, string title = null, double hoursLater = 0, byte[] screenshot = null)
    {
        // Copies the local save's id, type and file bytes to the cloud. The title can be replaced,
        // and hoursLater moves the timestamp; 1 makes the cloud copy an hour newer.
        var cloud = new CloudSaveGame { UniqueID = save.UniqueID, Title = title ?? save.Title, Timestamp = save.Timestamp.AddHours(hoursLater), Type = save.Type, Screenshot = screenshot };
        Cloud.AddSaveGame(cloud, File.ReadAllBytes(save.SavePath));
    }

    [Fact]
    public void SyncMenuListsAndDownloadsBothSidesButTheCloudStorageSlotOrSaysItIsNotSignedIn()
    {
        // Not connected: the menu reports that save sync is unavailable, yet the local list still
        // shows 2 entries.
        SaveSystem.QuickSave();
        SaveSystem.CloudStorage.Save();
        OpenSyncMenu();
        Assert.StartsWith("Save sync is not available!", m_message.text);
        Click("OK");
        Assert.Equal(2, m_local.childCount);

        m_menus.PopState();
        // Once connected and given both uploads, the cloud list is expected to show only the Quick
        // Save entry, and only the all-buttons work until an entry is picked.
        IsConnected = true;
        Upload(Local(AutoSave));
        Upload(Local(QuickSave));
        m_menus.PushState("UISaveSyncMenu");
        Steps(2);
        Assert.StartsWith("Quick Save", m_cloud.GetComponentInChildren<Text>().text);
        Assert.Equal(1, m_cloud.childCount);
        Assert.True(On("uploadAll") && On("downloadAll") && !On("upload") && !On("download") && !On("delete"));
        // Picking a local entry enables upload and delete and lights its highlight; picking a
        // cloud entry then enables download and clears that highlight.
        ClickEntry(m_local, 0);
        Assert.True(On("upload") && On("delete") && !On("download"));
        GameObject highlight = m_local.GetChild(0).Find("Highlight").gameObject;
        Assert.True(highlight.activeSelf);
        ClickEntry(m_cloud, 0);
        Assert.True(On("download") && !On("upload"));
        Assert.False(highlight.activeSelf);

        // Even re-uploaded with a screenshot, the autosave is expected to get no screenshot file
        // from downloadAll.
        Upload(Local(AutoSave), screenshot: new byte[] { 5 });
        Click("downloadAll");
        Assert.False(File.Exists(Local(AutoSave).ScreenshotPath));
    }

    [Fact]
    public void UploadAsksBeforeReplacingANewerCloudCopyAndUploadAllSkipsNewerCopies()
    {
        IsConnected = true;
        SaveSystem.QuickSave();
        SaveSystem.SaveCheckpoint();
        SaveGame quick = Local(QuickSave), checkpoint = Local(SaveGameType.Checkpoint);
        // The cloud copy is titled Phone and is an hour newer; the local screenshot is the single
        // byte 7.
        Upload(quick, "Phone", 1);
        File.WriteAllBytes(quick.ScreenshotPath, new byte[] { 7 });
        OpenSyncMenu();

        // The quick save's index depends on the device order.
        ClickEntry(m_local, SaveSystem.SaveGameManager.GetSaveGame(0) == quick ? 0 : 1);
        Click("upload");
        Assert.StartsWith("A newer version of this save file exists in the cloud.", m_message.text);
        // Declining keeps the cloud title; accepting replaces it with the local title and
        // screenshot.
        Click("Decline");
        Assert.Equal("Phone", Cloud.GetSaveGame(quick.UniqueID).Title);
        Click("upload");
        Click("Accept");
        CloudSaveGame copy = Cloud.GetSaveGame(quick.UniqueID);
        Assert.Equal(quick.Title, copy.Title);
        Assert.Equal(new byte[] { 7 }, copy.Screenshot);

        // With the cloud copy newer again, uploadAll is expected to skip it but still upload the
        // checkpoint.
        Upload(quick, "Phone", 1);
        Click("uploadAll");
        Assert.Equal("Phone", Cloud.GetSaveGame(quick.UniqueID).Title);
        Assert.Equal(checkpoint.Title, Cloud.GetSaveGame(checkpoint.UniqueID).Title);
    }

    [Fact]
    public void DownloadWritesCloudSavesIntoTheDeviceSaveFolder()
    {
        IsConnected = true;
        SaveSystem.QuickSave();
        SaveSystem.SaveCheckpoint();
        SaveGame quick = Local(QuickSave), checkpoint = Local(SaveGameType.Checkpoint);
        Upload(quick, screenshot: new byte[] { 5 });
        Upload(checkpoint);
        SaveGameManager device = SaveSystem.SaveGameManager;
        // Removes the local saves so the downloads must recreate them, screenshot bytes included.
        device.DeleteCharacterProfile(0);
        OpenSyncMenu();

        ClickEntry(m_cloud, Cloud.GetSaveGame(0).UniqueID == quick.UniqueID ? 0 : 1);
        Click("download");
        Assert.Equal(quick.Title, device.GetSaveGame(quick.UniqueID).Title);
        Assert.Equal(new byte[] { 5 }, File.ReadAllBytes(device.GetSaveGame(quick.UniqueID).ScreenshotPath));

        Click("downloadAll");
        Assert.Equal(checkpoint.Title, device.GetSaveGame(checkpoint.UniqueID).Title);
        Assert.Equal(2, m_local.childCount);
    }

    [Fact]
    public void DeleteAsksThenDeletesAndADisconnectionClearsTheMenu()
    {
        IsConnected = true;
        SaveSystem.QuickSave();
        SaveSystem.SaveCheckpoint();
        Upload(Local(QuickSave));
        Upload(Local(SaveGameType.Checkpoint));
        OpenSyncMenu();

        // Picks the cloud quick save, whatever its index, and deletes it after confirming. Then
        // the first local entry is deleted the same way, leaving one local save.
        ClickEntry(m_cloud, Cloud.GetSaveGame(0).Type == QuickSave ? 0 : 1);
        Click("delete");
        Assert.Equal("Are you sure you want to delete the selected save game?", m_message.text);
        Click("Accept");
        Assert.Null(Cloud.GetSaveGame(Local(QuickSave).UniqueID));
        ClickEntry(m_local, 0);
        Click("delete");
        Click("Accept");
        Assert.Equal(1, SaveSystem.SaveGameManager.SaveGameCount);

        // Dropping the connection alone, with no frame stepped, is expected to show the message,
        // empty both lists and unload the cloud.
        IsConnected = false;
        Assert.Equal("You have been disconnected from the cloud save service!", m_message.text);
        Assert.Equal(0, m_local.childCount + m_cloud.childCount);
        Assert.False(Cloud.IsLoaded);
    }

    UICashShopScreen OpenShop()
    {
        // Three products, of which only noads is non-consumable.
        foreach (string sku in new[] { "gems100", "noads", "gems500" })
            Billing.Products.Add(new GoogleProductTemplate { SKU = sku, Title = sku, Description = sku + "!", LocalizedPrice = "$1", NonConsumable = sku == "noads" });
        var shop = Menu<UICashShopScreen>("UICashShopScreen");
        Inspector.Set(shop, "m_itemName", m_name = Ui<Text>("Name", shop));
        Inspector.Set(shop, "m_itemDescription", Ui<Text>("Description", shop));
        Inspector.Set(shop, "m_itemPrice", Ui<Text>("Price", Ui<RectTransform>("PriceTag", shop)));
        Inspector.Set(shop, "m_buyButton", Add("Buy", shop, shop.BuyItem));
        Inspector.Set(shop, "m_backButton", Add("Back", shop, shop.GoBack));
        var slot = Ui<UICashShopSlot>("Slot", shop, false);
        slot.gameObject.AddComponent<Animator>();
        Inspector.Set(slot, "m_icon", Ui<Image>("Icon", slot));
        Inspector.Set(shop, "m_slotTemplate", slot.gameObject);
        Inspector.Set(shop, "m_slotRoot", m_slots = Ui<RectTransform>("Slots", shop));
        Inspector.Set(shop, "m_slotSpacing", 300f);
        Inspector.Set(shop, "m_slotScrollSpeed", 1500f);
        Open("UICashShopScreen");
        return shop;
    }

    /// <summary>
    /// The anchored x of a shop slot, used to follow the sliding.
    /// </summary>
    float X(int slot) { return ((RectTransform)m_slots.GetChild(slot)).anchoredPosition.x; }

    [Fact]
    public void ShopListsAndSlidesProductsAndABuyFailsUnpaidUnlessATestMarksItPaid()
    {
        UICashShopScreen shop = OpenShop();
        // Slots sit at index × 300, the set spacing; two steps to the right move slot 0 to −600.
        Assert.Equal(new[] { 0f, 300f, 600f }, new[] { X(0), X(1), X(2) });
        Assert.Equal("gems100", m_name.text);
        shop.SelectNextItem();
        Steps(15);
        shop.SelectNextItem();
        Steps(15);
        Assert.Equal("gems500!", shop.transform.Find("Description").GetComponent<Text>().text);
        Assert.Equal(-600f, X(0));
        shop.SelectPreviousItem();
        Steps(15);
        Assert.Equal("noads", m_name.text);

        // Without payment the buy fails: the loading text was set but the box is hidden again, and
        // no cloud storage slot is saved. After OK, the first item is selected.
        Click("Buy");
        Assert.Equal("Processing purchase...", m_loading.GetComponentInChildren<Text>(true).text);
        Assert.False(m_loading.gameObject.activeSelf);
        Assert.Equal("Failed to purchase item: The payment for noads was not made.", m_message.text);
        Assert.Null(SaveSystem.CloudStorage.SaveID);
        Click("OK");
        Assert.Equal("gems100", m_name.text);

        shop.SelectNextItem();
        Steps(15);
        // Marked paid, the purchase first keeps the loading box up. After 31 frames the success
        // message shows and a cloud slot id exists, and the non-consumable noads is gone, leaving
        // 2 of the 3 slots.
        Billing.MarkPurchased("noads");
        Click("Buy");
        Assert.True(m_loading.gameObject.activeSelf);
        Steps(31);
        Assert.Equal("Item successfuly purchased!", m_message.text);
        Assert.NotNull(SaveSystem.CloudStorage.SaveID);
        Click("OK");
        Assert.Equal(2, m_slots.GetComponentsInChildren<UICashShopSlot>().Length);
    }

    [Fact]
    public void LeavingTheShopSavesTheCloudStorageSlot()
    {
        UICashShopScreen shop = OpenShop();
        // Connected only after the shop is open; going back is expected to close the shop, write
        // the autosave file and put the cloud storage slot in the cloud.
        GooglePlayService.IsConnected = true;
        Click("Back");
        Assert.False(shop.IsOpen);
        Assert.True(File.Exists(Local(AutoSave).SavePath));
        Assert.NotNull(GooglePlayService.CloudSave.SaveGameManager.GetSaveGame(SaveSystem.CloudStorage.SaveID));
    }
}
