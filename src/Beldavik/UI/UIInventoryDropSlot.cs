/*
 * Receives UI drops and raises OnDropInventoryItem or OnDropEquippedItem depending on which kind
 * of slot was dragged onto it. It only reports the drop and moves no items itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Beldavik.UI
{
    [RequireComponent(typeof(Image))]
    public class UIInventoryDropSlot : MonoBehaviour, IDropHandler
    {
        public event Action<UIInventoryEquipSlot> OnDropEquippedItem;
        public event Action<UIInventoryItemSlot> OnDropInventoryItem;

        public void OnDrop(PointerEventData data)
        {
            // A drop with nothing dragged raises no event.
            if (data.pointerDrag == null)
            {
                return;
            }

            UIInventoryItemSlot inventoryItem   = data.pointerDrag.GetComponent<UIInventoryItemSlot>();
            UIInventoryEquipSlot equippedItem   = data.pointerDrag.GetComponent<UIInventoryEquipSlot>();
            // An inventory slot is checked first, so an object carrying both components reports as
            // an inventory item. A slot whose ContentID is -1 raises nothing, and with no
            // subscribers the drop is ignored.
            if (inventoryItem != null && inventoryItem.ContentID != -1)
            {
                if (OnDropInventoryItem != null)
                {
                    OnDropInventoryItem(inventoryItem);
                }
            }
            else if (equippedItem != null && equippedItem.ContentID != -1)
            {
                if (OnDropEquippedItem != null)
                {
                    OnDropEquippedItem(equippedItem);
                }
            }
        }
    }
}
