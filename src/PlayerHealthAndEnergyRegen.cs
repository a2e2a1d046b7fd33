/*
 * Regenerates health and energy for each class the PlayerClassManager holds: inactive classes are
 * changed directly on their PlayerClass, while the current class goes through m_character.Heal and
 * RestoreEnergy so change events fire. Classes with zero health regain neither, and health
 * regeneration also stops while the current class's controller is under water.
 */
using UnityEngine;

/// <summary>
/// This class configures and controls recovery of health and energy over time.
/// </summary>

public class PlayerHealthAndEnergyRegen : HealthAndEnergyRegen {

	PlayerClassManager m_playerClassManager;

	protected override void Start() {
		base.Start();

		m_playerClassManager = GetComponent<PlayerClassManager>();
	}

	protected override void RegenerateHealthAndEnergy() {

		if ( m_character.AllowHealthRegen && !m_playerClassManager.CurrentClass.controller.IsUnderWater ) {

			m_playerClassManager.ForEachClass(delegate(PlayerClass pc) {
				if ( pc.Type != m_playerClassManager.CurrentClass.Type && pc.Health > 0 ) {
					pc.Health += GetHealthRegenRate(pc);
				}
			});

			if ( m_playerClassManager.CurrentClass.Health > 0 ) {
				m_character.Heal(GetHealthRegenRate(m_playerClassManager.CurrentClass));
			}
		}
		
		if ( m_character.AllowEnergyRegen ) {
			
			m_playerClassManager.ForEachClass(delegate(PlayerClass pc) {
				if ( pc.Type != m_playerClassManager.CurrentClass.Type && pc.Health > 0 ) {
					pc.Energy += GetEnergyRegenRate(pc);
				}
			});

			if ( m_playerClassManager.CurrentClass.Health > 0 ) {
				m_character.RestoreEnergy(GetEnergyRegenRate(m_playerClassManager.CurrentClass));
			}
		}
	}

	/// <summary>
	/// In combat the class's own rate applies; outside it, the larger of that rate and the
	/// configured floor, so a stat rate of 2 with a floor of 5 gives 5.
	/// </summary>
	int GetHealthRegenRate(PlayerClass playerClass) {

		if ( m_combatController.IsInCombat )
			return playerClass.Stats.HealthRegenRate;
		else
			return Mathf.Max(playerClass.Stats.HealthRegenRate, m_healthRegenRateOutsideCombat);
	}

	int GetEnergyRegenRate(PlayerClass playerClass) {
		
		if ( m_combatController.IsInCombat )
			return playerClass.Stats.EnergyRegenRate;
		else
			return Mathf.Max(playerClass.Stats.EnergyRegenRate, m_energyRegenRateOutsideCombat);
	}

}
