/*
 * Tests item containers and their transfer screen against the game's item data. Chest builds an
 * ItemContainer whose screen prefab is a menu state machine under an inactive root, with every
 * button wired to a screen method. Opening the chest spawns that screen. The helpers then find it
 * and act through button invokes, slot selection and the quantity popup. Each test follows taking,
 * giving, move-all, paging and buff effects through the inventory, the chest pages and the slots
 * shown.
 */
using System;
using System.Linq;
using Beldavik.Saving;
using Beldavik.UI;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static HudTests;
using static ControllerTests;

/// <summary>Issue 9: containers and their screen, the stat field and drop slot, with the game's item data.</summary>
public class ItemTests : IDisposable
{
    /// <summary>
    /// ItemStack.Empty marks a free slot. After moves, the chest assertions read free slots as id
    /// -1.
    /// </summary>
    static readonly ItemStack None = ItemStack.Empty;

    public ItemTests()
    {
        Engine.Reset();
        TimeManager.UnPause();
        SaveSystem.Session.playerStorage = null;
    }

    // An open screen keeps the game paused.
    public void Dispose() { TimeManager.UnPause(); }

    /// <summary>
    /// The part is created under the given parent, or under the owner when none is given, and is
    /// assigned to the owner's serialized field. Child names double as paths for Part and Text.
    /// </summary>
    static T Field<T>(Component owner, string field, string name, Component parent = null) where T : Component
    {
        T part = Ui<T>(name, parent ?? owner);
        Inspector.Set(owner, field, part);
        return part;
    }

    static ItemStack U(int id, int n) { return new ItemStack { id = id, stackSize = n }; }
    /// <summary>
    /// E marks a single item as equipable. U sets only the id and count.
    /// </summary>
    static ItemStack E(int id) { return new ItemStack { id = id, itemType = ItemType.Equipable, stackSize = 1 }; }

    /// <summary>The screen prefab; its root's menu state machine opens the screen.</summary>
    static GameObject ScreenPrefab(int slots)
    {
        // Nothing under this inactive root runs Awake. The chest is expected to instantiate the
        // returned machine, which opens the screen as its start state.
        var assets = new GameObject("Assets");
        assets.SetActive(false);
        var menus = Ui<MenuStateMachine>("Menu", assets.transform);
        var screen = Ui<UIItemContainerScreen>("Screen", menus);
        screen.ID = "UIItemContainerScreen";
        Inspector.Set(menus, "m_states", new MenuState[] { screen });
        Inspector.Set(menus, "m_startState", screen.ID);
        var dialog = Field<UIDialogBox>(screen, "m_dialogBox", "Dialog");
        Field<Text>(dialog, "m_message", "Message");
        // These names produce m_okButton, m_acceptButton and m_declineButton, matching the
        // dialog's fields.
        foreach (string b in new[] { "ok", "accept", "decline" }) Field<Button>(dialog, "m_" + b + "Button", b);
        var popup = Field<UIQuantityPopup>(screen, "m_quantityPopup", "Quantity");
        Field<Slider>(popup, "m_slider", "Slider");
        Field<Text>(popup, "m_quantityText", "Text");
        Field<Button>(popup, "m_okButton", "OK");
        Field<Text>(screen, "m_playerGoldText", "Gold");
        Field<Image>(screen, "m_itemIconImage", "Icon");
        foreach (string t in new[] { "Name", "Level", "Description", "Stats" }) Field<Text>(screen, "m_item" + t + "Text", t);
        // The Move and MoveAll buttons call the screen's methods directly. The Text children added
        // next give those buttons a label for the screen to set.
        Field<Button>(screen, "m_transactionButton", "Move").onClick.AddListener(screen.MoveSelectedItem);
        Field<Button>(screen, "m_moveAllButton", "MoveAll").onClick.AddListener(screen.MoveAllItems);
        Ui<Text>("Text", Part(screen, "Move"));
        Ui<Text>("Text", Part(screen, "MoveAll"));
        Ui<Button>("Next", screen).onClick.AddListener(screen.ShowNextItems);
        Ui<Button>("Previous", screen).onClick.AddListener(screen.ShowPreviousItems);
        Ui<Button>("Close", screen).onClick.AddListener(screen.Close);
        var slot = Ui<UIItemContainerSlot>("Slot", screen, false);
        Inspector.Set(screen, "m_itemSlotTemplate", slot.gameObject);
        var root = Field<RectTransform>(slot, "m_root", "Root");
        Field<Image>(slot, "m_selectedOverlay", "Selected");
        Field<Image>(slot, "m_itemIcon", "Icon", root);
        Field<Text>(slot, "m_itemStackSize", "Stack", root);
        Field<RectTransform>(screen, "m_itemSlotRoot", "Slots");
        Inspector.Set(screen, "m_numberOfSlots", slots);
        Inspector.Set(screen, "m_transactionSoundGroup", "Transaction");
        // Each tab object is named after its mode, as TakeTab and GiveTab. The Give helper finds
        // GiveTab by that name.
        Inspector.Set(screen, "m_tabs", new[] { ItemContainerMode.Take, ItemContainerMode.Give }.Select(m =>
        {
            var tab = Ui<UIItemContainerTab>(m + "Tab", screen);
            Inspector.Set(tab, "m_mode", m);
            return tab;
        }).ToArray());
        return menus.gameObject;
    }

