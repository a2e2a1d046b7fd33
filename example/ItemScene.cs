// Issue 9's part of the Main scene: a chest the player can open, 3 m to the player's right, with the container screen
// prefab it opens. Build it after HudScene, before the first frame. The physics contact and the key are the host's:
//   send Chest OnTriggerEnter Player      the player walks into the chest's trigger (the HUD shows "Open")
//   button Interact                       opens the screen (root "ChestMenu(Clone)", screen "Screen" under it)
//   send ChestMenu(Clone)/Screen/Slots/Slot(Clone) OnPointerDown   selects the first slot shown
//   click ChestMenu(Clone)/Screen/Move    takes (or gives) it; a stack asks how many: click .../Screen/Quantity/OK
//   click .../Screen/MoveAll, .../Next, .../Previous, .../Close; send .../Screen/GiveTab OnPointerDown for Give mode
// Take All, Give All and Close log what the chest and the inventory hold.
using System.Collections.Generic;
using System.Linq;
using Beldavik.UI;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public static class ItemScene
{
    public static void Build()
    {
        var player = PlayerController.GetInstance();
        var inventory = player.GetComponent<Inventory>();
        // In the game the HUD is the player's UI, made from its m_uiPrefab on Start; the example builds it as a scene
        // object (HudScene), so the player is given that object as its UI instance.
        Inspector.Set(player, "m_uiInstance", UIInterface.Instance.gameObject);
        inventory.GoldValueChanged += gold => Debug.Log("Gold: " + gold);

        var sound = new GameObject("ChestTransaction");
        new GameObject("ChestTransaction 1").transform.SetParent(sound.transform, false);
        sound.transform.GetChild(0).gameObject.AddComponent<SoundGroupVariation>();

        var go = new GameObject("Chest");
        go.SetActive(false);
        go.transform.position = new Vector3(3f, 0f, 0f);
        go.AddComponent<BoxCollider>().isTrigger = true;
        ItemContainer chest = go.AddComponent<ItemContainer>();
        Inspector.Set(chest, "m_maxSlotsPerPage", 6);
        Inspector.Set(chest, "m_pages", new List<ItemContainer.Page>
        {
            Page(Usable(ItemDatabase.GoldItemID, 50), Usable(101, 5), Equipable(1)),
            Page(Usable(102, 2), Equipable(3)),
        });
        Inspector.Set(chest, "m_screenPrefab", ScreenPrefab(chest, inventory));
        go.SetActive(true);
        Debug.Log("Chest ready: " + Contents(chest.Pages.SelectMany(p => p.items)));
    }

    /// <summary>
    /// The container screen prefab: a root whose menu state machine opens the screen on start, the screen with gold,
    /// item details, Move and MoveAll buttons, paging and Close buttons, Take and Give tabs, a slot template (4 shown),
    /// a dialog box and a quantity popup.
    /// </summary>
    static GameObject ScreenPrefab(ItemContainer chest, Inventory inventory)
    {
        var assets = new GameObject("ChestAssets");
        assets.SetActive(false);
        MenuStateMachine menus = Ui<MenuStateMachine>("ChestMenu", assets.transform);
        UIItemContainerScreen screen = Ui<UIItemContainerScreen>("Screen", menus);
        screen.ID = "UIItemContainerScreen";
        Inspector.Set(menus, "m_states", new MenuState[] { screen });
        Inspector.Set(menus, "m_startState", screen.ID);

        UIDialogBox dialog = Ui<UIDialogBox>("Dialog", screen, false);
        Inspector.Set(dialog, "m_message", Ui<Text>("Message", dialog));
        Inspector.Set(dialog, "m_okButton", Ui<Button>("OK", dialog));
        Inspector.Set(dialog, "m_acceptButton", Ui<Button>("Accept", dialog));
        Inspector.Set(dialog, "m_declineButton", Ui<Button>("Decline", dialog));
        UIQuantityPopup popup = Ui<UIQuantityPopup>("Quantity", screen, false);
        Inspector.Set(popup, "m_slider", Ui<Slider>("Slider", popup));
        Inspector.Set(popup, "m_quantityText", Ui<Text>("Text", popup));
        Inspector.Set(popup, "m_okButton", Ui<Button>("OK", popup));

        Button move = Ui<Button>("Move", screen);
        Ui<Text>("Text", move);
        move.onClick.AddListener(screen.MoveSelectedItem);
        Button moveAll = Ui<Button>("MoveAll", screen);
        Ui<Text>("Text", moveAll);
        moveAll.onClick.AddListener(screen.MoveAllItems);
        moveAll.onClick.AddListener(() => Report(chest, inventory));
        Ui<Button>("Next", screen).onClick.AddListener(screen.ShowNextItems);
        Ui<Button>("Previous", screen).onClick.AddListener(screen.ShowPreviousItems);
        Button close = Ui<Button>("Close", screen);
        close.onClick.AddListener(screen.Close);
        close.onClick.AddListener(() => Report(chest, inventory));

        UIItemContainerSlot slot = Ui<UIItemContainerSlot>("Slot", screen, false);
        RectTransform slotRoot = Ui<RectTransform>("Root", slot);
        Inspector.Set(slot, "m_root", slotRoot);
        Inspector.Set(slot, "m_selectedOverlay", Ui<Image>("Selected", slot));
        Inspector.Set(slot, "m_itemIcon", Ui<Image>("Icon", slotRoot));
        Inspector.Set(slot, "m_itemStackSize", Ui<Text>("Stack", slotRoot));

        var tabs = new UIItemContainerTab[2];
        foreach (ItemContainerMode mode in new[] { ItemContainerMode.Take, ItemContainerMode.Give })
        {
            tabs[(int)mode] = Ui<UIItemContainerTab>(mode + "Tab", screen);
            Inspector.Set(tabs[(int)mode], "m_mode", mode);
        }

        Inspector.Set(screen, "m_dialogBox", dialog);
        Inspector.Set(screen, "m_quantityPopup", popup);
        Inspector.Set(screen, "m_playerGoldText", Ui<Text>("Gold", screen));
        Inspector.Set(screen, "m_itemIconImage", Ui<Image>("Icon", screen));
        Inspector.Set(screen, "m_itemNameText", Ui<Text>("Name", screen));
        Inspector.Set(screen, "m_itemLevelText", Ui<Text>("Level", screen));
        Inspector.Set(screen, "m_itemDescriptionText", Ui<Text>("Description", screen));
        Inspector.Set(screen, "m_itemStatsText", Ui<Text>("Stats", screen));
        Inspector.Set(screen, "m_transactionButton", move);
        Inspector.Set(screen, "m_moveAllButton", moveAll);
        Inspector.Set(screen, "m_itemSlotTemplate", slot.gameObject);
        Inspector.Set(screen, "m_itemSlotRoot", Ui<RectTransform>("Slots", screen));
        Inspector.Set(screen, "m_numberOfSlots", 4);
        Inspector.Set(screen, "m_transactionSoundGroup", "ChestTransaction");
        Inspector.Set(screen, "m_tabs", tabs);
        return menus.gameObject;
    }

    static void Report(ItemContainer chest, Inventory inventory)
    {
        Debug.Log("Chest holds: " + Contents(chest.Pages.SelectMany(p => p.items)) + "; inventory holds: "
            + Contents(inventory.UsableItemPages.Concat(inventory.EquipableItemPages).SelectMany(p => p)) + ", gold " + inventory.Gold);
    }

    /// <summary>The item stacks by display name, e.g. "Health Potion x5, Iron Sword".</summary>
    static string Contents(IEnumerable<ItemStack> stacks)
    {
        string[] names = stacks.Where(s => !s.IsEmpty).Select(s => s.itemType == ItemType.Usable
            ? ItemDatabase.GetUsable(s.id).displayName + " x" + s.stackSize
            : ItemDatabase.GetEquipable(s.id).displayName).ToArray();
        return names.Length > 0 ? string.Join(", ", names) : "nothing";
    }

    static ItemContainer.Page Page(params ItemStack[] items) { return new ItemContainer.Page { items = items }; }

    static ItemStack Usable(int id, int count) { return new ItemStack { id = id, itemType = ItemType.Usable, stackSize = count }; }

    static ItemStack Equipable(int id) { return new ItemStack { id = id, itemType = ItemType.Equipable, stackSize = 1 }; }

    /// <summary>A new UI object (with a RectTransform) holding one component, so that its fields are set before Awake runs.</summary>
    static T Ui<T>(string name, Component parent, bool active = true) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }
}
