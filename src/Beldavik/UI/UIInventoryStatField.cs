/*
 * Shows one character stat as formatted text in an inventory stat row. Initialize sets which stat
 * to show and its format string. OnPlayerClassChanged stores the class and refreshes the text, and
 * UpdateContent reads that class's stats to fill it. UpdateContent reads the stored class
 * directly, so it needs OnPlayerClassChanged to have supplied one first.
 */
namespace Beldavik.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UIInventoryStatField : MonoBehaviour
    {
        [SerializeField]
        private Text m_statContentText;

        private CharacterStatID m_statID;
        private string m_contentFormat;

        private PlayerClass m_playerClass;

        public void Initialize(CharacterStatID statID, string contentFormat)
        {
            m_statID = statID;
            // The two characters backslash and n in the format become a real newline, so a format
            // written with an escaped \n renders on two lines.
            m_contentFormat = contentFormat.Replace("\\n", "\n");
        }

        public void OnPlayerClassChanged(PlayerClass playerClass)
        {
            m_playerClass = playerClass;
            UpdateContent();
        }

        /// <summary>
        /// Public, so callers can refresh the text after stats change without switching class; each
        /// branch picks which values feed the format's placeholders.
        /// </summary>
        public void UpdateContent()
        {
            ICharacterStats stats = m_playerClass.Stats;
            switch(m_statID)
            {
                case CharacterStatID.PhysicalDamage:
                {
                    // Damage shows the midpoint of the formula applied to the min and max bounds;
                    // integer division truncates, e.g. min 7 and max 10 display 8.
                    int min = RPGUtils.FORMULA_PhysicalDamage(stats.AttackPower, stats.PhysicalDamage.min);
                    int max = RPGUtils.FORMULA_PhysicalDamage(stats.AttackPower, stats.PhysicalDamage.max);

                    m_statContentText.text = string.Format(m_contentFormat, (min + max) / 2);
                }
                break;

                case CharacterStatID.MagicalDamage:
                {
                    int min = RPGUtils.FORMULA_MagicalDamage(stats.SpellPower, stats.MagicalDamage.min);
                    int max = RPGUtils.FORMULA_MagicalDamage(stats.SpellPower, stats.MagicalDamage.max);

                    m_statContentText.text = string.Format(m_contentFormat, (min + max) / 2);
                }
                break;

                case CharacterStatID.CriticalChance:
                {
                    // Plain stats fill only {0} of the format.
                    m_statContentText.text = string.Format(m_contentFormat, stats.CriticalChance);
                }
                break;

                case CharacterStatID.MaxHealth:
                {
                    m_statContentText.text = string.Format(m_contentFormat, stats.MaxHealth);
                }
                break;

                case CharacterStatID.MaxEnergy:
                {
                    m_statContentText.text = string.Format(m_contentFormat, stats.MaxEnergy);
                }
                break;

                case CharacterStatID.Armor:
                {
                    // Armor passes two arguments: {0} is the raw armor and {1} the reduction from
                    // FORMULA_PhysicalReduction given the class's MaxDamageReduction, so the
                    // format may use either or both.
                    m_statContentText.text = string.Format(
                        m_contentFormat,
                        stats.Armor,
                        RPGUtils.FORMULA_PhysicalReduction(stats.Armor, m_playerClass.MaxDamageReduction)
                    );
                }
                break;

                case CharacterStatID.MagicResistance:
                {
                    // Same two-argument layout as Armor, with the magical reduction formula.
                    m_statContentText.text = string.Format(
                        m_contentFormat,
                        stats.MagicResistance,
                        RPGUtils.FORMULA_MagicalReduction(stats.MagicResistance, m_playerClass.MaxDamageReduction)
                    );
                }
                break;

                case CharacterStatID.BlockReduction:
                {
                    m_statContentText.text = string.Format(m_contentFormat, stats.BlockReduction);
                }
                break;

                default:
                {
                    // A stat id with no case ignores the format and shows a fixed two-line
                    // placeholder.
                    m_statContentText.text = "Unknown\nStat";
                }
                break;
            }
        }
    }
}
