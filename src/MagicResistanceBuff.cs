/*
 * Buff that adds its MagicResistance to CharacterStats.MagicResistance on Apply and subtracts it
 * on Remove; ProtectionBuff inherits this unchanged.
 */
using ProtoBuf;

[ProtoContract]
[ProtoInclude(10, typeof(ProtectionBuff))]
public class MagicResistanceBuff : Buff
{
    /// <summary>
    /// Protobuf field 1; it must not share a number with the subtype tag 10.
    /// </summary>
    [ProtoMember(1)] private int m_magicResistance;

    public MagicResistanceBuff(){}

    public MagicResistanceBuff(Skill skill) : base(skill){}

    public MagicResistanceBuff(Skill skill, float duration) : base(skill, duration){}

    public MagicResistanceBuff(UsableItem item) : base(item){}

    public MagicResistanceBuff(UsableItem item, float duration) : base(item, duration){}

    public int MagicResistance
    {
        get
        {
            return this.m_magicResistance;
        }
        set
        {
            m_magicResistance = value;
        }
    }

    public override void Apply(CharacterStats characterStats)
    {
        characterStats.MagicResistance += this.m_magicResistance;
    }

    public override void Remove(CharacterStats characterStats)
    {
        characterStats.MagicResistance -= this.m_magicResistance;
    }
}