    /// <summary>A chest of 4 slots a page; its screen shows that many slots.</summary>
    static ItemContainer Chest(int slots, params ItemStack[][] pages)
    {
        var go = new GameObject("Chest");
        go.SetActive(false);
        var chest = go.AddComponent<ItemContainer>();
        // Pages hold 4 items. The slots argument sets how many slots the screen shows at a time,
        // so screen pages and chest pages can differ.
        Inspector.Set(chest, "m_maxSlotsPerPage", 4);
        Inspector.Set(chest, "m_pages", pages.Select(p => new ItemContainer.Page { items = p }).ToList());
        Inspector.Set(chest, "m_screenPrefab", ScreenPrefab(slots));
        go.SetActive(true);
        Steps(1);
        return chest;
    }

    static UIItemContainerScreen Open(ItemContainer chest)
    {
        chest.Interact();
        Steps(1);
        return Screen();
    }

    static UIItemContainerScreen Screen() { return UnityEngine.Object.FindObjectOfType<UIItemContainerScreen>(); }

    /// <summary>
    /// Hidden slots are left out, so Ids lists only what the player sees, in slot order.
    /// </summary>
    static UIItemContainerSlot[] Shown(Component s) { return s.GetComponentsInChildren<UIItemContainerSlot>().Where(x => !x.IsHidden).ToArray(); }
    static int[] Ids(Component s) { return Shown(s).Select(x => x.ContentID).ToArray(); }
    static Transform Part(Component s, string path) { return s.transform.Find(path); }
    static string Text(Component s, string path) { return Part(s, path).GetComponent<Text>().text; }
    /// <summary>
    /// One frame follows each click so that the results of the click have settled before the next
    /// assert.
    /// </summary>
    static void Click(Component s, string path) { Part(s, path).GetComponent<Button>().onClick.Invoke(); Steps(1); }
    static void Select(Component s, int slot) { Shown(s)[slot].OnPointerDown(null); }
    static void Give(Component s) { Part(s, "GiveTab").GetComponent<UIItemContainerTab>().OnPointerDown(null); }

    static void Move(Component s, int amount)
    {
        Click(s, "Move");
        // Move opens the quantity popup. The slider value picks the amount, and OK performs the
        // move.
        Part(s, "Quantity/Slider").GetComponent<Slider>().value = amount;
        Click(s, "Quantity/OK");
    }

