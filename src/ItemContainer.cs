using System;
using System.Collections.Generic;
using Beldavik.UI;
using UnityEngine;

/// <summary>
/// A chest or other storage in the world: pages of item stacks the player takes from and gives to
/// through the container screen. While the player stands in its trigger the Interact button opens
/// the screen prefab (its root holds the MenuStateMachine that opens the screen). Usables stack up
/// to their item's maxStackSize; equipables take one slot each.
/// </summary>
[RequireComponent(typeof(Collider))]
public class ItemContainer : MonoBehaviour, IIntractableItem
{
    /// <summary>
    /// One page of slots; an empty slot has the ID -1.
    /// </summary>
    [Serializable]
    public class Page
    {
        public ItemStack[] items;
    }

    [SerializeField, MinValue(1)] private int m_maxSlotsPerPage = 20;
    [SerializeField] private List<Page> m_pages;
    [SerializeField] private GameObject m_screenPrefab;
    [SerializeField] private string m_interactMessage = "Open";

    private PlayerController m_playerController;
    private UIItemContainerScreen m_screen;

    public List<Page> Pages { get { return m_pages; } }

    public int MaxSlotsPerPage { get { return m_maxSlotsPerPage; } }

    private void Awake()
    {
        // Every page gets exactly MaxSlotsPerPage slots; slots the scene left out are empty.
        foreach (Page page in m_pages)
        {
            int count = page.items != null ? page.items.Length : 0;
            Array.Resize(ref page.items, m_maxSlotsPerPage);
            for (int i = count; i < page.items.Length; i++)
                page.items[i] = ItemStack.Empty;
        }
    }

    private void Start()
    {
        m_playerController = PlayerController.GetInstance();
    }

    /// <summary>
    /// Opens the container screen for this container, unless it is open already.
    /// </summary>
    public void Interact()
    {
        if (m_screen != null)
            return;

        GameObject screenRoot = Instantiate(m_screenPrefab);
        m_screen = screenRoot.GetComponentInChildren<UIItemContainerScreen>();
        m_screen.Closed += HandleScreenClosed;
        m_screen.SetItemContainer(this);
    }

    public int AddUsableItem(int itemId, int quantity)
    {
        UsableItem item = ItemDatabase.GetUsable(itemId);
        if (item == null)
        {
            Debug.LogError("There is no usable item with ID " + itemId);
            return quantity;
        }
        return AddUsableItem(item, quantity);
    }

    /// <summary>
    /// Adds the usable to stacks of the same item first, then to empty slots; returns how many did
    /// not fit (0 when all did).
    /// </summary>
    public int AddUsableItem(UsableItem item, int quantity)
    {
        int maxStack = Mathf.Max(item.maxStackSize, 1);

        foreach (Page page in m_pages)
        {
            for (int i = 0; i < page.items.Length && quantity > 0; i++)
            {
                if (page.items[i].id == item.id && page.items[i].itemType == ItemType.Usable && page.items[i].stackSize < maxStack)
                {
                    int added = Mathf.Min(maxStack - page.items[i].stackSize, quantity);
                    page.items[i].stackSize += added;
                    quantity -= added;
                }
            }
        }

        foreach (Page page in m_pages)
        {
            for (int i = 0; i < page.items.Length && quantity > 0; i++)
            {
                if (page.items[i].IsEmpty)
                {
                    int added = Mathf.Min(maxStack, quantity);
                    page.items[i] = new ItemStack { id = item.id, itemType = ItemType.Usable, stackSize = added };
                    quantity -= added;
                }
            }
        }

        return Mathf.Max(quantity, 0);
    }

    public bool AddEquipableItem(int itemId)
    {
        EquipableItem item = ItemDatabase.GetEquipable(itemId);
        if (item == null)
        {
            Debug.LogError("There is no equipable item with ID " + itemId);
            return false;
        }
        return AddEquipableItem(item);
    }

    /// <summary>
    /// Puts the equipable in the first empty slot; false when there is none.
    /// </summary>
    public bool AddEquipableItem(EquipableItem item)
    {
        foreach (Page page in m_pages)
        {
            for (int i = 0; i < page.items.Length; i++)
            {
                if (page.items[i].IsEmpty)
                {
                    page.items[i] = new ItemStack { id = item.id, itemType = ItemType.Equipable, stackSize = 1 };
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
            m_pages[page].items[index] = ItemStack.Empty;
        else
            m_pages[page].items[index].stackSize = stackSize;
    }

    /// <summary>
    /// Empties the slot; the pages hold both item types, so the type only names what is removed.
    /// </summary>
    public void DestroyItem(ItemType itemType, int page, int index)
    {
        m_pages[page].items[index] = ItemStack.Empty;
    }

    private void HandleScreenClosed(UIItemContainerScreen screen)
    {
        screen.Closed -= HandleScreenClosed;
        m_screen = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && m_playerController.CanInteract && m_playerController.RegisterInteractionTarget(this))
        {
            UIInterface.Instance.ShowInteractPrompt();
            UIInterface.Instance.SetInteractMessage(m_interactMessage);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && m_playerController.UnregisterInteractionTarget(this))
        {
            UIInterface.Instance.HideInteractPrompt();
        }
    }
}
