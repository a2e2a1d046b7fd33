/*
 * Holds a character's stats as private serialized fields that Unity's inspector edits, each
 * exposed through a property that reads and writes it with no check or limit. The getters satisfy
 * ICharacterStats, so code handed that interface can only read, while code holding a
 * CharacterStats can also set. Because the class is Serializable and is not a component, Unity
 * stores it inline inside whatever object has a field of this type.
 */
using UnityEngine;

/// <summary>
/// A character's stats as set in the inspector; buffs change them while they last.
/// </summary>
[System.Serializable]
public class CharacterStats : ICharacterStats
{
    /// <summary>
    /// A field left unset in the inspector is 0, and the setters accept any value, including
    /// negative ones.
    /// </summary>
    [SerializeField] private int m_maxHealth;
    [SerializeField] private int m_maxEnergy;
    [SerializeField] private int m_healthRegenRate;
    [SerializeField] private int m_energyRegenRate;
    [SerializeField] private int m_attackPower;
    [SerializeField] private int m_attackSpeed;
    [SerializeField] private int m_spellPower;
    [SerializeField] private int m_armor;
    [SerializeField] private int m_magicResistance;
    [SerializeField] private int m_lifeOnHit;
    /// <summary>
    /// The only float stat, and the only stat with no CharacterStatID member, so the stat screens
    /// cannot name it by ID; a new instance starts it at 0.
    /// </summary>
    [SerializeField] private float m_damageMultiplier;
    /// <summary>
    /// PhysicalDamage and MagicalDamage each hold a DamageRange, yet each matches a single
    /// CharacterStatID.
    /// </summary>
    [SerializeField] private DamageRange m_physicalDamage;
    [SerializeField] private DamageRange m_magicalDamage;
    [SerializeField] private int m_fireDamage;
    [SerializeField] private int m_iceDamage;
    [SerializeField] private int m_earthDamage;
    [SerializeField] private int m_lightningDamage;
    [SerializeField] private int m_criticalDamage;
    [SerializeField] private int m_criticalChance;
    [SerializeField] private int m_blockReduction;
    [SerializeField] private int m_fireResistance;
    [SerializeField] private int m_iceResistance;
    [SerializeField] private int m_earthResistance;
    [SerializeField] private int m_lightningResistance;
    [SerializeField] private int m_poisonResistance;
    [SerializeField] private int m_stunResistance;
    [SerializeField] private int m_staggerResistance;
    [SerializeField] private int m_staggerChance;

    /// <summary>
    /// Every setter only stores the value. Nothing clamps it or reports the change, so code that
    /// shows these values has to read them again after a change.
    /// </summary>
    public int MaxHealth
    {
        get { return m_maxHealth; }
        set { m_maxHealth = value; }
    }

    public int MaxEnergy
    {
        get { return m_maxEnergy; }
        set { m_maxEnergy = value; }
    }

    public int HealthRegenRate
    {
        get { return m_healthRegenRate; }
        set { m_healthRegenRate = value; }
    }

    public int EnergyRegenRate
    {
        get { return m_energyRegenRate; }
        set { m_energyRegenRate = value; }
    }

    public int AttackPower
    {
        get { return m_attackPower; }
        set { m_attackPower = value; }
    }

    public int AttackSpeed
    {
        get { return m_attackSpeed; }
        set { m_attackSpeed = value; }
    }

    public int SpellPower
    {
        get { return m_spellPower; }
        set { m_spellPower = value; }
    }

    public int Armor
    {
        get { return m_armor; }
        set { m_armor = value; }
    }

    public int MagicResistance
    {
        get { return m_magicResistance; }
        set { m_magicResistance = value; }
    }

    public int LifeOnHit
    {
        get { return m_lifeOnHit; }
        set { m_lifeOnHit = value; }
    }

    /// <summary>
    /// DamageMultiplier is read and stored exactly as given; 0 is allowed, and it is also the
    /// starting value.
    /// </summary>
    public float DamageMultiplier
    {
        get { return m_damageMultiplier; }
        set { m_damageMultiplier = value; }
    }

    public DamageRange PhysicalDamage
    {
        get { return m_physicalDamage; }
        set { m_physicalDamage = value; }
    }

    public DamageRange MagicalDamage
    {
        get { return m_magicalDamage; }
        set { m_magicalDamage = value; }
    }

    public int FireDamage
    {
        get { return m_fireDamage; }
        set { m_fireDamage = value; }
    }

    public int IceDamage
    {
        get { return m_iceDamage; }
        set { m_iceDamage = value; }
    }

    public int EarthDamage
    {
        get { return m_earthDamage; }
        set { m_earthDamage = value; }
    }

    public int LightningDamage
    {
        get { return m_lightningDamage; }
        set { m_lightningDamage = value; }
    }

    public int CriticalDamage
    {
        get { return m_criticalDamage; }
        set { m_criticalDamage = value; }
    }

    public int CriticalChance
    {
        get { return m_criticalChance; }
        set { m_criticalChance = value; }
    }

    public int BlockReduction
    {
        get { return m_blockReduction; }
        set { m_blockReduction = value; }
    }

    public int FireResistance
    {
        get { return m_fireResistance; }
        set { m_fireResistance = value; }
    }

    public int IceResistance
    {
        get { return m_iceResistance; }
        set { m_iceResistance = value; }
    }

    public int EarthResistance
    {
        get { return m_earthResistance; }
        set { m_earthResistance = value; }
    }

    public int LightningResistance
    {
        get { return m_lightningResistance; }
        set { m_lightningResistance = value; }
    }

    public int PoisonResistance
    {
        get { return m_poisonResistance; }
        set { m_poisonResistance = value; }
    }

    public int StunResistance
    {
        get { return m_stunResistance; }
        set { m_stunResistance = value; }
    }

    public int StaggerResistance
    {
        get { return m_staggerResistance; }
        set { m_staggerResistance = value; }
    }

    public int StaggerChance
    {
        get { return m_staggerChance; }
        set { m_staggerChance = value; }
    }
}
