/*
 * One product tile in the cash shop row. It shows the product's icon, switches between selected
 * and deselected animation states, and slides itself sideways over unscaled time. The pool shows
 * and hides the tile as it hands it out and takes it back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

namespace Beldavik.UI
{
    public class UICashShopSlot : MonoBehaviour, IPoolable<UICashShopSlot>
    {
        [SerializeField]
        private Image m_icon;
        [SerializeField]
        private string m_selectedAnimState;
        [SerializeField]
        private string m_deselectedAnimState;

        public RectTransform RectTransform { get; private set; }
        public GoogleProductTemplate Product { get; private set; }
        private Animator m_animator;

        public event UnityAction<UICashShopSlot> Expired;


        private void Awake()
        {
            RectTransform = GetComponent<RectTransform>();
            m_animator = GetComponent<Animator>();
            Product = null;
        }

        public void SetProduct(GoogleProductTemplate product)
        {
            // The icon is fetched by the product's SKU and set as an override sprite, leaving the
            // image's own sprite field unchanged.
            m_icon.overrideSprite = GooglePlayService.Billing.GetProductIcon(product.SKU);
            Product = product;
        }

        /// <summary>
        /// Smooth selection goes through the animator's Select trigger so a transition plays;
        /// otherwise it jumps straight into the configured selected state.
        /// </summary>
        public void OnSelect(bool smooth)
        {
            if (smooth)
            {
                m_animator.SetTrigger("Select");
            }
            else
            {
                m_animator.Play(m_selectedAnimState);
            }
        }

        public void OnDeselect(bool smooth)
        {
            if (smooth)
            {
                m_animator.SetTrigger("Deselect");
            }
            else
            {
                m_animator.Play(m_deselectedAnimState);
            }
        }

        public void OnPooledInstanceCreated() { }

        public void OnPooledInstanceRestored()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Freed slots are deactivated, and OnPooledInstanceRestored activates them again when the
        /// pool hands them out.
        /// </summary>
        public void OnPooledInstanceFreed()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Each call starts its own coroutine that takes the current position as its start, so pans
        /// issued one after another add up.
        /// </summary>
        public void PanPosition(Vector2 direction, float speed, float distance)
        {
            StartCoroutine(PanPositionInternal(direction, speed, distance));
        }

        /// <summary>
        /// Moves distance units in distance / speed seconds of unscaled time; e.g. 300 at 1500
        /// takes 0.2 s. Lerp clamps the fraction at 1. The final assignment places the slot exactly
        /// on endPos even when the loop does not run.
        /// </summary>
        IEnumerator PanPositionInternal(Vector2 direction, float speed, float distance)
        {
            Vector2 startPos = RectTransform.anchoredPosition;
            Vector2 endPos = startPos + direction * distance;
            float lerpTime = distance / speed;
            float elapsedTime = 0f;

            while(elapsedTime < lerpTime)
            {
                elapsedTime += TimeManager.unscaledDeltaTime;
                RectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos, elapsedTime / lerpTime);
                yield return null;
            }

            RectTransform.anchoredPosition = endPos;
        }
    }
}
