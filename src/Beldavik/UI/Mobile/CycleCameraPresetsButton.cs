namespace Beldavik.UI.Mobile
{
    using UnityEngine;

    /// <summary>
    /// UI script for the cycle camera presets button.
    /// </summary>
    public class CycleCameraPresetsButton : MonoBehaviour
    {
        [SerializeField]
        RectTransform m_aimReticle = default;

        private SimpleRpgCamera m_camera;

        private void Start()
        {
            // Without a SimpleRpgCamera on the main camera, the button does nothing.
            m_camera = Camera.main.GetComponent<SimpleRpgCamera>();

            if (m_camera != null)
            {
                m_aimReticle.anchoredPosition = m_camera.presets[m_camera.CurrentPreset].reticleOffset;
            }
        }

        /// <summary>
        /// Cycle camera presets callback.
        /// </summary>
        public void Cycle()
        {
            // Cycle camera presets
            if (m_camera != null)
            {
                m_camera.CyclePresets();
                // The reticle is moved after cycling so it follows the new preset's offset.
                m_aimReticle.anchoredPosition = m_camera.presets[m_camera.CurrentPreset].reticleOffset;
            }
        }
    }
}
