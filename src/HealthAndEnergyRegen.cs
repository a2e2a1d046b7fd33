using UnityEngine;

/// <summary>
/// Regenerates a character's health and energy on a fixed interval of game time. In combat the
/// character's own regeneration rates apply; outside combat at least the out-of-combat rates do.
/// A dead character (no health) regenerates nothing.
/// </summary>
public class HealthAndEnergyRegen : MonoBehaviour
{
    [SerializeField, MinValue(0.01f)] protected float m_regenInterval = 1.0f;
    [SerializeField, MinValue(0)] protected int m_healthRegenRateOutsideCombat = 5;
    [SerializeField, MinValue(0)] protected int m_energyRegenRateOutsideCombat = 5;

    protected Character m_character;
    protected CombatController m_combatController;

    private float m_timer;

    protected virtual void Start()
    {
        m_character = GetComponent<Character>();
        m_combatController = GetComponent<CombatController>();
        m_timer = 0.0f;
    }

    protected virtual void Update()
    {
        m_timer += TimeManager.deltaTime;
        while (m_timer >= m_regenInterval)
        {
            m_timer -= m_regenInterval;
            RegenerateHealthAndEnergy();
        }
    }

    protected virtual void RegenerateHealthAndEnergy()
    {
        if (m_character.Health <= 0)
            return;

        bool inCombat = m_combatController != null && m_combatController.IsInCombat;

        if (m_character.AllowHealthRegen)
        {
            int rate = m_character.Stats.HealthRegenRate;
            m_character.Heal(inCombat ? rate : Mathf.Max(rate, m_healthRegenRateOutsideCombat));
        }

        if (m_character.AllowEnergyRegen)
        {
            int rate = m_character.Stats.EnergyRegenRate;
            m_character.RestoreEnergy(inCombat ? rate : Mathf.Max(rate, m_energyRegenRateOutsideCombat));
        }
    }
}
