/*
 * Fills an Image with the player's current class energy as a fraction of its max energy. Start
 * subscribes to that class's energy events and to class changes. On a class change the
 * subscription moves to the new class and the bar snaps to its value. With animation on, energy
 * changes only move m_fillTarget and Update eases toward it; otherwise the fill is set directly
 * and Update stays disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    [RequireComponent(typeof(Image))]
    public class EnergyBar : MonoBehaviour
    {
        [SerializeField]
        private bool  m_animate;
        [SerializeField]
        private float m_animationSpeed = 1.0f;

        private PlayerClassManager  m_playerClassManager;
        private Image               m_image;
        /// <summary>
        /// Class whose EnergyChanged is subscribed, kept to detach it on a class change and on
        /// destroy.
        /// </summary>
        private PlayerClass         m_lastPlayerClass;
        private float               m_fillTarget;

        void Start()
        {
            PlayerController pc     = PlayerController.GetInstance();
            m_playerClassManager    = pc.GetComponent<PlayerClassManager>();
            m_image                 = GetComponent<Image>();
            m_fillTarget            = 1.0f;

            m_lastPlayerClass = m_playerClassManager.CurrentClass;
            m_lastPlayerClass.EnergyChanged += HandleEnergyChanged;
            // Energy 30 of max 120 gives a fill of 0.25, shown at once without easing.
            m_fillTarget = (float)m_lastPlayerClass.Energy / (float)m_lastPlayerClass.Stats.MaxEnergy;
            m_image.fillAmount = m_fillTarget;

            m_playerClassManager.ClassChanged += HandlerPlayerClassChanged;

            enabled = m_animate;
        }
        
        void Update()
        {
            if (!Mathf.Approximately(m_image.fillAmount, m_fillTarget))
            {
                // Each frame Lerp moves a share of the gap equal to speed times delta time,
                // clamped to 1, so the bar slows as it nears the target.
                m_image.fillAmount = Mathf.Lerp(m_image.fillAmount, m_fillTarget, m_animationSpeed * TimeManager.deltaTime);
            }
        }

        void OnDestroy()
        {
            if (m_lastPlayerClass != null)
            {
                m_lastPlayerClass.EnergyChanged -= HandleEnergyChanged;
            }
            if (m_playerClassManager != null)
            {
                m_playerClassManager.ClassChanged -= HandlerPlayerClassChanged;
            }
        }

        private void HandlerPlayerClassChanged(PlayerClass playerClass)
        {
            // The old class is detached first so its energy changes no longer reach this bar.
            m_lastPlayerClass.EnergyChanged -= HandleEnergyChanged;
            m_lastPlayerClass = playerClass;
            m_lastPlayerClass.EnergyChanged += HandleEnergyChanged;
            m_fillTarget = (float)playerClass.Energy / (float)playerClass.Stats.MaxEnergy;
            m_image.fillAmount = m_fillTarget;
        }

        private void HandleEnergyChanged(PlayerClass playerClass)
        {
            // Only the target moves here; Update carries the fill toward it over the next frames.
            if (m_animate)
            {
                m_fillTarget = (float)playerClass.Energy / (float)playerClass.Stats.MaxEnergy;
            }
            else
            {
                m_image.fillAmount = (float)playerClass.Energy / (float)playerClass.Stats.MaxEnergy;
            }
        }
    }
}
