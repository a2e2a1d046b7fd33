/*
 * Sets the breath bar's fill and shows or hides the whole meter by switching its GameObject on or
 * off; UIInterface exposes it through BreathMeter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    public class UIBreathMeter : MonoBehaviour
    {
        [SerializeField]
        private Image m_breathBar;

        public void SetFillAmount(float fillAmount)
        {
            m_breathBar.fillAmount = fillAmount;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