    [Fact]
    public void OpeningPausesHidesTheHudAndListsTheItemsAndGold()
    {
        var player = PlayerTests.Player(withHud: true);
        player.gameObject.tag = "Player";
        player.GetComponent<Inventory>().Gold = 250;
        // The screen shows 3 slots. It is expected to list 1, 101 and 2: item 0 and the empty slot
        // are left out, and the first item of page two fills the third slot.
        var chest = Chest(3, new[] { E(0), E(1), U(101, 5), None }, new[] { E(2), E(3), None, None });
        chest.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Press("Interact");
        Steps(1);

        var screen = Screen();
        Assert.True(screen.IsOpen && TimeManager.IsPaused && !player.UI.activeSelf);
        Assert.Equal(new[] { 1, 101, 2 }, Ids(screen));
        Assert.Equal("250", Text(screen, "Gold"));

        bool closed = false;
        screen.Closed += s => closed = true;
        // Closing raises Closed, shows the HUD again and unpauses time. Unity's null check also
        // shows that the screen object was destroyed.
        Click(screen, "Close");
        Assert.True(closed && player.UI.activeSelf && screen == null);
        Assert.False(TimeManager.IsPaused);
    }

    [Fact]
    public void TakingMovesTheChosenQuantityAndAFullInventoryRefuses()
    {
        var inventory = PlayerTests.Player(withHud: true).GetComponent<Inventory>();
        // Forty equipable items fill the inventory, so the Iron Sword is refused with a message
        // about free space.
        for (int i = 0; i < 40; i++) inventory.AddEquipableItem(2);
        var variation = Ui<SoundGroupVariation>("Transaction 1", new GameObject("Transaction").transform);
        var chest = Chest(4, new[] { U(101, 5), E(1), None, None });
        var screen = Open(chest);

        // Selecting the sword fills in the name, description, stats and level text from the item
        // data.
        Select(screen, 1);
        Assert.Equal(new[] { "Iron Sword", "A plain one-handed sword.", "4-8 Physical Damage", "Level 1, Common" },
            new[] { "Name", "Description", "Stats", "Level" }.Select(t => Text(screen, t)));
        Click(screen, "Move");
        Assert.Contains("enough free space in the inventory", Text(screen, "Dialog/Message"));

        Select(screen, 0);
        // Taking 3 of the 5 potions puts 3 in usable slot 0, leaves x2 in the chest and plays the
        // transaction sound. Taking the last 2 empties that chest slot, so only the sword remains.
        Move(screen, 3);
        Assert.Equal(3, inventory.GetSlotStackSize(ItemType.Usable, 0, 0));
        Assert.Equal("x2", Text(Shown(screen)[0], "Root/Stack"));
        Assert.True(variation.IsPlaying);
        Move(screen, 2);
        Assert.Equal(5, inventory.GetSlotStackSize(ItemType.Usable, 0, 0));
        Assert.Equal(new[] { 1 }, Ids(screen));
    }

    [Fact]
    public void GivingMovesInventoryItemsButNotQuestItemsOrFists()
    {
        var inventory = PlayerTests.Player(withHud: true).GetComponent<Inventory>();
        inventory.AddEquipableItem(3);
        inventory.AddEquipableItem(ItemDatabase.FistsItemID);
        inventory.AddUsableItem(101, 4);
        inventory.AddUsableItem(104, 1);
        var chest = Chest(4, new[] { None, None, None, None });
        var screen = Open(chest);
        // The Give tab lists the inventory's 101, 104 and 3. The fists are never offered.
        Give(screen);
        Assert.Equal(new[] { 101, 104, 3 }, Ids(screen));

        Select(screen, 1);
        Click(screen, "Move");
        // Item 104 is refused as a quest item and stays in usable slot 1. Item 3 moves to the
        // chest's first free slot.
        Assert.Contains("is a quest item", Text(screen, "Dialog/Message"));
        Assert.Equal(104, inventory.GetSlotID(ItemType.Usable, 0, 1));

        Select(screen, 2);
        Click(screen, "Move");
        Assert.Equal(3, chest.Pages[0].items[0].id);
        Assert.Equal(new[] { 101, 104 }, Ids(screen));

        // MoveAll gives the potions and leaves the quest item behind. The chest then reads 3, 101
        // and two free slots.
        Click(screen, "MoveAll");
        Assert.Equal(new[] { 3, 101, -1, -1 }, chest.Pages[0].items.Select(x => x.id));
        Assert.Equal(new[] { 104 }, Ids(screen));
    }

