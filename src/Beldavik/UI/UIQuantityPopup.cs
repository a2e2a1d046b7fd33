using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// Asks how many of a stack to move: a slider from min to max (starting at max) with the chosen
    /// number beside it. Open returns a task that finishes with the Quantity when OK is pressed.
    /// </summary>
    public class UIQuantityPopup : MonoBehaviour
    {
        /// <summary>
        /// Yieldable from a coroutine; Quantity is set when it finishes.
        /// </summary>
        public class Task : AsyncTask
        {
            public int Quantity { get; set; }

            public void Finish(int quantity)
            {
                Quantity = quantity;
                Finish();
            }
        }

        [SerializeField]
        private Slider m_slider;
        [SerializeField]
        private Text m_quantityText;
        [SerializeField]
        private Button m_okButton;

        private Task m_task;
        private bool m_listening;

        /// <summary>
        /// A popup still waiting when opened again finishes its previous task with 0, so no caller
        /// waits forever.
        /// </summary>
        public Task Open(int min, int max)
        {
            // The popup usually starts inactive, so listeners are added on the first Open.
            if (!m_listening)
            {
                m_slider.onValueChanged.AddListener(HandleValueChanged);
                m_okButton.onClick.AddListener(HandleOk);
                m_listening = true;
            }

            if (m_task != null)
            {
                m_task.Finish(0);
            }

            m_task = new Task();
            m_slider.wholeNumbers = true;
            m_slider.minValue = min;
            m_slider.maxValue = max;
            m_slider.value = max;
            HandleValueChanged(m_slider.value);
            gameObject.SetActive(true);
            return m_task;
        }

        private void HandleValueChanged(float value)
        {
            m_quantityText.text = Mathf.RoundToInt(value).ToString();
        }

        private void HandleOk()
        {
            gameObject.SetActive(false);
            Task task = m_task;
            m_task = null;
            if (task != null)
            {
                task.Finish(Mathf.RoundToInt(m_slider.value));
            }
        }
    }
}
