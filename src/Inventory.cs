using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The player's bag: pages of usable and of equipable item slots, plus the gold count. Usables
/// stack up to their item's maxStackSize; equipables take one slot each. Gold coins
/// (ItemDatabase.GoldItemID) go to Gold instead of a slot, doubled while DoubleGold is on.
/// </summary>
public class Inventory : MonoBehaviour
{
    [SerializeField, MinValue(1)] private int m_maxSlotsPerPage = 20;
    [SerializeField, MinValue(1)] private int m_usablePageCount = 2;
    [SerializeField, MinValue(1)] private int m_equipablePageCount = 2;
    [SerializeField] private int m_gold;

    private List<ItemStack[]> m_usableItemPages;
    private List<ItemStack[]> m_equipableItemPages;
    private bool m_doubleGold;

    public event UnityAction<int> GoldValueChanged;

    public int MaxSlotsPerPage { get { return m_maxSlotsPerPage; } }

    public List<ItemStack[]> UsableItemPages
    {
        get { CreatePages(); return m_usableItemPages; }
    }

    public List<ItemStack[]> EquipableItemPages
    {
        get { CreatePages(); return m_equipableItemPages; }
    }

    /// <summary>
    /// Setting it raises GoldValueChanged; it never goes below zero.
    /// </summary>
    public int Gold
    {
        get { return m_gold; }
        set
        {
            value = Mathf.Max(value, 0);
            if (value != m_gold)
            {
                m_gold = value;
                if (GoldValueChanged != null)
                    GoldValueChanged(m_gold);
            }
        }
    }

    /// <summary>
    /// Set by the double-gold buff: gold taken in counts twice.
    /// </summary>
    public bool DoubleGold
    {
        get { return m_doubleGold; }
        set { m_doubleGold = value; }
    }

    private void Awake()
    {
        CreatePages();
    }

    /// <summary>
    /// Adds the usable to stacks of the same item first, then to empty slots; returns how many did
    /// not fit (0 when all did). Gold goes to Gold.
    /// </summary>
    public int AddUsableItem(int itemId, int quantity)
    {
        if (quantity <= 0)
            return 0;

        if (itemId == ItemDatabase.GoldItemID)
        {
            Gold += m_doubleGold ? quantity * 2 : quantity;
            return 0;
        }

        UsableItem item = ItemDatabase.GetUsable(itemId);
        if (item == null)
        {
            Debug.LogError("There is no usable item with ID " + itemId);
            return quantity;
        }

        int maxStack = Mathf.Max(item.maxStackSize, 1);

        foreach (ItemStack[] page in UsableItemPages)
        {
            for (int i = 0; i < page.Length && quantity > 0; i++)
            {
                if (page[i].id == itemId && page[i].stackSize < maxStack)
                {
                    int added = Mathf.Min(maxStack - page[i].stackSize, quantity);
                    page[i].stackSize += added;
                    quantity -= added;
                }
            }
        }

        foreach (ItemStack[] page in UsableItemPages)
        {
            for (int i = 0; i < page.Length && quantity > 0; i++)
            {
                if (page[i].IsEmpty)
                {
                    int added = Mathf.Min(maxStack, quantity);
                    page[i] = new ItemStack { id = itemId, itemType = ItemType.Usable, stackSize = added };
                    quantity -= added;
                }
            }
        }

        return quantity;
    }

    /// <summary>
    /// Puts the equipable in the first empty slot; false when there is none or no such item.
    /// </summary>
    public bool AddEquipableItem(int itemId)
    {
        if (ItemDatabase.GetEquipable(itemId) == null)
        {
            Debug.LogError("There is no equipable item with ID " + itemId);
            return false;
        }

        foreach (ItemStack[] page in EquipableItemPages)
        {
            for (int i = 0; i < page.Length; i++)
            {
                if (page[i].IsEmpty)
                {
                    page[i] = new ItemStack { id = itemId, itemType = ItemType.Equipable, stackSize = 1 };
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the size of a usable stack; zero or less empties the slot.
    /// </summary>
    public void ChangeUsableItemStackSize(int stackSize, int page, int index)
    {
        if (stackSize <= 0)
            UsableItemPages[page][index] = ItemStack.Empty;
        else
            UsableItemPages[page][index].stackSize = stackSize;
    }

    public void DestroyInventoryItemInSlot(ItemType itemType, int page, int index)
    {
        GetPages(itemType)[page][index] = ItemStack.Empty;
    }

    public int GetPageCount(ItemType itemType)
    {
        return GetPages(itemType).Count;
    }

    /// <summary>
    /// The item ID in the slot, -1 when it is empty.
    /// </summary>
    public int GetSlotID(ItemType itemType, int page, int index)
    {
        return GetPages(itemType)[page][index].id;
    }

    public int GetSlotStackSize(ItemType itemType, int page, int index)
    {
        return GetPages(itemType)[page][index].stackSize;
    }

    private List<ItemStack[]> GetPages(ItemType itemType)
    {
        return itemType == ItemType.Usable ? UsableItemPages : EquipableItemPages;
    }

    private void CreatePages()
    {
        if (m_usableItemPages == null)
            m_usableItemPages = NewPages(m_usablePageCount);
        if (m_equipableItemPages == null)
            m_equipableItemPages = NewPages(m_equipablePageCount);
    }

    private List<ItemStack[]> NewPages(int count)
    {
        var pages = new List<ItemStack[]>();
        for (int p = 0; p < count; p++)
        {
            var page = new ItemStack[m_maxSlotsPerPage];
            for (int i = 0; i < page.Length; i++)
                page[i] = ItemStack.Empty;
            pages.Add(page);
        }
        return pages;
    }
}
