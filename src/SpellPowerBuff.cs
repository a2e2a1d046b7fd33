/*
 * Buff adding its SpellPower to CharacterStats.SpellPower on Apply and subtracting it on Remove;
 * FaithBuff is its registered serialized subtype.
 */
using ProtoBuf;

[ProtoContract]
[ProtoInclude(10, typeof(FaithBuff))]
public class SpellPowerBuff : Buff
{
    /// <summary>
    /// Protobuf field 1; it is separate from PowerBuff's spell power field, and both can add to the
    /// same stat.
    /// </summary>
    [ProtoMember(1)] private int m_spellPower;

    public SpellPowerBuff(){}

    public SpellPowerBuff(Skill skill) : base(skill){}

    public SpellPowerBuff(Skill skill, float duration) : base(skill, duration){}

    public SpellPowerBuff(UsableItem item) : base(item){}

    public SpellPowerBuff(UsableItem item, float duration) : base(item, duration){}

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

    public override void Apply(CharacterStats characterStats)
    {
        characterStats.SpellPower += this.m_spellPower;
    }

    public override void Remove(CharacterStats characterStats)
    {
        characterStats.SpellPower -= this.m_spellPower;
    }
}
