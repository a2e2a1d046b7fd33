using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Beldavik.UI
{
	/// <summary>
	/// Text and colours of the item details panels: the name coloured by the item's tier, the
	/// required level in red while the player is below it, and the item's stats one a line.
	/// </summary>
	public static class UITextUtils
	{
		private static readonly Color s_levelTooHighColor = new Color(0.85f, 0.2f, 0.2f);

		/// <summary>
		/// Name colours of the equipable tiers; a tier not listed shows white.
		/// </summary>
		private static readonly Dictionary<string, Color> s_tierColors = new Dictionary<string, Color>
		{
			{ "Common",    Color.white },
			{ "Uncommon",  new Color(0.3f, 0.85f, 0.3f) },
			{ "Rare",      new Color(0.3f, 0.55f, 1.0f) },
			{ "Epic",      new Color(0.7f, 0.35f, 0.95f) },
			{ "Legendary", new Color(1.0f, 0.6f, 0.1f) },
		};

		/// <summary>
		/// Usables have no tier, so their names are white.
		/// </summary>
		public static Color GetItemNameColor(UsableItem item)
		{
			return Color.white;
		}

		public static Color GetItemNameColor(EquipableItem item)
		{
			Color color;
			if (item.tier != null && s_tierColors.TryGetValue(item.tier, out color))
			{
				return color;
			}
			return Color.white;
		}

		public static Color GetItemLevelColor(UsableItem item)
		{
			return GetLevelColor(item.requiredLevel);
		}

		public static Color GetItemLevelColor(EquipableItem item)
		{
			return GetLevelColor(item.requiredLevel);
		}

		/// <summary>
		/// Usables carry no stats, so nothing is listed for them.
		/// </summary>
		public static string RenderItemStats(UsableItem item)
		{
			return string.Empty;
		}

		/// <summary>
		/// One line per stat the item changes, in the order of CharacterStatID, e.g. "+5 Armor" or
		/// "4-8 Physical Damage"; stats of zero are left out.
		/// </summary>
		public static string RenderItemStats(EquipableItem item)
		{
			if (item.stats == null)
			{
				return string.Empty;
			}

			List<string> lines = new List<string>();
			foreach (CharacterStatID id in System.Enum.GetValues(typeof(CharacterStatID)))
			{
				PropertyInfo property = typeof(CharacterStats).GetProperty(id.ToString());
				object value = property != null ? property.GetValue(item.stats) : null;
				// "CriticalChance" reads "Critical Chance".
				string name = Regex.Replace(id.ToString(), "(?<=[a-z])(?=[A-Z])", " ");

				if (value is DamageRange)
				{
					DamageRange range = (DamageRange)value;
					if (range.min != 0 || range.max != 0)
					{
						lines.Add(string.Format("{0}-{1} {2}", range.min, range.max, name));
					}
				}
				else if (value is int && (int)value != 0)
				{
					lines.Add(string.Format("{0:+#;-#} {1}", (int)value, name));
				}
			}
			return string.Join("\n", lines.ToArray());
		}

		/// <summary>
		/// Red while the player's level is below the required level, white otherwise (also when
		/// there is no player).
		/// </summary>
		private static Color GetLevelColor(int requiredLevel)
		{
			GameObject player = PlayerController.GetGameObject();
			PlayerCharacter character = player != null ? player.GetComponent<PlayerCharacter>() : null;
			if (character != null && character.Level < requiredLevel)
			{
				return s_levelTooHighColor;
			}
			return Color.white;
		}
	}
}
