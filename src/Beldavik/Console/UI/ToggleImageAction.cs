using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.Console.UI
{
    /// <summary>
    /// Derived type of <see cref="InputField"/>.
    /// </summary>
    public class InputField : UnityEngine.UI.InputField
    {
        /// <summary>
        /// Gets a value indicating whether this instance is deselecting.
        /// </summary>
        public bool IsDeselecting { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is being disabled.
        /// </summary>
        public bool IsBeingDisabled { get; private set; }

        /// <summary>
        /// Check if input field is being deselecting..
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public override void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
        {
            // Set only while base.OnDeselect runs, so handlers called from inside it can tell a
            // deselect is in progress.
            this.IsDeselecting = true;
            base.OnDeselect(eventData);
            this.IsDeselecting = false;
        }

        /// <summary>
        /// Check if input field is being disabled.
        /// </summary>
        protected override void OnDisable()
        {
            // True only while base.OnDisable runs, so code called from it can tell the field is
            // being disabled.
            this.IsBeingDisabled = true;
            base.OnDisable();
            this.IsBeingDisabled = false;
        }
    }

    /// <summary>
    /// Toggle image action.
    /// </summary>
    public class ToggleImageAction : MonoBehaviour
    {
        [SerializeField]
        private Image m_targetImage;

        [SerializeField]
        private bool m_invert;

        /// <summary>
        /// Toggles an image's visibility.
        /// </summary>
        public void ToggleImage()
        {
            // Flips the current state and ignores m_invert.
            m_targetImage.enabled = !m_targetImage.enabled;
        }

        /// <summary>
        /// Set an image's enabled value.
        /// </summary>
        /// <param name="enabled">Enabled.</param>
        public void SetImageEnabled(bool enabled)
        {
            // With m_invert set, passing true hides the image and false shows it.
            m_targetImage.enabled = (m_invert) ? !enabled : enabled;
        }
    }
}
