/*
 * Buff holding four stat bonuses, for attack power, spell power, armor and magic resistance. Apply
 * adds all four to CharacterStats and Remove subtracts the same four. The ProtoInclude chain lets
 * AttackPowerBuff and its BraveBuff and CourageBuff subtypes round-trip through protobuf as their
 * real types.
 */
using ProtoBuf;

[ProtoContract]
[ProtoInclude(10, typeof(AttackPowerBuff))]
public class PowerBuff : Buff
{
    /// <summary>
    /// Unset fields stay 0, so a buff that sets only Armor leaves the other three stats unchanged.
    /// </summary>
    [ProtoMember(1)] private int m_attackPower;
    [ProtoMember(2)] private int m_spellPower;
    [ProtoMember(3)] private int m_armor;
    [ProtoMember(4)] private int m_magicResistance;

    public PowerBuff(){}

    public PowerBuff(Skill skill) : base(skill){}

    public PowerBuff(Skill skill, float duration) : base(skill, duration){}

    public PowerBuff(UsableItem item) : base(item){}

    public PowerBuff(UsableItem item, float duration) : base(item, duration){}

    public int AttackPower
    {
        get
        {
            return this.m_attackPower;
        }
        set
        {
            this.m_attackPower = value;
        }
    }

    public int SpellPower
    {
        get
        {
            return this.m_spellPower;
        }
        set
        {
            this.m_spellPower = value;
        }
    }

    public int Armor
    {
        get
        {
            return this.m_armor;
        }
        set
        {
            this.m_armor = value;
        }
    }

    public int MagicResistance
    {
        get
        {
            return this.m_magicResistance;
        }
        set
        {
            this.m_magicResistance = value;
        }
    }

    public override void Apply(CharacterStats characterStats)
    {
        characterStats.AttackPower    += this.m_attackPower;
        characterStats.SpellPower     += this.m_spellPower;
        characterStats.Armor          += this.m_armor;
        characterStats.MagicResistance += this.m_magicResistance;
    }

    /// <summary>
    /// Reads the current fields, so values must not change while applied: Armor 5 applied, then set
    /// to 8 and removed, leaves armor 3 below its start.
    /// </summary>
    public override void Remove(CharacterStats characterStats)
    {
        characterStats.AttackPower    -= this.m_attackPower;
        characterStats.SpellPower     -= this.m_spellPower;
        characterStats.Armor          -= this.m_armor;
        characterStats.MagicResistance -= this.m_magicResistance;
    }
}
