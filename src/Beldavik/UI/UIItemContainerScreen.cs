/*
 * Lets the player move items between their inventory and an item container through a fixed grid of
 * slots. The mode decides which side is listed: Take shows the container's items and Give shows
 * the player's, and the buttons move the selected item or everything toward the other side. Paging
 * uses the last or first visible slot as a cursor (type, page, index) into the listed store and
 * walks it with the Find helpers. After a move, DestroySlotContent removes the entry and shifts
 * the remaining slots. Entering pauses time and hides the player UI, and Close undoes both before
 * destroying the screen's parent object.
 */
namespace Beldavik.UI
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using DarkTonic.MasterAudio;

    public class UIItemContainerScreen : MenuState
    {
        [SerializeField]
        [Header("Parameters")]
        private UIDialogBox m_dialogBox;
        [SerializeField]
        private UIQuantityPopup m_quantityPopup;
        [SerializeField]
        private Text m_playerGoldText;
        [SerializeField]
        private Image m_itemIconImage;
        [SerializeField]
        private Text m_itemNameText;
        [SerializeField]
        private Text m_itemLevelText;
        [SerializeField]
        private Text m_itemDescriptionText;
        [SerializeField]
        private Text m_itemStatsText;
        [SerializeField]
        private Button m_transactionButton;
        [SerializeField]
        private Button m_moveAllButton;
        [SerializeField]
        private GameObject m_itemSlotTemplate;
        [SerializeField]
        private RectTransform m_itemSlotRoot;
        /// <summary>
        /// Number of slots cloned in Awake; a page of the list never shows more items than this.
        /// </summary>
        [SerializeField]
        private int m_numberOfSlots;
        /// <summary>
        /// MasterAudio sound group played after a successful take.
        /// </summary>
        [SerializeField]
        private string m_transactionSoundGroup;
        /// <summary>
        /// Each tab carries a mode; clicking one switches m_mode and relists.
        /// </summary>
        [SerializeField]
        private UIItemContainerTab[] m_tabs;

        private PlayerController m_playerController;
        private Inventory m_inventory;
        private ItemContainer m_itemContainer;
        /// <summary>
        /// Decides both which store the slots list and which way a move goes; Awake starts it at
        /// Take.
        /// </summary>
        private ItemContainerMode m_mode;

        /// <summary>
        /// Null while nothing is selected; the transaction button is interactable only while this
        /// is set.
        /// </summary>
        private UIItemContainerSlot m_selectedSlot;
        /// <summary>
        /// Built once in Awake; the paging code keeps the visible slots as one unbroken run in
        /// store order, which is what lets the first and last visible slot act as cursors.
        /// </summary>
        private UIItemContainerSlot[] m_slots;

        /// <summary>
        /// Raised by Close just before the screen's parent object is destroyed.
        /// </summary>
        public event System.Action<UIItemContainerScreen> Closed;

        /// <summary>
        /// Needs the player to exist already, since it takes the Inventory from
        /// PlayerController.GetInstance() and subscribes to its gold changes; the slot and tab
        /// handlers hooked here are removed in OnDestroy.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_playerController = PlayerController.GetInstance();
            m_inventory = m_playerController.GetComponent<Inventory>();
            m_itemContainer = null;
            m_selectedSlot = null;
            m_mode = ItemContainerMode.Take;
            m_inventory.GoldValueChanged += HandleGoldValueChanged;

            m_playerGoldText.text = m_inventory.Gold.ToString();
            HideItemProperties();
            CreateItemSlots();

            foreach(UIItemContainerTab tab in m_tabs)
            {
                tab.Clicked += HandleTabClicked;
            }

            m_transactionButton.interactable = false;
            // Button captions use the enum name, so Take mode reads "Take" and "Take All".
            m_transactionButton.GetComponentInChildren<Text>().text = m_mode.ToString();
            m_moveAllButton.GetComponentInChildren<Text>().text = string.Format("{0} All", m_mode);
        }

        /// <summary>
        /// Clones the slot template m_numberOfSlots times under m_itemSlotRoot, giving each its
        /// position as Index and hooking its click.
        /// </summary>
        private void CreateItemSlots()
        {
            // The template is switched on while cloning so each clone starts active and its Awake
            // runs during Instantiate, before the Index, handler and Hide calls below. It is
            // switched off again afterwards so the template itself never shows.
            m_itemSlotTemplate.SetActive(true);

            m_slots = new UIItemContainerSlot[m_numberOfSlots];
            for(int i = 0; i < m_slots.Length; i += 1)
            {
                GameObject clone = Instantiate(m_itemSlotTemplate);
                // Passing false keeps the template's local layout values instead of preserving its
                // world position under the new parent.
                clone.transform.SetParent(m_itemSlotRoot, false);
                clone.transform.SetAsLastSibling();

                m_slots[i] = clone.GetComponent<UIItemContainerSlot>();
                m_slots[i].Index = i;
                m_slots[i].Clicked += HandleSlotClicked;
                m_slots[i].Hide();
            }

            m_itemSlotTemplate.SetActive(false);
        }

        private void OnDestroy()
        {
            // The inventory lives on the player and can outlive this screen, so the gold handler
            // is removed to stop it reaching a destroyed screen.
            if(m_inventory != null)
            {
                m_inventory.GoldValueChanged -= HandleGoldValueChanged;
            }

            foreach(UIItemContainerSlot slot in m_slots)
            {
                slot.Clicked -= HandleSlotClicked;
            }

            foreach(UIItemContainerTab tab in m_tabs)
            {
                tab.Clicked -= HandleTabClicked;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Re-syncs the tabs' look with m_mode; when a container is already set, the list is
            // rebuilt from its first item.
            OnModeChanged();

            if(m_itemContainer != null)
            {
                ClearAllSlots();
                ShowNextItems();
            }

            // Hides the player UI and pauses game time while the screen is up; Close reverses
            // both.
            m_playerController.UI.SetActive(false);
            TimeManager.Pause();
        }

        public void SetItemContainer(ItemContainer itemContainer)
        {
            // Only the first non-null container is accepted, and later calls are ignored while one
            // is set; accepting it rebuilds the list from the start.
            if(m_itemContainer == null && itemContainer != null)
            {
                m_itemContainer = itemContainer;
                ClearAllSlots();
                ShowNextItems();
            }
        }

        public void ShowNextItems()
        {
            InternalShowNextItems();
        }

        /// <summary>
        /// Fills the slots, starting at slot 0, with the items that follow the last visible one,
        /// and returns true if at least one slot got an item.
        /// </summary>
        private bool InternalShowNextItems()
        {
            // The last visible slot is the cursor; -1 means nothing is shown, so the scan starts
            // at the beginning of the store.
            int lastIndex = -1;
            for(int i = m_slots.Length - 1; i >= 0; i -= 1)
            {
                if(!m_slots[i].IsHidden)
                {
                    lastIndex = i;
                    break;
                }
            }

            // With no cursor, (Usable, page 0, index -1) sits just before the first entry, so the
            // first Find call checks index 0 of page 0.
            ItemType itemType = lastIndex >= 0 ? m_slots[lastIndex].Content : ItemType.Usable;
            int itemIndex = lastIndex >= 0 ? m_slots[lastIndex].ContentIndex : -1;
            int itemPageIndex = lastIndex >= 0 ? m_slots[lastIndex].ContentPage : 0;

            int index = 0;
            bool cleared = false;
            bool success = false;
            // Each Find call moves the ref cursor onto the item it returns, so the next pass
            // continues right after the item just placed.
            do
            {
                if(m_mode == ItemContainerMode.Take)
                {
                    success = FindNextContainerItem(ref itemPageIndex, ref itemIndex, ref itemType);
                }
                else
                {
                    success = FindNextPlayerItem(ref itemPageIndex, ref itemIndex, ref itemType);
                }

                if(!success)
                {
                    break;
                }

                // Slots are cleared only once a following item is known, so paging past the end
                // leaves the current items on screen. Example: with 8 full slots and 3 items after
                // them, the slots are cleared, slots 0-2 are filled and 3-7 stay hidden.
                if(lastIndex >= 0 && !cleared)
                {
                    ClearAllSlots();
                    cleared = true;
                }

                UpdateSlotContent(itemType, itemPageIndex, itemIndex, index);
                index += 1;

            } while(index < m_slots.Length);

            return index != 0;
        }

        public void ShowPreviousItems()
        {
            InternalShowPreviousItems();
        }

        /// <summary>
        /// Pages backward: fills the slots from the last one downward with the items before the
        /// first visible slot, and returns true if any were placed.
        /// </summary>
        private bool InternalShowPreviousItems()
        {
            // Find the first visible slot.
            int firstIndex = -1;
            for(int i = 0; i < m_slots.Length; i += 1)
            {
                if(!m_slots[i].IsHidden)
                {
                    firstIndex = i;
                    break;
                }
            }

            // Nothing visible means there is no cursor to page back from.
            if(firstIndex < 0)
            {
                return false;
            }

            ItemType itemType = m_slots[firstIndex].Content;
            int itemIndex = m_slots[firstIndex].ContentIndex;
            int itemPageIndex = m_slots[firstIndex].ContentPage;

            // Filling from the end puts the item just before the cursor into the last slot.
            // Example: with 8 slots and only 3 earlier items, slots 7, 6 and 5 are filled and 0-4
            // stay hidden.
            int index = m_slots.Length - 1;
            bool cleared = false;
            bool success = false;
            do
            {
                if(m_mode == ItemContainerMode.Take)
                {
                    success = FindPreviousContainerItem(ref itemPageIndex, ref itemIndex, ref itemType);
                }
                else
                {
                    success = FindPreviousPlayerItem(ref itemPageIndex, ref itemIndex, ref itemType);
                }

                if(!success)
                {
                    break;
                }

                // A visible cursor always exists here, so the first item found always clears the
                // old page.
                if(!cleared)
                {
                    ClearAllSlots();
                    cleared = true;
                }

                UpdateSlotContent(itemType, itemPageIndex, itemIndex, index);
                index -= 1;

            } while(index >= 0);

            // index has moved off the last slot exactly when at least one item was placed.
            return index != m_slots.Length - 1;
        }

        public void MoveSelectedItem()
        {
            // Moves run as coroutines because a usable stack larger than one first waits on the
            // quantity popup.
            if(m_selectedSlot != null)
            {
                if(m_mode == ItemContainerMode.Take)
                {
                    StartCoroutine(TakeSelectedItem());
                }
                else
                {
                    StartCoroutine(GiveSelectedItem());
                }
            }
        }

        /// <summary>
        /// Moves the selected container entry into the inventory. For usables, AddUsableItem
        /// returns the count it could not fit, so quantity - retQuantity is what actually moved.
        /// </summary>
        private IEnumerator TakeSelectedItem()
        {
            // The slot index is read before any wait so the slot can later be removed by position.
            int slotIndex = m_selectedSlot.Index;
            if(m_selectedSlot.Content == ItemType.Usable)
            {
                int quantity = 1;
                if(m_selectedSlot.ContentStackSize > 1)
                {
                    UIQuantityPopup.Task task = m_quantityPopup.Open(1, m_selectedSlot.ContentStackSize);
                    yield return task;
                    quantity = task.Quantity;
                }

                int retQuantity = m_inventory.AddUsableItem(m_selectedSlot.ContentID, quantity);
                // retQuantity equal to quantity means nothing moved, and the container is left
                // unchanged.
                if(retQuantity < quantity)
                {
                    // Example: stack 10, asked for 6, inventory takes 4 (retQuantity 2): the
                    // container entry and the slot drop to 6. If the whole stack moved, the slot
                    // is removed instead.
                    int stackSize = m_selectedSlot.ContentStackSize - (quantity - retQuantity);
                    if(stackSize > 0)
                    {
                        m_itemContainer.ChangeUsableItemStackSize(
                            stackSize,
                            m_selectedSlot.ContentPage,
                            m_selectedSlot.ContentIndex
                        );

                        m_selectedSlot.SetStackSize(stackSize);
                        MasterAudio.PlaySound(m_transactionSoundGroup);
                    }
                    else
                    {
                        DeselectCurrentSlot();
                        DestroySlotContent(slotIndex);
                        MasterAudio.PlaySound(m_transactionSoundGroup);
                    }
                }

                // Any leftover, whether all or part of the request, is reported; the wording
                // depends on whether more than one was asked for.
                if(retQuantity > 0)
                {
                    if(quantity > 1)
                    {
                        m_dialogBox.Open("You don't have enough free space in the inventory to take the desired quantity.",
                            UIDialogBox.ButtonLayout.OK);
                    }
                    else
                    {
                        m_dialogBox.Open(
                        "You don't have enough free space in the inventory to take the selected item.",
                        UIDialogBox.ButtonLayout.OK);
                    }
                }
            }
            else
            {
                // Equipables move whole; on success the entry leaves the container and the slot
                // list closes the gap.
                if(m_inventory.AddEquipableItem(m_selectedSlot.ContentID))
                {
                    DeselectCurrentSlot();
                    DestroySlotContent(slotIndex);
                    MasterAudio.PlaySound(m_transactionSoundGroup);
                }
                else
                {
                    m_dialogBox.Open(
                        "You don't have enough free space in the inventory to take this item.",
                        UIDialogBox.ButtonLayout.OK
                    );
                }
            }
        }

        /// <summary>
        /// Mirror of TakeSelectedItem from the inventory into the container, with no sound. Usables
        /// whose CanBeStoredInContainer is false are refused before any popup opens.
        /// </summary>
        private IEnumerator GiveSelectedItem()
        {
            int slotIndex = m_selectedSlot.Index;
            if(m_selectedSlot.Content == ItemType.Usable)
            {
                UsableItem item = ItemDatabase.GetUsable(m_selectedSlot.ContentID);
                if(item.CanBeStoredInContainer)
                {
                    int quantity = 1;
                    if(m_selectedSlot.ContentStackSize > 1)
                    {
                        UIQuantityPopup.Task task = m_quantityPopup.Open(1, m_selectedSlot.ContentStackSize);
                        yield return task;
                        quantity = task.Quantity;
                    }

                    // The container's AddUsableItem also returns the count it could not place, and
                    // the inventory stack is lowered by what moved.
                    int retQuantity = m_itemContainer.AddUsableItem(item, quantity);
                    if(retQuantity < quantity)
                    {
                        int stackSize = m_selectedSlot.ContentStackSize - (quantity - retQuantity);
                        if(stackSize > 0)
                        {
                            m_inventory.ChangeUsableItemStackSize(
                                stackSize,
                                m_selectedSlot.ContentPage,
                                m_selectedSlot.ContentIndex
                            );

                            m_selectedSlot.SetStackSize(stackSize);
                        }
                        else
                        {
                            DeselectCurrentSlot();
                            DestroySlotContent(slotIndex);
                        }
                    }

                    if(retQuantity > 0)
                    {
                        if(quantity > 1)
                        {
                            m_dialogBox.Open("The container doesn't have enough free space for you to store the desired quantity.",
                                UIDialogBox.ButtonLayout.OK);
                        }
                        else
                        {
                            m_dialogBox.Open(
                            "The container doesn't have enough free space for you to store the selected item.",
                            UIDialogBox.ButtonLayout.OK);
                        }
                    }
                }
                else
                {
                    m_dialogBox.Open(
                        "The item you are trying to store is a quest item and can't be removed from the inventory.",
                        UIDialogBox.ButtonLayout.OK);
                }
            }
            else
            {
                if(m_itemContainer.AddEquipableItem(ItemDatabase.GetEquipable(m_selectedSlot.ContentID)))
                {
                    DeselectCurrentSlot();
                    DestroySlotContent(slotIndex);
                }
                else
                {
                    m_dialogBox.Open(
                        "The container doesn't have enough free space for you to store this item.",
                        UIDialogBox.ButtonLayout.OK);
                }
            }
        }

        public void MoveAllItems()
        {
            // Both variants end by rebuilding the list from the first remaining item.
            if(m_mode == ItemContainerMode.Take)
            {
                TakeAllItems();
            }
            else
            {
                GiveAllItems();
            }
        }

        /// <summary>
        /// Walks the container's pages and slots in order, skipping empty entries (id -1). A usable
        /// stack that fits fully is destroyed in the container. One that fits only partly keeps the
        /// leftover there and ends the run, as does the first equipable the inventory refuses.
        /// </summary>
        private void TakeAllItems()
        {
            for(int p = 0; p < m_itemContainer.Pages.Count; p += 1)
            {
                ItemContainer.Page page = m_itemContainer.Pages[p];
                for(int i = 0; i < page.items.Length; i += 1)
                {
                    if(page.items[i].id == -1)
                    {
                        continue;
                    }

                    if(page.items[i].itemType == ItemType.Usable)
                    {
                        int retQuantity = m_inventory.AddUsableItem(page.items[i].id, page.items[i].stackSize);
                        if(retQuantity == 0)
                        {
                            m_itemContainer.DestroyItem(page.items[i].itemType, p, i);
                        }
                        else
                        {
                            // retQuantity is the part the inventory could not take; it stays
                            // behind as this entry's new stack size.
                            m_itemContainer.ChangeUsableItemStackSize(retQuantity, p, i);
                            // Clearing and then showing from an empty grid restarts the list at
                            // the first remaining item.
                            ClearAllSlots();
                            ShowNextItems();
                            return;
                        }
                    }
                    else
                    {
                        if(m_inventory.AddEquipableItem(page.items[i].id))
                        {
                            m_itemContainer.DestroyItem(page.items[i].itemType, p, i);
                        }
                        else
                        {
                            ClearAllSlots();
                            ShowNextItems();
                            return;
                        }
                    }
                }
            }

            ClearAllSlots();
            ShowNextItems();
        }

        /// <summary>
        /// Usable pages go first, then equipable pages; quest items and Fists stay in the inventory,
        /// and it stops at the first item that doesn't fully fit.
        /// </summary>
        private void GiveAllItems()
        {
            for(int p = 0; p < m_inventory.UsableItemPages.Count; p += 1)
            {
                ItemStack[] page = m_inventory.UsableItemPages[p];
                for(int i = 0; i < page.Length; i += 1)
                {
                    // Empty slots and non-storable usables are passed over without stopping the
                    // run.
                    if(page[i].id == -1 || !ItemDatabase.GetUsable(page[i].id).CanBeStoredInContainer)
                    {
                        continue;
                    }

                    int retQuantity = m_itemContainer.AddUsableItem(page[i].id, page[i].stackSize);
                    if(retQuantity == 0)
                    {
                        m_inventory.DestroyInventoryItemInSlot(page[i].itemType, p, i);
                    }
                    else
                    {
                        // The leftover stays in the inventory slot as its new stack size, and the
                        // run stops.
                        m_inventory.ChangeUsableItemStackSize(retQuantity, p, i);
                        ClearAllSlots();
                        ShowNextItems();
                        return;
                    }
                }
            }

            for(int p = 0; p < m_inventory.EquipableItemPages.Count; p += 1)
            {
                ItemStack[] page = m_inventory.EquipableItemPages[p];
                for(int i = 0; i < page.Length; i += 1)
                {
                    // Fists is matched by id, so it is skipped wherever it sits.
                    if(page[i].id == -1 || page[i].id == ItemDatabase.FistsItemID)
                    {
                        continue;
                    }

                    if(m_itemContainer.AddEquipableItem(page[i].id))
                    {
                        m_inventory.DestroyInventoryItemInSlot(page[i].itemType, p, i);
                    }
                    else
                    {
                        ClearAllSlots();
                        ShowNextItems();
                        return;
                    }
                }
            }

            ClearAllSlots();
            ShowNextItems();
        }

        public void Close()
        {
            // Unpauses and restores the player UI, then notifies Closed listeners while the screen
            // still exists, and only then destroys the parent object, which takes this screen with
            // it.
            TimeManager.UnPause();
            m_playerController.UI.SetActive(true);

            if(Closed != null)
            {
                Closed(this);
            }

            Destroy(gameObject.transform.parent.gameObject);
        }

        /// <summary>
        /// Searches forward from just after (pageIndex, itemIndex) for the next container entry,
        /// skipping empty entries and Fists equipables; the incoming itemType is not read. On
        /// success the refs point at the entry found.
        /// </summary>
        private bool FindNextContainerItem(ref int pageIndex, ref int itemIndex, ref ItemType itemType)
        {
            for(int p = pageIndex; p < m_itemContainer.Pages.Count; p += 1)
            {
                for(int i = itemIndex + 1; i < m_itemContainer.MaxSlotsPerPage; i += 1)
                {
                    // && binds tighter than ||, so this reads (Equipable and Fists) or empty.
                    if(m_itemContainer.Pages[p].items[i].itemType == ItemType.Equipable &&
                       m_itemContainer.Pages[p].items[i].id == ItemDatabase.FistsItemID ||
                       m_itemContainer.Pages[p].items[i].id == -1)
                    {
                        continue;
                    }

                    pageIndex = p;
                    itemIndex = i;
                    itemType = m_itemContainer.Pages[p].items[i].itemType;
                    return true;
                }

                // Pages after the cursor's page are scanned from index 0.
                itemIndex = -1;
            }

            return false;
        }

        /// <summary>
        /// Within each page, usables are listed before equipables, and Fists is skipped; the
        /// cursor's item type decides in which of the two lists the scan resumes.
        /// </summary>
        private bool FindNextPlayerItem(ref int pageIndex, ref int itemIndex, ref ItemType itemType)
        {
            // The page count is taken for the cursor's type at entry.
            int pageCount = m_inventory.GetPageCount(itemType);
            int usableStart = m_inventory.MaxSlotsPerPage;
            int equipableStart = 0;

            for(int p = pageIndex; p < pageCount; p += 1)
            {
                // On the cursor's page only the list the cursor is in resumes past it. Example:
                // MaxSlotsPerPage 10 and cursor (Equipable, 4): the usable loop starts at 10 and
                // does nothing, and equipables are checked from 5 to 9.
                usableStart = itemType == ItemType.Usable ? itemIndex + 1 : m_inventory.MaxSlotsPerPage;
                equipableStart = itemType == ItemType.Equipable ? itemIndex + 1 : 0;

                for(int i = usableStart; i < m_inventory.MaxSlotsPerPage; i += 1)
                {
                    if(m_inventory.GetSlotID(ItemType.Usable, p, i) != -1)
                    {
                        itemType = ItemType.Usable;
                        pageIndex = p;
                        itemIndex = i;
                        return true;
                    }
                }

                for(int i = equipableStart; i < m_inventory.MaxSlotsPerPage; i += 1)
                {
                    int id = m_inventory.GetSlotID(ItemType.Equipable, p, i);
                    if(id != -1 && id != ItemDatabase.FistsItemID)
                    {
                        itemType = ItemType.Equipable;
                        pageIndex = p;
                        itemIndex = i;
                        return true;
                    }
                }

                // Reset to (Usable, -1) so the next page is scanned from its first usable and then
                // its first equipable.
                itemIndex = -1;
                itemType = ItemType.Usable;
            }

            return false;
        }

        /// <summary>
        /// Backward mirror of FindNextContainerItem: it scans down from just before itemIndex, and
        /// earlier pages from their last index.
        /// </summary>
        private bool FindPreviousContainerItem(ref int pageIndex, ref int itemIndex, ref ItemType itemType)
        {
            for(int p = pageIndex; p >= 0; p -= 1)
            {
                for(int i = itemIndex - 1; i >= 0; i -= 1)
                {
                    if(m_itemContainer.Pages[p].items[i].itemType == ItemType.Equipable &&
                       m_itemContainer.Pages[p].items[i].id == ItemDatabase.FistsItemID ||
                       m_itemContainer.Pages[p].items[i].id == -1)
                    {
                        continue;
                    }

                    pageIndex = p;
                    itemIndex = i;
                    itemType = m_itemContainer.Pages[p].items[i].itemType;
                    return true;
                }

                itemIndex = m_itemContainer.MaxSlotsPerPage;
            }

            return false;
        }

        /// <summary>
        /// Walks the reverse of FindNextPlayerItem's order: within a page, equipables are checked
        /// from high to low first, skipping Fists, then usables from high to low. A Usable cursor
        /// skips the equipable loop (start -1) and resumes usables below itself. An Equipable
        /// cursor resumes equipables below itself and then checks every usable.
        /// </summary>
        private bool FindPreviousPlayerItem(ref int pageIndex, ref int itemIndex, ref ItemType itemType)
        {
            int usableStart = m_inventory.MaxSlotsPerPage - 1;
            int equipableStart = -1;
            int id = -1;

            for(int p = pageIndex; p >= 0; p -= 1)
            {
                usableStart = itemType == ItemType.Usable ? itemIndex - 1 : m_inventory.MaxSlotsPerPage - 1;
                equipableStart = itemType == ItemType.Equipable ? itemIndex - 1 : -1;

                for(int i = equipableStart; i >= 0; i -= 1)
                {
                    id = m_inventory.GetSlotID(ItemType.Equipable, p, i);
                    if(id != -1 && id != ItemDatabase.FistsItemID)
                    {
                        itemType = ItemType.Equipable;
                        pageIndex = p;
                        itemIndex = i;
                        return true;
                    }
                }

                for(int i = usableStart; i >= 0; i -= 1)
                {
                    id = m_inventory.GetSlotID(ItemType.Usable, p, i);
                    if(id != -1)
                    {
                        itemType = ItemType.Usable;
                        pageIndex = p;
                        itemIndex = i;
                        return true;
                    }
                }

                // Reset to (Equipable, MaxSlotsPerPage) so the earlier page is read from its last
                // equipable downward and then from its last usable.
                itemIndex = m_inventory.MaxSlotsPerPage;
                itemType = ItemType.Equipable;
            }

            return false;
        }

        /// <summary>
        /// Binds slot slotIndex to the entry at (pageIndex, itemIndex) of itemType, reading id and
        /// stack size from the container in Take mode or from the inventory in Give mode.
        /// </summary>
        private void UpdateSlotContent(ItemType itemType, int pageIndex, int itemIndex, int slotIndex)
        {
            m_slots[slotIndex].Show();
            // Content is set before SetStackSize below, because the slot keeps a count only for
            // usables.
            m_slots[slotIndex].Content = itemType;
            m_slots[slotIndex].ContentIndex = itemIndex;
            m_slots[slotIndex].ContentPage = pageIndex;

            int id = m_mode == ItemContainerMode.Take ? m_itemContainer.Pages[pageIndex].items[itemIndex].id :
                m_inventory.GetSlotID(itemType, pageIndex, itemIndex);

            int stackSize = m_mode == ItemContainerMode.Take ? m_itemContainer.Pages[pageIndex].items[itemIndex].stackSize :
                m_inventory.GetSlotStackSize(itemType, pageIndex, itemIndex);

            if(itemType == ItemType.Usable)
            {
                UsableItem item = ItemDatabase.GetUsable(id);
                m_slots[slotIndex].ContentID = item.id;
                m_slots[slotIndex].SetIcon(item.inventoryIcon);
                m_slots[slotIndex].SetStackSize(stackSize);
            }
            else
            {
                EquipableItem item = ItemDatabase.GetEquipable(id);
                m_slots[slotIndex].ContentID = item.id;
                m_slots[slotIndex].SetIcon(item.inventoryIcon);
                m_slots[slotIndex].SetStackSize(stackSize);
            }
        }

        /// <summary>
        /// Removes the slot's entry from the store the mode names, then closes the gap on screen.
        /// </summary>
        private void DestroySlotContent(int slotIndex)
        {
            if(m_mode == ItemContainerMode.Take)
            {
                m_itemContainer.DestroyItem(m_slots[slotIndex].Content,
                    m_slots[slotIndex].ContentPage, m_slots[slotIndex].ContentIndex);
            }
            else
            {
                m_inventory.DestroyInventoryItemInSlot(m_slots[slotIndex].Content,
                    m_slots[slotIndex].ContentPage, m_slots[slotIndex].ContentIndex);
            }

            // If slot 0 is the only visible slot, removing it would leave an empty page, so the
            // screen pages back; with nothing earlier, slot 0 is hidden.
            if(slotIndex == 0 && m_slots[slotIndex + 1].IsHidden)
            {
                if(!InternalShowPreviousItems())
                {
                    m_slots[slotIndex].Hide();
                }

                return;
            }

            // Each later visible slot shifts down by one. Example: 8 full slots and slot 2
            // removed: slots 3-7 move into 2-6, then slot 7 takes the item after the one it
            // showed, or hides if there is none.
            for(int i = slotIndex; i < m_slots.Length; i += 1)
            {
                if(i + 1 < m_slots.Length && !m_slots[i + 1].IsHidden)
                {
                    m_slots[i].Copy(m_slots[i + 1]);
                }
                else
                {
                    // Slot i now holds the last shown item, or the removed entry's position when
                    // nothing followed it, and serves as the cursor for the refill.
                    ItemType itemType = m_slots[i].Content;
                    int itemIndex = m_slots[i].ContentIndex;
                    int itemPageIndex = m_slots[i].ContentPage;

                    if(m_mode == ItemContainerMode.Take)
                    {
                        if(FindNextContainerItem(ref itemPageIndex, ref itemIndex, ref itemType))
                        {
                            UpdateSlotContent(itemType, itemPageIndex, itemIndex, i);
                        }
                        else
                        {
                            m_slots[i].Hide();
                            break;
                        }
                    }
                    else
                    {
                        if(FindNextPlayerItem(ref itemPageIndex, ref itemIndex, ref itemType))
                        {
                            UpdateSlotContent(itemType, itemPageIndex, itemIndex, i);
                        }
                        else
                        {
                            m_slots[i].Hide();
                            break;
                        }
                    }
                }
            }
        }

        private void HandleGoldValueChanged(int gold)
        {
            m_playerGoldText.text = gold.ToString();
        }

        private void HandleSlotClicked(UIItemContainerSlot slot)
        {
            // Clicking the already selected slot does nothing, and null is ignored.
            if(m_selectedSlot != slot && slot != null)
            {
                if(m_selectedSlot != null)
                {
                    DeselectCurrentSlot();
                }

                SelectSlot(slot);
            }
        }

        private void HandleTabClicked(UIItemContainerTab tab)
        {
            // Clicking the tab for the current mode is ignored. Switching mode relists from the
            // start of the other store, relabels both buttons and lets every tab update its look.
            if(m_mode != tab.Mode)
            {
                m_mode = tab.Mode;

                if(m_itemContainer != null)
                {
                    ClearAllSlots();
                    ShowNextItems();
                }

                m_transactionButton.GetComponentInChildren<Text>().text = m_mode.ToString();
                m_moveAllButton.GetComponentInChildren<Text>().text = string.Format("{0} All", m_mode);

                OnModeChanged();
            }
        }

        private void SelectSlot(UIItemContainerSlot slot)
        {
            m_selectedSlot = slot;
            slot.OnSelected();
            m_transactionButton.interactable = true;

            // The id is read again from the store at the slot's position rather than taken from
            // the slot's ContentID.
            int id = m_mode == ItemContainerMode.Take ?
                m_itemContainer.Pages[slot.ContentPage].items[slot.ContentIndex].id :
                m_inventory.GetSlotID(slot.Content, slot.ContentPage, slot.ContentIndex);

            if(slot.Content == ItemType.Usable)
            {
                ShowItemProperties(ItemDatabase.GetUsable(id));
            }
            else
            {
                ShowItemProperties(ItemDatabase.GetEquipable(id));
            }
        }

        private void DeselectCurrentSlot()
        {
            // Expects a selected slot; every caller checks m_selectedSlot or has just used it.
            m_selectedSlot.OnDeselected();
            m_selectedSlot = null;
            m_transactionButton.interactable = false;
            HideItemProperties();
        }

        private void ShowItemProperties(UsableItem item)
        {
            m_itemIconImage.gameObject.SetActive(true);
            m_itemNameText.gameObject.SetActive(true);
            m_itemDescriptionText.gameObject.SetActive(true);
            m_itemStatsText.gameObject.SetActive(true);
            // The level line shows only for usables that can require a level, while equipables
            // always show level and tier.
            m_itemLevelText.gameObject.SetActive(item.CanRequireLevel);

            m_itemIconImage.sprite = item.inventoryIcon;
            m_itemNameText.text = item.displayName;
            m_itemNameText.color = UITextUtils.GetItemNameColor(item);
            m_itemDescriptionText.text = item.description;
            m_itemStatsText.text = UITextUtils.RenderItemStats(item);
            m_itemLevelText.text = string.Format("Level {0}", item.requiredLevel);
            m_itemLevelText.color = UITextUtils.GetItemLevelColor(item);
        }

        private void ShowItemProperties(EquipableItem item)
        {
            m_itemIconImage.gameObject.SetActive(true);
            m_itemNameText.gameObject.SetActive(true);
            m_itemDescriptionText.gameObject.SetActive(true);
            m_itemStatsText.gameObject.SetActive(true);
            m_itemLevelText.gameObject.SetActive(true);

            m_itemIconImage.sprite = item.inventoryIcon;
            m_itemNameText.text = item.displayName;
            m_itemNameText.color = UITextUtils.GetItemNameColor(item);
            m_itemDescriptionText.text = item.description;
            m_itemStatsText.text = UITextUtils.RenderItemStats(item);
            m_itemLevelText.text = string.Format("Level {0}, {1}", item.requiredLevel, item.tier);
            m_itemLevelText.color = UITextUtils.GetItemLevelColor(item);
        }

        private void HideItemProperties()
        {
            m_itemIconImage.gameObject.SetActive(false);
            m_itemNameText.gameObject.SetActive(false);
            m_itemDescriptionText.gameObject.SetActive(false);
            m_itemStatsText.gameObject.SetActive(false);
            m_itemLevelText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hiding resets each slot's page and index to -1, so a following ShowNextItems finds no
        /// visible cursor and starts from the store's first item. Deselecting first also hides the
        /// item panel and disables the transaction button.
        /// </summary>
        private void ClearAllSlots()
        {
            if(m_selectedSlot != null)
            {
                DeselectCurrentSlot();
            }

            foreach(UIItemContainerSlot slot in m_slots)
            {
                slot.Hide();
            }
        }

        private void OnModeChanged()
        {
            foreach(UIItemContainerTab tab in m_tabs)
            {
                tab.OnModeChanged(m_mode);
            }
        }

        private void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset, which gives
            // this screen's MenuState ID its default.
            ID = "UIItemContainerScreen";
        }
    }
}
