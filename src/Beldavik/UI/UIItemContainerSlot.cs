/*
 * One slot of the container screen's grid. It records which store entry it shows (type, page,
 * index, id and stack size) and renders that entry's icon, stack count and selection overlay. Hide
 * resets the entry fields, so the screen treats a hidden slot as holding nothing, and Copy lets
 * the screen shift entries down one slot. Clicks reach the screen through the Clicked event raised
 * by OnPointerDown.
 */
namespace Beldavik.UI
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class UIItemContainerSlot : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_root;
        [SerializeField]
        private Image m_selectedOverlay;
        [SerializeField]
        private Image m_itemIcon;
        [SerializeField]
        private Text m_itemStackSize;

        /// <summary>
        /// Read only for DoubleGold when showing a stack count.
        /// </summary>
        private Inventory m_inventory;

        public event System.Action<UIItemContainerSlot> Clicked;

        /// <summary>
        /// Keeps the last sprite passed to SetIcon so Copy can reproduce another slot's icon.
        /// </summary>
        public Sprite ShopSlotIcon
        {
            get;
            private set;
        }

        public ItemType Content
        {
            get;
            set;
        }

        public int ContentID
        {
            get;
            set;
        }

        public int ContentIndex
        {
            get;
            set;
        }

        public int ContentPage
        {
            get;
            set;
        }

        public int ContentStackSize
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            set;
        }

        public bool IsHidden
        {
            get;
            private set;
        }

        private void Awake()
        {
            // Starting as not hidden makes the Hide call below actually run, since Hide does
            // nothing on a slot already hidden.
            IsHidden = false;
            m_inventory = PlayerController.GetGameObject().GetComponent<Inventory>();

            OnDeselected();
            Hide();
        }

        public void SetIcon(Sprite icon)
        {
            m_itemIcon.sprite = icon;
            ShopSlotIcon = icon;
        }

        /// <summary>
        /// Only usables keep a count; a size of zero or less, or any equipable, records 0 and hides
        /// the label. With DoubleGold set, the label doubles while ContentStackSize keeps the real
        /// count, e.g. 5 shows "x10".
        /// </summary>
        public void SetStackSize(int size)
        {
            if(Content == ItemType.Usable)
            {
                if(size > 0)
                {
                    ContentStackSize = size;
                    m_itemStackSize.gameObject.SetActive(true);

                    if(m_inventory.DoubleGold)
                    {
                        size *= 2;
                    }

                    m_itemStackSize.text = "x" + size;
                }
                else
                {
                    ContentStackSize = 0;
                    m_itemStackSize.gameObject.SetActive(false);
                }
            }
            else
            {
                ContentStackSize = 0;
                m_itemStackSize.gameObject.SetActive(false);
            }
        }

        public void OnSelected()
        {
            m_selectedOverlay.gameObject.SetActive(true);
            // The overlay is moved under the icon and centred on it.
            m_selectedOverlay.rectTransform.SetParent(m_itemIcon.rectTransform, false);
            m_selectedOverlay.rectTransform.anchoredPosition = Vector2.zero;
        }

        public void OnDeselected()
        {
            m_selectedOverlay.gameObject.SetActive(false);
        }

        public void Show()
        {
            if(IsHidden)
            {
                m_root.gameObject.SetActive(true);
                IsHidden = false;
            }
        }

        public void Hide()
        {
            // Resets the entry to Usable with id, index and page -1 and clears the stored icon.
            if(!IsHidden)
            {
                m_root.gameObject.SetActive(false);
                ShopSlotIcon = null;
                Content = ItemType.Usable;
                ContentID = -1;
                ContentIndex = -1;
                ContentPage = -1;
                IsHidden = true;
            }
        }

        public void Copy(UIItemContainerSlot slot)
        {
            // Content is copied before SetStackSize, which checks it. The real ContentStackSize is
            // passed, so any DoubleGold doubling is applied only once.
            Content = slot.Content;
            ContentID = slot.ContentID;
            ContentIndex = slot.ContentIndex;
            ContentPage = slot.ContentPage;
            SetIcon(slot.ShopSlotIcon);
            SetStackSize(slot.ContentStackSize);
        }

        public void OnPointerDown(BaseEventData eventData)
        {
            if(Clicked != null)
            {
                Clicked(this);
            }
        }
    }
}
