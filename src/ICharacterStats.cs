/// <summary>
/// Read-only view of a character's stats.
/// </summary>
public interface ICharacterStats
{
    /// <summary>
    /// Only getters are declared, so code given this interface cannot change stats through it;
    /// CharacterStats supplies the setters. Every CharacterStatID member has a property of the same
    /// name here, and DamageMultiplier is the one property without an ID.
    /// </summary>
    int MaxHealth { get; }
    int MaxEnergy { get; }
    int HealthRegenRate { get; }
    int EnergyRegenRate { get; }
    int AttackPower { get; }
    int AttackSpeed { get; }
    int SpellPower { get; }
    int Armor { get; }
    int MagicResistance { get; }
    int LifeOnHit { get; }
    float DamageMultiplier { get; }
    DamageRange PhysicalDamage { get; }
    DamageRange MagicalDamage { get; }
    int FireDamage { get; }
    int IceDamage { get; }
    int EarthDamage { get; }
    int LightningDamage { get; }
    int CriticalDamage { get; }
    int CriticalChance { get; }
    int BlockReduction { get; }
    int FireResistance { get; }
    int IceResistance { get; }
    int EarthResistance { get; }
    int LightningResistance { get; }
    int PoisonResistance { get; }
    int StunResistance { get; }
    int StaggerResistance { get; }
    int StaggerChance { get; }
}
