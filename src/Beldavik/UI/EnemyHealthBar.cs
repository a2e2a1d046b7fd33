/*
 * Shows the name and health of the player's current combat target. It reacts to the combat
 * controller's target-change and combat-end events and to the target's own health events. Each
 * target change moves the health subscriptions from the old target to the new one, so only one
 * character feeds the bar at a time. The bar hides when the target is cleared, dies or combat
 * ends. With animation on, Update eases the fill toward m_fillTarget instead of jumping.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PixelCrushers.DialogueSystem;

namespace Beldavik.UI
{
    public class EnemyHealthBar : MonoBehaviour
    {
        [SerializeField]
        private Image   m_healthBar;
        [SerializeField]
        private Text    m_enemyName;
        [SerializeField]
        private bool    m_animate;
        [SerializeField]
        private float   m_animationSpeed = 1.0f;

        /// <summary>
        /// Character whose health events are currently subscribed, kept so they can be removed on a
        /// target change or on destroy.
        /// </summary>
        private Character               m_lastTargetStats;
        private PlayerCombatController  m_combatController;
        /// <summary>
        /// Fill fraction the bar eases toward when animating: health divided by max health.
        /// </summary>
        private float                   m_fillTarget;

        void Awake()
        {
            PlayerController pc = PlayerController.GetInstance();
            m_combatController = pc.GetComponent<PlayerCombatController>();
            m_combatController.TargetChanged    += HandlePlayerTargetChanged;
            m_combatController.CombatEnded      += HandleCombatEnded;
            m_lastTargetStats   = null;
            m_fillTarget        = 1.0f;

            // Update runs only in animated mode. The object starts hidden, but the subscriptions
            // made above stay live, so HandlePlayerTargetChanged can show it again.
            enabled = m_animate;
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            if (m_combatController != null)
            {
                m_combatController.TargetChanged    -= HandlePlayerTargetChanged;
                m_combatController.CombatEnded      -= HandleCombatEnded;
            }
            
            if (m_lastTargetStats != null)
            {
                m_lastTargetStats.HealthChanged -= HandleTargetHealthChanged;
                m_lastTargetStats.HealthDepleted -= HandlePlayerTargetDead;
            }
        }

        void Update()
        {
            // Lerp closes a fixed share of the gap each frame: fill 0.5, target 1.0, speed 2 and
            // delta time 0.1 move it to 0.6. The check stops the writes once the two are close.
            if (!Mathf.Approximately(m_healthBar.fillAmount, m_fillTarget))
            {
                m_healthBar.fillAmount = Mathf.Lerp(m_healthBar.fillAmount, m_fillTarget, m_animationSpeed * TimeManager.deltaTime);
            }
        }

        private void HandlePlayerTargetChanged()
        {
            Character           target      = m_combatController.CurrentTarget;
            OverrideActorName   overrideName = target != null ? target.GetComponent<OverrideActorName>() : null;
            
            // Unsubscribing the previous target first keeps its later health changes from moving
            // this bar.
            if (m_lastTargetStats != null)
            {
                m_lastTargetStats.HealthChanged -= HandleTargetHealthChanged;
                m_lastTargetStats.HealthDepleted -= HandlePlayerTargetDead;
            }
            m_lastTargetStats = target;
            if (m_lastTargetStats != null)
            {
                m_lastTargetStats.HealthChanged += HandleTargetHealthChanged;
                m_lastTargetStats.HealthDepleted += HandlePlayerTargetDead;
                
                m_fillTarget = (float)m_lastTargetStats.Health / (float)m_lastTargetStats.Stats.MaxHealth;
                // The fill snaps to the new target's health rather than animating from the last
                // target's value.
                m_healthBar.fillAmount = m_fillTarget;

                // An OverrideActorName with a non-empty name takes precedence over the GameObject
                // name.
                if (overrideName != null && !string.IsNullOrEmpty(overrideName.overrideName))
                {
                    m_enemyName.text = overrideName.overrideName;
                }
                else
                {
                    m_enemyName.text = target.name;
                }

                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void HandleCombatEnded()
        {
            // The reference is kept, so OnDestroy or the next target change removes these handlers
            // again; removing a handler that is not attached does nothing.
            if (m_lastTargetStats != null)
            {
                m_lastTargetStats.HealthChanged -= HandleTargetHealthChanged;
                m_lastTargetStats.HealthDepleted -= HandlePlayerTargetDead;
            }
            gameObject.SetActive(false);
        }

        private void HandleTargetHealthChanged(Character character)
        {
            // Health 30 of max 120 sets the target to 0.25. Without animation the bar takes that
            // value at once, since Update is disabled.
            m_fillTarget = (float)character.Health / (float)character.Stats.MaxHealth;
            if (!m_animate)
            {
                m_healthBar.fillAmount = m_fillTarget;
            }
        }

        private void HandlePlayerTargetDead(Character character)
        {
            // A dead target stops feeding the bar, and the bar stays hidden until a new target is
            // chosen.
            if (m_lastTargetStats != null)
            {
                m_lastTargetStats.HealthChanged -= HandleTargetHealthChanged;
                m_lastTargetStats.HealthDepleted -= HandlePlayerTargetDead;
            }
            gameObject.SetActive(false);
        }
    }
}
