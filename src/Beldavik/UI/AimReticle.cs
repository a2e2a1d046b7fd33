/*
 * Shows the aim reticle image only while the player has no combat target and the current class is
 * not the Warrior, checked again every frame against components Start looks up on the player.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    public class AimReticle : MonoBehaviour
    {
        private PlayerCombatController m_combatController;
        private PlayerClassManager     m_classManager;
        private Image                  m_reticle;

        void Start()
        {
            PlayerController pc = PlayerController.GetInstance();
            m_combatController  = pc.GetComponent<PlayerCombatController>();
            m_classManager      = pc.GetComponent<PlayerClassManager>();
            m_reticle           = GetComponent<Image>();
        }

        void Update()
        {
            // If the player has no PlayerCombatController, the reticle keeps whatever enabled
            // state it had.
            if (m_combatController != null)
            {
                m_reticle.enabled = (m_combatController.CurrentTarget == null && m_classManager.CurrentClass.Type != PlayerClassType.Warrior);
            }
        }
    }
}
