// Issue 11's part of the Main scene: the cloud save sync menu and the gem shop in their own menu state machine (root
// object "CloudMenus"), with the dialog and loading boxes they share, on the Google Play stand-in. The player is signed
// in to Google Play and the Play Store lists three products; billing answers unpaid, so a purchase fails. Call Build
// once the player is active (the player's gem shop opens the shop). Paths for the click command: CloudMenus/SyncButton
// opens the sync menu; CloudMenus/SaveSync/Local/<n> and CloudMenus/SaveSync/Cloud/<n> select a save (n from 0);
// CloudMenus/SaveSync/Upload, UploadAll, Download, DownloadAll, Delete, Back; CloudMenus/Dialog/OK, Accept, Decline.
// The GemShop input button opens the shop: CloudMenus/CashShop/Next, Previous, Buy, Back. What the screen would show
// is printed: a dialog's message, a listed save's title, the selected product.
using Beldavik.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class CloudScene
{
    public static void Build()
    {
        GooglePlayService.IsConnected = true;
        // The Play Store's list outlives the scenes: it is filled the first time Main is built only.
        if (GooglePlayService.Billing.Products.Count == 0)
            foreach (string sku in new[] { "gems_100", "no_ads", "gems_500" })
            {
                GooglePlayService.Billing.Products.Add(new GoogleProductTemplate
                {
                    SKU = sku,
                    Title = sku == "no_ads" ? "No Ads" : sku.Substring(5) + " Gems",
                    Description = sku == "no_ads" ? "Removes the ads for good." : "A pouch of gems.",
                    LocalizedPrice = sku == "gems_100" ? "$0.99" : sku == "no_ads" ? "$2.99" : "$3.99",
                    NonConsumable = sku == "no_ads",
                    Icon = new Sprite { name = sku }
                });
            }

        MenuStateMachine menus = Ui<MenuStateMachine>("CloudMenus", null, null, false);
        UIDialogBox dialog = Ui<UIDialogBox>("Dialog", menus, null, false);
        Inspector.Set(dialog, "m_message", Shown(Ui<Text>("Message", dialog)));
        foreach (string name in new[] { "OK", "Accept", "Decline" })
            Inspector.Set(dialog, "m_" + name.ToLower() + "Button", Ui<Button>(name, dialog));
        UILoadingDialogBox loading = Ui<UILoadingDialogBox>("Loading", menus, null, false);
        Inspector.Set(loading, "m_message", Shown(Ui<Text>("Message", loading)));

        UISaveSyncMenu sync = BuildSyncMenu(menus, dialog, loading);
        UICashShopScreen shop = BuildShop(menus, dialog, loading);
        Inspector.Set(menus, "m_states", new MenuState[] { sync, shop });
        Ui<Button>("SyncButton", menus).onClick.AddListener(() => menus.PushState(sync.ID));
        Inspector.Set(PlayerController.GetInstance().GemItemShop, "m_menuStateMachine", menus);
        menus.gameObject.SetActive(true);
        Debug.Log("Cloud menus ready: save sync menu; gem shop with " + GooglePlayService.Billing.Products.Count + " products; signed in to Google Play");
    }

    static UISaveSyncMenu BuildSyncMenu(MenuStateMachine menus, UIDialogBox dialog, UILoadingDialogBox loading)
    {
        UISaveSyncMenu sync = Ui<UISaveSyncMenu>("SaveSync", menus);
        sync.ID = "UISaveSyncMenu";
        Inspector.Set(sync, "m_dialogBox", dialog);
        Inspector.Set(sync, "m_loadingDialogBox", loading);
        Inspector.Set(sync, "m_uploadButton", Ui<Button>("Upload", sync, sync.UploadSave));
        Inspector.Set(sync, "m_uploadAllButton", Ui<Button>("UploadAll", sync, sync.UploadAllSaves));
        Inspector.Set(sync, "m_downloadButton", Ui<Button>("Download", sync, sync.DownloadSave));
        Inspector.Set(sync, "m_downloadAllButton", Ui<Button>("DownloadAll", sync, sync.DownloadAllSaves));
        Inspector.Set(sync, "m_deleteButton", Ui<Button>("Delete", sync, sync.DeleteCloudSave));
        Ui<Button>("Back", sync, sync.GoBack);
        Inspector.Set(sync, "m_onGoBack", Event(menus.PopState));

        UISyncSaveGameEntry entry = Ui<UISyncSaveGameEntry>("Entry", sync, null, false);
        Inspector.Set(entry, "m_title", Shown(Ui<Text>("Title", entry)));
        Inspector.Set(entry, "m_date", Ui<Text>("Date", entry));
        Inspector.Set(entry, "m_selectionHighlight", Ui<Image>("Highlight", entry, null, false).gameObject);
        entry.gameObject.AddComponent<Button>().onClick.AddListener(entry.OnClick);
        entry.gameObject.AddComponent<EntryName>();
        Inspector.Set(sync, "m_saveEntryTemplate", entry.gameObject);
        Inspector.Set(sync, "m_localSaveEntryRoot", Ui<RectTransform>("Local", sync));
        Inspector.Set(sync, "m_cloudSaveEntryRoot", Ui<RectTransform>("Cloud", sync));
        return sync;
    }

    static UICashShopScreen BuildShop(MenuStateMachine menus, UIDialogBox dialog, UILoadingDialogBox loading)
    {
        UICashShopScreen shop = Ui<UICashShopScreen>("CashShop", menus);
        shop.ID = "UICashShopScreen";
        Inspector.Set(shop, "m_dialogBox", dialog);
        Inspector.Set(shop, "m_loadingBox", loading);
        Inspector.Set(shop, "m_itemName", Shown(Ui<Text>("Name", shop)));
        Inspector.Set(shop, "m_itemDescription", Shown(Ui<Text>("Description", shop)));
        Inspector.Set(shop, "m_itemPrice", Shown(Ui<Text>("Price", Ui<Image>("PriceTag", shop))));
        Inspector.Set(shop, "m_buyButton", Ui<Button>("Buy", shop, shop.BuyItem));
        Inspector.Set(shop, "m_backButton", Ui<Button>("Back", shop, shop.GoBack));
        Ui<Button>("Next", shop, shop.SelectNextItem);
        Ui<Button>("Previous", shop, shop.SelectPreviousItem);
        Inspector.Set(shop, "m_onGoBack", Event(menus.PopState));

        UICashShopSlot slot = Ui<UICashShopSlot>("Slot", shop, null, false);
        slot.gameObject.AddComponent<Animator>();
        Inspector.Set(slot, "m_icon", Ui<Image>("Icon", slot));
        Inspector.Set(slot, "m_selectedAnimState", "Selected");
        Inspector.Set(slot, "m_deselectedAnimState", "Deselected");
        Inspector.Set(shop, "m_slotTemplate", slot.gameObject);
        Inspector.Set(shop, "m_slotRoot", Ui<RectTransform>("Slots", shop));
        Inspector.Set(shop, "m_slotSpacing", 300f);
        Inspector.Set(shop, "m_slotScrollSpeed", 1500f);
        return shop;
    }

    static UnityEvent Event(UnityAction action)
    {
        var unityEvent = new UnityEvent();
        unityEvent.AddListener(action);
        return unityEvent;
    }

    /// <summary>A new UI object (with a RectTransform) holding one component; a button gets its click action.</summary>
    static T Ui<T>(string name, Component parent, UnityAction onClick = null, bool active = true) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        T component = typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
        if (onClick != null) ((Button)(Component)component).onClick.AddListener(onClick);
        return component;
    }

    internal static Text Shown(Text text)
    {
        text.gameObject.AddComponent<ShownText>();
        return text;
    }

    /// <summary>Prints a text when it is shown or changes while shown, as the screen would show it.</summary>
    class ShownText : MonoBehaviour
    {
        string m_shown;

        void LateUpdate()
        {
            MenuState state = GetComponentInParent<MenuState>();
            string shown = state == null || state.VisibleInHierarchy ? GetComponent<Text>().text : null;
            Transform owner = transform.parent;
            string label = owner.GetComponent<UISaveGameEntry>() != null ? owner.parent.name + "/" + owner.name : owner.name;
            if (shown != m_shown && !string.IsNullOrEmpty(shown)) Debug.Log("[" + label + "] " + shown);
            m_shown = shown;
        }

        void OnDisable()
        {
            m_shown = null;
        }
    }

    /// <summary>Names a listed save entry after its place in its list, so that a click finds it (CloudMenus/SaveSync/Local/0).</summary>
    class EntryName : MonoBehaviour
    {
        void Start()
        {
            name = transform.GetSiblingIndex().ToString();
        }
    }
}
