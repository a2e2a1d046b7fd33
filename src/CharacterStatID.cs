/// <summary>
/// Names a stat for the stat screens.
/// </summary>
public enum CharacterStatID
{
    /// <summary>
    /// Members take the numbers 0 to 26 in declaration order. Inserting or reordering members
    /// therefore changes the number of every later member, wherever such a number is stored.
    /// </summary>
    MaxHealth,
    MaxEnergy,
    HealthRegenRate,
    EnergyRegenRate,
    AttackPower,
    AttackSpeed,
    SpellPower,
    Armor,
    MagicResistance,
    LifeOnHit,
    PhysicalDamage,
    MagicalDamage,
    FireDamage,
    IceDamage,
    EarthDamage,
    LightningDamage,
    CriticalDamage,
    CriticalChance,
    BlockReduction,
    FireResistance,
    IceResistance,
    EarthResistance,
    LightningResistance,
    PoisonResistance,
    StunResistance,
    StaggerResistance,
    StaggerChance
}
