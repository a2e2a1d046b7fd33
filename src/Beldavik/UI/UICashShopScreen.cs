/*
 * Cash shop menu that lays out one slot per billing product in a horizontal row, scrolls between
 * them and buys the selected product. Slots come from a pool and are rebuilt on entering the menu
 * and after buying a non-consumable, because already owned non-consumables are left out of the
 * row. m_isChangingSlots blocks going back, buying and starting another scroll while a scroll
 * runs. A purchase turns off the screen's own focus until it finishes, and leaving the menu saves
 * cloud storage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Beldavik.Saving;

namespace Beldavik.UI
{
	public class UICashShopScreen : MenuState
	{
        [SerializeField, Header("Parameters")]
        private UIDialogBox m_dialogBox;
        [SerializeField]
        private UILoadingDialogBox m_loadingBox;
        [SerializeField]
        private Text m_itemName;
        [SerializeField]
        private Text m_itemDescription;
        [SerializeField]
        private Text m_itemPrice;
        [SerializeField]
        private Button m_buyButton;
        [SerializeField]
        private Button m_backButton;
        [SerializeField]
        private GameObject m_slotTemplate;
        [SerializeField]
        private RectTransform m_slotRoot;
        [SerializeField]
        private float m_slotSpacing;
        [SerializeField]
        private float m_slotScrollSpeed;

        [SerializeField, Header("Transitions")]
        private UnityEngine.Events.UnityEvent m_onGoBack;

        /// <summary>
        /// Supplies slot objects made from m_slotTemplate; CreateItemSlots frees all of them before
        /// laying the row out again.
        /// </summary>
        private Pool<UICashShopSlot> m_slotPool;
        /// <summary>
        /// Only the slots currently placed, in row order; m_selectedSlot indexes this list.
        /// </summary>
        private List<UICashShopSlot> m_slots;
        private int m_selectedSlot;
        private bool m_isChangingSlots;


        private void Start()
        {
            m_isChangingSlots = false;
            m_slotPool = new Pool<UICashShopSlot>(m_slotTemplate);
            m_slots = new List<UICashShopSlot>();
            // -1 means no slot is selected, which DeselectSlot checks for.
            m_selectedSlot = -1;
        }

        private void OnDestroy()
        {
            // Disposes the pool created in Start.
            m_slotPool.Dispose();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            CreateItemSlots();
        }

        public override void OnExit()
        {
            base.OnExit();
            SaveSystem.CloudStorage.Save();
        }

        //Create slots for all the products
        private void CreateItemSlots()
        {
            // Clears the previous row first: info hidden, buy disabled and every pooled slot
            // freed, so a rebuild leaves no old slot or stale product showing.
            HideProductInfo();
            m_buyButton.interactable = false;
            m_slotPool.FreeAllObjects();
            m_slots.Clear();

            var products = GooglePlayService.Billing.Products;
            // i walks all products while j counts only placed slots, so skipped products leave no
            // gap. With spacing 300, the placed slots sit at x = 0, 300 and 600 whichever products
            // were skipped.
            for (int i = 0, j = 0; i < products.Count; i++)
            {
                //Check if this product is non consumable and already purchased and skip if so
                if (GooglePlayService.Billing.IsProductNonConsumable(products[i].SKU) &&
                    GooglePlayService.Billing.IsProductPurchased(products[i].SKU))
                {
                    UnityEngine.Debug.LogFormat("*** UICashShopScreen.CreateItemSlots: Product Is Purchased Skipping {0} ***",
                        products[i].SKU);
                    continue;
                }

                //Create the slot
                var newSlot = m_slotPool.GetObject();
                // worldPositionStays false keeps the slot's local layout, so the anchoredPosition
                // set next is relative to m_slotRoot.
                newSlot.RectTransform.SetParent(m_slotRoot, false);
                newSlot.RectTransform.anchoredPosition = UnityEngine.Vector2.right * m_slotSpacing * j++;
                newSlot.SetProduct(products[i]);

                m_slots.Add(newSlot);
            }

            //Select the first slot if there is one
            if (m_slots.Count > 0)
            {
                // Instant selection, so the first product shows without an animation. With no
                // slots, the info stays hidden and buy stays disabled.
                SelectSlot(0, false);
            }
        }

        public void GoBack()
        {
            if (m_isChangingSlots == false)
            {
                m_onGoBack.Invoke();
            }
        }

        public void BuyItem()
        {
            if (m_isChangingSlots == false)
            {
                StartCoroutine(BuyItemInternal());
            }
        }

        /// <summary>
        /// Waits on the billing task. On success, it waits one real-time second, marks an auto-save
        /// as required, saves, and waits until cloud storage stops syncing before closing the
        /// loading box. On either outcome, it then waits on what the dialog's Open returns before
        /// going on.
        /// </summary>
        private IEnumerator BuyItemInternal()
        {
            //Disable focus while purchasing
            HasFocusSelf = false;

            //Open loading dialog box
            m_loadingBox.Open("Processing purchase...");

            //Start purchasing
            UnityEngine.Debug.Log("*** UICashShopScreen.BuyItem: Start ***");
            // Captured before the purchase, so the product check at the end still refers to the
            // bought item.
            var slot = m_slots[m_selectedSlot];
            var task = GooglePlayService.Billing.PurchaseProduct(slot.Product.SKU);
            yield return task;

            //Check if we successfuly purchased
            if (task.Success)
            {
                //Force a save system update now
                yield return new UnityEngine.WaitForSecondsRealtime(1f);
                UnityEngine.Debug.Log("*** UICashShopScreen.BuyItem: Saving ***");
                SaveSystem.IsAutoSaveRequired = true;
                SaveSystem.CloudStorage.Save();
                //Wait for cloud to sync
                while (SaveSystem.CloudStorage.IsSyncing)
                {
                    yield return null;
                }
                UnityEngine.Debug.Log("*** UICashShopScreen.BuyItem: Finished ***");

                //Show the success dialog
                m_loadingBox.Close();
                yield return m_dialogBox.Open("Item successfuly purchased!", UIDialogBox.ButtonLayout.OK);
            }
            else
            {
                //Show the failure message and then quit out
                UnityEngine.Debug.Log("*** UICashShopScreen.BuyItem: Failed ***");
                m_loadingBox.Close();
                yield return m_dialogBox.Open("Failed to purchase item: " + task.Error, UIDialogBox.ButtonLayout.OK);
            }

            //Recreate the item slots if non consumable (buy only once)
            if (GooglePlayService.Billing.IsProductNonConsumable(slot.Product.SKU))
            {
                // Runs after success and failure alike. A bought non-consumable now counts as
                // purchased, so the rebuild leaves it out and the row closes up.
                CreateItemSlots();
            }

            HasFocusSelf = true;
        }

        public void SelectNextItem()
        {
            if (m_isChangingSlots == false)
            {
                StartCoroutine(InternalSelectNextItem());
            }
        }

        public void SelectPreviousItem()
        {
            if (m_isChangingSlots == false)
            {
                StartCoroutine(InternalSelectPreviousItem());
            }
        }

        /// <summary>
        /// Does nothing on the last slot, e.g. with 3 slots and slot 2 selected. Otherwise it
        /// deselects, scrolls the row one spacing left and selects the next index smoothly.
        /// m_isChangingSlots stays set for another 0.1 s so rapid taps cannot stack scrolls. The
        /// back button is disabled only during the scroll itself.
        /// </summary>
        private IEnumerator InternalSelectNextItem()
        {
            //Check if this is possible
            if (m_selectedSlot >= m_slots.Count - 1)
            {
                yield break;
            }
            
            var slotIndex = m_selectedSlot + 1;
            m_isChangingSlots = true;
            m_backButton.interactable = false;

            DeselectSlot(true);
            yield return StartCoroutine(ScrollSlotsToShowNext());
            m_backButton.interactable = true;
            SelectSlot(slotIndex, true);

            yield return StartCoroutine(Utility.WaitForSecondsUnscaled(0.1f));

            m_isChangingSlots = false;
        }

        /// <summary>
        /// Mirror of InternalSelectNextItem: it refuses at slot 0 and scrolls right.
        /// </summary>
        private IEnumerator InternalSelectPreviousItem()
        {
            //Check if this is possible
            if (m_selectedSlot < 1)
            {
                yield break;
            }

            var slotIndex = m_selectedSlot - 1;
            m_isChangingSlots = true;
            m_backButton.interactable = false;

            DeselectSlot(true);
            yield return StartCoroutine(ScrollSlotsToShowPrevious());
            m_backButton.interactable = true;
            SelectSlot(slotIndex, true);

            yield return StartCoroutine(Utility.WaitForSecondsUnscaled(0.1f));

            m_isChangingSlots = false;
        }

        /// <summary>
        /// Starts each slot's own pan by one spacing, then waits the pan time plus a 0.1 s margin;
        /// e.g. spacing 300 at speed 1500 waits 0.2 + 0.1 = 0.3 s.
        /// </summary>
        private IEnumerator ScrollSlotsToShowNext()
        {
            for(int i = 0; i < m_slots.Count; i++)
            {
                m_slots[i].PanPosition(-UnityEngine.Vector2.right, m_slotScrollSpeed, m_slotSpacing);
            }
            yield return Utility.WaitForSecondsUnscaled(m_slotSpacing / m_slotScrollSpeed + 0.1f);
        }

        private IEnumerator ScrollSlotsToShowPrevious()
        {
            for (int i = 0; i < m_slots.Count; i++)
            {
                m_slots[i].PanPosition(UnityEngine.Vector2.right, m_slotScrollSpeed, m_slotSpacing);
            }
            yield return Utility.WaitForSecondsUnscaled(m_slotSpacing / m_slotScrollSpeed + 0.1f);
        }

        /// <summary>
        /// Shows the info, fills name, description and localized price from the slot's product,
        /// plays its selected animation and enables buying. slotIndex must lie within m_slots.
        /// </summary>
        private void SelectSlot(int slotIndex, bool smoothSelect)
        {
            ShowProductInfo();
            m_selectedSlot = slotIndex;
            m_slots[slotIndex].OnSelect(smoothSelect);
            m_itemName.text = m_slots[slotIndex].Product.Title;
            m_itemDescription.text = m_slots[slotIndex].Product.Description;
            m_itemPrice.text = m_slots[slotIndex].Product.LocalizedPrice;
            m_buyButton.interactable = true;
        }

        private void DeselectSlot(bool smoothSelect)
        {
            if (m_selectedSlot >= 0)
            {
                m_slots[m_selectedSlot].OnDeselect(smoothSelect);
                m_selectedSlot = -1;
                m_buyButton.interactable = false;
            }
        }

        private void ShowProductInfo()
        {
            m_itemName.gameObject.SetActive(true);
            m_itemDescription.gameObject.SetActive(true);
            // The price is toggled through its parent object, so everything under that parent
            // appears and disappears with it.
            m_itemPrice.rectTransform.parent.gameObject.SetActive(true);
        }

        private void HideProductInfo()
        {
            m_itemName.gameObject.SetActive(false);
            m_itemDescription.gameObject.SetActive(false);
            m_itemPrice.rectTransform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, so this gives ID
        /// its default value there.
        /// </summary>
        private void Reset()
        {
            ID = "UICashShopScreen";
        }
	}
}