    [Fact]
    public void MoveAllStopsAtTheFirstItemThatDoesNotFit()
    {
        var inventory = PlayerTests.Player(withHud: true).GetComponent<Inventory>();
        // With 39 equipable items there is room for one more equipable. MoveAll takes the potions
        // and the sword, then stops at item 3, leaving 3 and 4 in the chest.
        for (int i = 0; i < 39; i++) inventory.AddEquipableItem(2);
        var chest = Chest(4, new[] { U(101, 5), E(1), E(3), E(4) });
        var screen = Open(chest);

        Click(screen, "MoveAll");
        Assert.Equal(5, inventory.GetSlotStackSize(ItemType.Usable, 0, 0));
        Assert.Equal(1, inventory.GetSlotID(ItemType.Equipable, 1, 19));
        Assert.Equal(new[] { 3, 4 }, Ids(screen));

        Give(screen);
        // Giving everything fills the chest's two free slots with the potions and one item 2, then
        // stops because the chest is full.
        Click(screen, "MoveAll");
        Assert.Equal(new[] { 101, 2, 3, 4 }, chest.Pages[0].items.Select(x => x.id));
        Assert.Equal(-1, inventory.GetSlotID(ItemType.Usable, 0, 0));
        // The page shows what is left in the inventory.
        Assert.Equal(new[] { 2, 2, 2, 2 }, Ids(screen));
    }

    [Fact]
    public void PagingWalksTheItemsAndDoubleGoldDoublesTheShownCount()
    {
        var player = PlayerTests.Player(withHud: true);
        // DoubleGold doubles only the count shown: x6 on screen while ContentStackSize stays 3.
        player.Character.AddBuff(new DoubleGoldBuff(ItemDatabase.GetUsable(102)));
        var chest = Chest(3, new[] { U(101, 3), None, E(1), None }, new[] { E(2), None, E(4), E(3) });
        var screen = Open(chest);
        Assert.Equal(new[] { 101, 1, 2 }, Ids(screen));
        Assert.Equal("x6", Text(Shown(screen)[0], "Root/Stack"));
        Assert.Equal(3, Shown(screen)[0].ContentStackSize);

        // Page two shows 4 and 3, with empty slots skipped. Next at the last page changes nothing,
        // and Previous returns to the first view.
        Click(screen, "Next");
        Assert.Equal(new[] { 4, 3 }, Ids(screen));
        Click(screen, "Next");
        Assert.Equal(new[] { 4, 3 }, Ids(screen));
        Click(screen, "Previous");
        Assert.Equal(new[] { 101, 1, 2 }, Ids(screen));
    }

    [Fact]
    public void StatFieldShowsTheClassStatAndDropSlotRaisesTheItem()
    {
        var player = PlayerTests.Player();
        player.Character.AddBuff(new PowerBuff(ItemDatabase.GetUsable(101), 60f) { Armor = 100 });
        var field = Ui<UIInventoryStatField>("Armor", null);
        Field<Text>(field, "m_statContentText", "Text");
        // In C# source the format holds a backslash followed by n. The expected text has a real
        // newline, so Initialize is expected to turn that pair into a line break.
        field.Initialize(CharacterStatID.Armor, "{0} armor\\n{1}%");
        field.OnPlayerClassChanged(player.CurrentClass);
        Assert.Equal("100 armor\n50%", Text(field, "Text"));

        var drop = Ui<UIInventoryDropSlot>("Drop", null);
        object dropped = null;
        drop.OnDropInventoryItem += s => dropped = s;
        drop.OnDropEquippedItem += s => dropped = s;
        var equipped = Ui<UIInventoryEquipSlot>("Equipped", null);
        var item = equipped.gameObject.AddComponent<UIInventoryItemSlot>();
        equipped.ContentID = 1;
        // Both events write to the same variable. With only the equip slot holding content, the
        // drop reports the equip slot. Once the item slot on the same object holds 101, the drop
        // reports the item slot.
        drop.OnDrop(new PointerEventData(null) { pointerDrag = item.gameObject });
        Assert.Same(equipped, dropped);
        item.ContentID = 101;
        drop.OnDrop(new PointerEventData(null) { pointerDrag = item.gameObject });
        Assert.Same(item, dropped);
    }
}
