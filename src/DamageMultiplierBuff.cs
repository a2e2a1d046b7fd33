/*
 * Buff that adds its multiplier to CharacterStats.DamageMultiplier on Apply and subtracts the same
 * field on Remove.
 */
using ProtoBuf;

[ProtoContract]
public class DamageMultiplierBuff : Buff
{
    /// <summary>
    /// Protobuf field 1. Remove subtracts whatever value is current, so changing it while applied
    /// shifts the stat: apply 0.5, set 0.3, remove, and 0.2 stays added.
    /// </summary>
    [ProtoMember(1)] private float m_damageMultiplier;

    public DamageMultiplierBuff(){}

    public DamageMultiplierBuff(Skill skill) : base(skill){}

    public DamageMultiplierBuff(Skill skill, float duration) : base(skill, duration){}

    public DamageMultiplierBuff(UsableItem item) : base(item){}

    public DamageMultiplierBuff(UsableItem item, float duration) : base(item, duration){}

    public float DamageMultiplier
    {
        get
        {
            return this.m_damageMultiplier;
        }
        set
        {
            this.m_damageMultiplier = value;
        }
    }

    public override void Apply(CharacterStats characterStats)
    {
        characterStats.DamageMultiplier += this.m_damageMultiplier;
    }

    public override void Remove(CharacterStats characterStats)
    {
        characterStats.DamageMultiplier -= this.m_damageMultiplier;
    }
}
