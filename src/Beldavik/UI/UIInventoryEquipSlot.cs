using UnityEngine;

namespace Beldavik.UI
{
    /// <summary>
    /// A slot of the inventory screen holding an equipped item, which can be dragged onto a drop
    /// slot. ContentID is the ID of the item it shows, -1 while it is empty.
    /// </summary>
    public class UIInventoryEquipSlot : MonoBehaviour
    {
        private int m_contentID = -1;

        public int ContentID
        {
            get { return m_contentID; }
            set { m_contentID = value; }
        }
    }
}
