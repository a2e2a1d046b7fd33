/*
 * Shows the player's current class icon on this button and keeps it in sync. Awake finds the
 * player's PlayerClassManager and subscribes to ClassChanged, Start sets the first icon, and
 * OnDestroy unsubscribes. Tapping forwards a class cycle press to MobileInputAdapter.
 */
namespace Beldavik.UI.Mobile
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI script for the avatar button.
    /// </summary>
    public class AvatarButton : MonoBehaviour
    {
        [SerializeField]
        private Image m_icon = default;

        private PlayerClassManager m_classManager;

        private void Awake()
        {
            var player = PlayerController.GetInstance();
            m_classManager = player.GetComponent<PlayerClassManager>();
            m_classManager.ClassChanged += HandlePlayerClassChanged;
        }

        private void Start()
        {
            // Runs after Awake, so m_classManager is already set here; later class changes arrive
            // through HandlePlayerClassChanged.
            m_icon.overrideSprite = m_classManager.CurrentClass.Icon;
        }

        private void OnDestroy()
        {
            if (m_classManager != null)
            {
                m_classManager.ClassChanged -= HandlePlayerClassChanged;
            }
        }

        private void HandlePlayerClassChanged(PlayerClass playerClass)
        {
            m_icon.overrideSprite = playerClass.Icon;
        }

        /// <summary>
        /// Cycle player class callback.
        /// </summary>
        public void CyclePlayerClass()
        {
            MobileInputAdapter.CycleClass();
        }
    }
}
