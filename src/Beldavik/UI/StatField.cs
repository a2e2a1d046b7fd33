/*
 * Shows one character stat as a name, a formatted value and a tooltip for the player class
 * currently selected. Initialize fixes which stat the field shows and its format strings once.
 * OnPlayerClassChanged then stores the class and refreshes the texts, and UpdateContent can be
 * called again whenever that class's stats are recalculated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
	public class StatField : MonoBehaviour
	{
		[SerializeField] private Text m_statNameText;
		[SerializeField] private Text m_statValueText;
		[SerializeField] private Text m_statTooltipText;

		/// <summary>
		/// Chooses which case of the switch in UpdateContent fills the texts; a stat ID with no
		/// case leaves both texts as they were.
		/// </summary>
		private CharacterStatID m_statID;
		/// <summary>
		/// Passed to string.Format with one argument for most stats, and with two (the minimum,
		/// then the maximum) for the physical and magical damage ranges.
		/// </summary>
		private string m_valueFormat;
		/// <summary>
		/// Formatted only for attack power, spell power, armor and magic resistance; for every
		/// other stat it is shown verbatim, so any placeholders in it are not replaced.
		/// </summary>
		private string m_tooltipFormat;
		/// <summary>
		/// Null until OnPlayerClassChanged runs, so UpdateContent must not be called before then.
		/// </summary>
		private PlayerClass m_playerClass;

		/// <summary>
		/// Sets the name text right away but leaves the value and tooltip texts untouched until a
		/// class is supplied.
		/// </summary>
		public void Initialize(CharacterStatID statID, string displayName, string valueFormat, string tooltipFormat)
		{
			m_statNameText.text = displayName;
			m_statID = statID;
			m_valueFormat = valueFormat;
			m_tooltipFormat = tooltipFormat;
		}

		public void OnPlayerClassChanged(PlayerClass playerClass)
		{
			m_playerClass = playerClass;
			UpdateContent();
		}

		/// <summary>
		/// Reads the stored class's Stats on each call, so the texts reflect the latest
		/// CalculateStats result rather than values captured at initialization.
		/// </summary>
		public void UpdateContent()
		{
			ICharacterStats stats = m_playerClass.Stats;
			int minDamage = 0;
			int maxDamage = 0;

			switch (m_statID)
			{
				case CharacterStatID.AttackPower:
					m_statValueText.text = string.Format(m_valueFormat, stats.AttackPower);
					// The tooltip receives ten times the stat, so an attack power of 12 formats as
					// 120.
					m_statTooltipText.text = string.Format(m_tooltipFormat, stats.AttackPower * 10);
					break;
				case CharacterStatID.AttackSpeed:
					m_statValueText.text = string.Format(m_valueFormat, stats.AttackSpeed);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.SpellPower:
					m_statValueText.text = string.Format(m_valueFormat, stats.SpellPower);
					m_statTooltipText.text = string.Format(m_tooltipFormat, stats.SpellPower * 10);
					break;
				case CharacterStatID.Armor:
					m_statValueText.text = string.Format(m_valueFormat, stats.Armor);
					// The tooltip shows the value RPGUtils.FORMULA_PhysicalReduction derives from
					// the armor and the class's MaxDamageReduction, not the raw stat.
					m_statTooltipText.text = string.Format(m_tooltipFormat, RPGUtils.FORMULA_PhysicalReduction(stats.Armor, m_playerClass.MaxDamageReduction));
					break;
				case CharacterStatID.MagicResistance:
					m_statValueText.text = string.Format(m_valueFormat, stats.MagicResistance);
					m_statTooltipText.text = string.Format(m_tooltipFormat, RPGUtils.FORMULA_PhysicalReduction(stats.MagicResistance, m_playerClass.MaxDamageReduction));
					break;
				case CharacterStatID.MaxHealth:
					m_statValueText.text = string.Format(m_valueFormat, stats.MaxHealth);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.MaxEnergy:
					m_statValueText.text = string.Format(m_valueFormat, stats.MaxEnergy);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.HealthRegenRate:
					m_statValueText.text = string.Format(m_valueFormat, stats.HealthRegenRate);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.EnergyRegenRate:
					m_statValueText.text = string.Format(m_valueFormat, stats.EnergyRegenRate);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.LifeOnHit:
					m_statValueText.text = string.Format(m_valueFormat, stats.LifeOnHit);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.PhysicalDamage:
					// Both ends of the weapon damage range are run through the damage formula with
					// attack power, and the results fill the {0} and {1} placeholders of the value
					// format.
					minDamage = RPGUtils.FORMULA_PhysicalDamage(stats.AttackPower, stats.PhysicalDamage.min);
					maxDamage = RPGUtils.FORMULA_PhysicalDamage(stats.AttackPower, stats.PhysicalDamage.max);
					m_statValueText.text = string.Format(m_valueFormat, minDamage, maxDamage);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.MagicalDamage:
					minDamage = RPGUtils.FORMULA_MagicalDamage(stats.SpellPower, stats.MagicalDamage.min);
					maxDamage = RPGUtils.FORMULA_MagicalDamage(stats.SpellPower, stats.MagicalDamage.max);
					m_statValueText.text = string.Format(m_valueFormat, minDamage, maxDamage);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.FireDamage:
					// Elemental damage is shown after RPGUtils.FORMULA_ElementalDamage combines it
					// with spell power, not as the raw stat.
					m_statValueText.text = string.Format(m_valueFormat, RPGUtils.FORMULA_ElementalDamage(stats.SpellPower, stats.FireDamage));
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.IceDamage:
					m_statValueText.text = string.Format(m_valueFormat, RPGUtils.FORMULA_ElementalDamage(stats.SpellPower, stats.IceDamage));
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.EarthDamage:
					m_statValueText.text = string.Format(m_valueFormat, RPGUtils.FORMULA_ElementalDamage(stats.SpellPower, stats.EarthDamage));
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.LightningDamage:
					m_statValueText.text = string.Format(m_valueFormat, RPGUtils.FORMULA_ElementalDamage(stats.SpellPower, stats.LightningDamage));
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.CriticalDamage:
					// Adds 100 before display, so a stored critical damage of 50 shows as 150.
					m_statValueText.text = string.Format(m_valueFormat, stats.CriticalDamage + 100);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.CriticalChance:
					m_statValueText.text = string.Format(m_valueFormat, stats.CriticalChance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.BlockReduction:
					m_statValueText.text = string.Format(m_valueFormat, stats.BlockReduction);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.FireResistance:
					m_statValueText.text = string.Format(m_valueFormat, stats.FireResistance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.IceResistance:
					m_statValueText.text = string.Format(m_valueFormat, stats.IceResistance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.EarthResistance:
					m_statValueText.text = string.Format(m_valueFormat, stats.EarthResistance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.LightningResistance:
					m_statValueText.text = string.Format(m_valueFormat, stats.LightningResistance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.PoisonResistance:
					m_statValueText.text = string.Format(m_valueFormat, stats.PoisonResistance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.StunResistance:
					m_statValueText.text = string.Format(m_valueFormat, stats.StunResistance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.StaggerResistance:
					m_statValueText.text = string.Format(m_valueFormat, stats.StaggerResistance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
				case CharacterStatID.StaggerChance:
					m_statValueText.text = string.Format(m_valueFormat, stats.StaggerChance);
					m_statTooltipText.text = m_tooltipFormat;
					break;
			}
		}
	}
}
