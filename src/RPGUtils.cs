using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// The game's RPG rules: who may fight whom (by Faction), the standard damage of a hit, and the
/// formulas the stat screens show.
/// </summary>
//---------------------------------------------------------------
public static class RPGUtils
{
    //--------------------------------------------------------------
    // Factions
    //--------------------------------------------------------------

    /// <summary>
    /// Two characters are enemies when both take sides (neither is Neutral) and the sides differ.
    /// </summary>
    public static bool AreCharactersEnemies(Character a, Character b)
    {
        if (a == null || b == null || a == b)
            return false;

        return a.Faction != Faction.Neutral && b.Faction != Faction.Neutral && a.Faction != b.Faction;
    }

    /// <summary>
    /// Two characters are neutral to each other when they are on different sides and one of them
    /// is Neutral.
    /// </summary>
    public static bool AreCharactersNeutral(Character a, Character b)
    {
        if (a == null || b == null || a == b)
            return false;

        return a.Faction != b.Faction && (a.Faction == Faction.Neutral || b.Faction == Faction.Neutral);
    }

    /// <summary>
    /// An attacker may damage only its enemies: friends (same faction) and neutral characters are
    /// not damaged.
    /// </summary>
    public static bool IsAllowedToDoDamage(Character attacker, Character defender)
    {
        return AreCharactersEnemies(attacker, defender);
    }

    //--------------------------------------------------------------
    // Damage
    //--------------------------------------------------------------

    /// <summary>
    /// Rolls the standard damage of a hit and applies it to the defender. The attacker deals
    /// magical damage when its magical damage range is higher than its physical one, else
    /// physical damage. The base damage is rolled in the range and raised by attack (or spell)
    /// power, then by the damage multiplier, and by the critical damage bonus on a critical hit
    /// (CriticalChance percent). The defender's armor (or magic resistance) reduces it, at most by
    /// its MaxDamageReduction percent, and a blocking defender takes off BlockReduction percent
    /// more when the hit can be blocked.
    /// </summary>
    /// <param name="defender">Character that is hit.</param>
    /// <param name="attacker">Attacking character.</param>
    /// <param name="hitInfo">The hit.</param>
    /// <param name="damageDone">The damage applied.</param>
    /// <param name="isCritical">Whether the hit was critical.</param>
    public static void CalculateStandardDamage(Character defender, Character attacker, AttackHitInfo hitInfo, out int damageDone, out bool isCritical)
    {
        damageDone = 0;
        isCritical = false;

        if (defender == null || attacker == null || defender.Health <= 0)
            return;

        ICharacterStats attackerStats = attacker.Stats;
        ICharacterStats defenderStats = defender.Stats;

        bool isMagical = attackerStats.MagicalDamage.max > attackerStats.PhysicalDamage.max;
        int damage;
        int reduction;

        if (isMagical)
        {
            damage = FORMULA_MagicalDamage(attackerStats.SpellPower, RollDamage(attackerStats.MagicalDamage));
            reduction = FORMULA_MagicalReduction(defenderStats.MagicResistance, defender.MaxDamageReduction);
        }
        else
        {
            damage = FORMULA_PhysicalDamage(attackerStats.AttackPower, RollDamage(attackerStats.PhysicalDamage));
            reduction = FORMULA_PhysicalReduction(defenderStats.Armor, defender.MaxDamageReduction);
        }

        // A multiplier of zero leaves the damage unchanged; buffs add to it.
        float amount = damage * Mathf.Max(0.0f, 1.0f + attackerStats.DamageMultiplier);

        if (Random.Range(0, 100) < attackerStats.CriticalChance)
        {
            isCritical = true;
            amount *= (100 + Mathf.Max(0, attackerStats.CriticalDamage)) / 100.0f;
        }

        amount *= (100 - reduction) / 100.0f;

        if (hitInfo != null && hitInfo.canBeBlocked && defender.IsBlocking)
            amount *= (100 - Mathf.Clamp(defenderStats.BlockReduction, 0, 100)) / 100.0f;

        damageDone = Mathf.Max(0, Mathf.RoundToInt(amount));
        defender.TakeDamage(attacker, damageDone);
    }

    /// <summary>
    /// Rolls a damage value between the range's min and max, both included.
    /// </summary>
    private static int RollDamage(DamageRange range)
    {
        return range.max > range.min ? Random.Range(range.min, range.max + 1) : range.min;
    }

    //--------------------------------------------------------------
    // Formulas
    //--------------------------------------------------------------

    /// <summary>
    /// Total experience needed to reach a level: 0 for level 1, then 100, 300, 600, ...
    /// </summary>
    public static int FORMULA_LevelUpExperience(int level)
    {
        return level <= 1 ? 0 : 50 * level * (level - 1);
    }

    /// <summary>
    /// Physical damage: each point of attack power adds 10% to the base damage.
    /// </summary>
    public static int FORMULA_PhysicalDamage(int attackPower, int baseDamage)
    {
        return Mathf.RoundToInt(baseDamage * (100 + attackPower * 10) / 100.0f);
    }

    /// <summary>
    /// Magical damage: each point of spell power adds 10% to the base damage.
    /// </summary>
    public static int FORMULA_MagicalDamage(int spellPower, int baseDamage)
    {
        return Mathf.RoundToInt(baseDamage * (100 + spellPower * 10) / 100.0f);
    }

    /// <summary>
    /// Elemental damage: each point of spell power adds 10% to the element's damage.
    /// </summary>
    public static int FORMULA_ElementalDamage(int spellPower, int elementDamage)
    {
        return Mathf.RoundToInt(elementDamage * (100 + spellPower * 10) / 100.0f);
    }

    /// <summary>
    /// Damage reduction in percent from armor: armor / (armor + 100), at most maxDamageReduction.
    /// For example 100 armor gives 50%.
    /// </summary>
    public static int FORMULA_PhysicalReduction(int armor, int maxDamageReduction)
    {
        return Reduction(armor, maxDamageReduction);
    }

    /// <summary>
    /// Damage reduction in percent from magic resistance, by the same rule as armor.
    /// </summary>
    public static int FORMULA_MagicalReduction(int magicResistance, int maxDamageReduction)
    {
        return Reduction(magicResistance, maxDamageReduction);
    }

    private static int Reduction(int value, int maxDamageReduction)
    {
        if (value <= 0)
            return 0;

        int reduction = Mathf.RoundToInt(100.0f * value / (value + 100));
        return Mathf.Min(reduction, Mathf.Clamp(maxDamageReduction, 0, 100));
    }
}
